// Stand-in for Rewired.ReInput, Player and Rewired.Data.UserDataStore (Rewired): one player with keyboard and mouse maps held in memory, saved to PlayerPrefs; actions read from those maps and from the engine's Input buttons of the same name.
using System;
using System.Collections.Generic;
using Rewired.Data;
using UnityEngine;

namespace Rewired
{
    public static class ReInput
    {
        static PlayerHelper s_players;
        static ControllerHelper s_controllers;
        static MappingHelper s_mapping;
        static UserDataStore s_store;

        static ReInput()
        {
            Engine.ResetHooks += () =>
            {
                s_players = null; s_controllers = null; s_mapping = null; s_store = null;
                ControllerConnectedEvent = null;
            };
        }

        public static PlayerHelper players { get { return s_players ?? (s_players = new PlayerHelper()); } }
        public static ControllerHelper controllers { get { return s_controllers ?? (s_controllers = new ControllerHelper()); } }
        public static MappingHelper mapping { get { return s_mapping ?? (s_mapping = new MappingHelper()); } }
        public static UserDataStore userDataStore { get { return s_store ?? (s_store = new UserDataStore()); } }

        /// <summary>
        /// Never raised in this stub, since no controller ever connects; Rewired fires it when a
        /// joystick is plugged in.
        /// </summary>
        public static event Action<ControllerStatusChangedEventArgs> ControllerConnectedEvent;

        public sealed class PlayerHelper
        {
            /// <summary>
            /// The only player, with id 0; Rewired builds its players from the input configuration,
            /// while here GetPlayer with any other id gives null.
            /// </summary>
            readonly List<Player> list = new List<Player> { new Player(0, "Player0") };

            public IList<Player> Players { get { return list.AsReadOnly(); } }

            public Player GetPlayer(int playerId)
            {
                return list.Find(p => p.id == playerId);
            }
        }

        public sealed class ControllerHelper
        {
            readonly List<Joystick> joysticks = new List<Joystick>();

            /// <summary>
            /// Always 0 here, since nothing adds a joystick; Rewired counts the joysticks currently
            /// connected.
            /// </summary>
            public int joystickCount { get { return joysticks.Count; } }
            public IList<Joystick> Joysticks { get { return joysticks.AsReadOnly(); } }
        }

        public sealed class MappingHelper
        {
            readonly List<InputAction> actions = new List<InputAction>();
            readonly List<string> categories = new List<string> { "Default" };

            // Filled by the host from the input configuration, which the project does not hold.
            public IList<InputAction> Actions { get { return actions; } }
            public IList<string> MapCategoryNames { get { return categories; } }

            public InputAction GetAction(string actionName) { return actions.Find(a => a.name == actionName); }
            public InputAction GetAction(int actionId) { return actions.Find(a => a.id == actionId); }
            internal int CategoryId(string name) { return categories.IndexOf(name); }
        }
    }

    public class Player
    {
        public int id { get; private set; }
        public string name { get; private set; }
        public ControllerHelper controllers { get; private set; }

        internal Player(int id, string name)
        {
            this.id = id; this.name = name;
            controllers = new ControllerHelper(this);
        }

        public IList<InputActionSourceData> GetCurrentInputSources(string actionName)
        {
            var result = new List<InputActionSourceData>();
            InputAction action = ReInput.mapping.GetAction(actionName);
            if (action != null)
                foreach (ControllerMap map in controllers.maps.All)
                {
                    if (!map.enabled) continue;
                    foreach (ActionElementMap m in map.GetElementMapsWithAction(action.id))
                        if (m.Value() != 0f) result.Add(new InputActionSourceData { controllerType = map.controllerType, actionElementMap = m });
                }
            // Rewired reads only its own controllers, but this stub falls back to Unity's Input
            // button or axis of the same name and reports it as a keyboard source with no element
            // map; Input.GetButton throws when the Input Manager defines no such name.
            if (result.Count == 0 && (Input.GetButton(actionName) || Input.GetAxis(actionName) != 0f))
                result.Add(new InputActionSourceData { controllerType = ControllerType.Keyboard });
            return result;
        }

        public sealed class ControllerHelper
        {
            public MapHelper maps { get; private set; }

            internal ControllerHelper(Player player) { maps = new MapHelper(player); }

            public sealed class MapHelper
            {
                readonly Player player;
                readonly List<ControllerMap> list = new List<ControllerMap>();

                internal MapHelper(Player player) { this.player = player; }

                internal IList<ControllerMap> All
                {
                    get
                    {
                        for (int c = 0; c < ReInput.mapping.MapCategoryNames.Count; c++)
                        {
                            GetMap(ControllerType.Keyboard, 0, c, 0);
                            GetMap(ControllerType.Mouse, 0, c, 0);
                        }
                        return list.ToArray();
                    }
                }

                // The player owns the keyboard and the mouse; a map of theirs is made (and loaded from saved data) when first asked for.
                public ControllerMap GetMap(ControllerType controllerType, int controllerId, int categoryId, int layoutId)
                {
                    ControllerMap map = list.Find(m => m.controllerType == controllerType && m.controllerId == controllerId && m.categoryId == categoryId && m.layoutId == layoutId);
                    if (map != null || controllerId != 0 || (controllerType != ControllerType.Keyboard && controllerType != ControllerType.Mouse)) return map;
                    map = new ControllerMap(controllerType, controllerId, categoryId, layoutId);
                    list.Add(map);
                    string key = UserDataStore.Key(player, map);
                    if (PlayerPrefs.HasKey(key)) map.Deserialize(PlayerPrefs.GetString(key));
                    return map;
                }

                public ActionElementMap GetFirstElementMapWithAction(string actionName, bool skipDisabledMaps)
                {
                    InputAction action = ReInput.mapping.GetAction(actionName);
                    if (action == null) return null;
                    foreach (ControllerMap map in All)
                    {
                        if (skipDisabledMaps && !map.enabled) continue;
                        ActionElementMap[] found = map.GetElementMapsWithAction(action.id);
                        if (found.Length > 0) return found[0];
                    }
                    return null;
                }

                public void SetAllMapsEnabled(bool state)
                {
                    foreach (ControllerMap map in All) map.enabled = state;
                }

                public void SetMapsEnabled(bool state, string categoryName)
                {
                    int cat = ReInput.mapping.CategoryId(categoryName);
                    foreach (ControllerMap map in All) if (map.categoryId == cat) map.enabled = state;
                }
            }
        }
    }
}

namespace Rewired.Data
{
    public class UserDataStore
    {
        internal static string Key(Player player, ControllerMap map)
        {
            return "RewiredMap|" + player.name + "|" + map.controllerType + "|" + map.controllerId + "|" + map.categoryId + "|" + map.layoutId;
        }

        public void Save()
        {
            foreach (Player p in ReInput.players.Players)
                foreach (ControllerMap map in p.controllers.maps.All)
                    PlayerPrefs.SetString(Key(p, map), map.Serialize());
            PlayerPrefs.Save();
        }
    }
}
