// Stand-in for Photon Bolt (networking middleware): BoltLauncher, BoltNetwork, BoltConnection, prefab ids and pools - a started host runs locally in this process, with no network.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Text.RegularExpressions;
using Bolt;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Bolt's host and client run in this process with no network. BoltLauncher starts a mode, and
/// BoltPoll calls Simulate on each fixed step. Simulate raises queued events to every live listener
/// and then simulates the attached entities, while BoltLoopback plays the other peer. Entities,
/// listeners, events and connections live in static lists, which Shutdown, an engine reset or
/// destroying BoltBehaviours clears. A second Start shuts the first down, and nothing is ever sent
/// or received, unlike Bolt.
/// </summary>
public enum BoltNetworkModes
{
	None = 0,
	Host = 1,
	Server = 1,
	Client = 2
}

[AttributeUsage(AttributeTargets.Class)]
public sealed class BoltGlobalBehaviourAttribute : Attribute
{
	public BoltNetworkModes Mode { get; private set; }
	public string[] Scenes { get; private set; }

	public BoltGlobalBehaviourAttribute() : this(BoltNetworkModes.Host | BoltNetworkModes.Client) { }
	public BoltGlobalBehaviourAttribute(BoltNetworkModes mode) : this(mode, new string[0]) { }
	public BoltGlobalBehaviourAttribute(params string[] scenes) : this(BoltNetworkModes.Host | BoltNetworkModes.Client, scenes) { }
	public BoltGlobalBehaviourAttribute(BoltNetworkModes mode, params string[] scenes)
	{
		Mode = mode;
		Scenes = scenes ?? new string[0];
	}
}

// A link to another peer; the peer is in this process (BoltLoopback), there is no network.
public class BoltConnection
{
	public uint ConnectionId { get; internal set; }

	// The link goes: this peer's listeners hear it, entities from the peer go, control given to it returns.
	public void Disconnect()
	{
		if (!BoltNetwork.Connections.Remove(this)) return;
		foreach (BoltEntity e in BoltNetwork.Entities.ToArray())
		{
			if (e == null) continue;
			if (e.source == this) { e.Detach(); e.gameObject.SetActive(false); UnityEngine.Object.Destroy(e.gameObject); }   // gone: no more updates
			else if (e.controller == this) e.RevokeControl();
		}
		foreach (GlobalEventListener l in BoltNetwork.LiveListeners()) l.Disconnected(this);
	}

	public override string ToString() { return "[Connection " + ConnectionId + "]"; }
}

// Host-side, not Bolt API: the other peer of this host or client, in this process. What it would send over the network
// arrives through here: it connects, its entities come as proxies (with control of them given to this peer or not), its events are raised.
public static class BoltLoopback
{
	private static uint s_ids;

	public static BoltConnection Connect()
	{
		var connection = new BoltConnection { ConnectionId = ++s_ids };
		BoltNetwork.Connections.Add(connection);
		foreach (GlobalEventListener l in BoltNetwork.LiveListeners()) l.Connected(connection);
		return connection;
	}

	public static BoltEntity Proxy(BoltConnection from, PrefabId prefabId, Vector3 position, Quaternion rotation, bool giveControl = false)
	{
		BoltEntity entity = BoltNetwork.Arrive(from, prefabId, position, rotation, null, true);
		if (entity != null && giveControl) entity.ControlGiven();
		return entity;
	}

	// This peer's own entity as the peer sees it: a copy that shares its state (replicated at once); the peer's listeners are not here.
	public static BoltEntity Replica(BoltConnection on, BoltEntity owned)
	{
		return BoltNetwork.Arrive(on, owned.prefabId, owned.transform.position, owned.transform.rotation, owned.States, false);
	}

	public static void Raise(BoltConnection from, Bolt.Event evnt)
	{
		evnt.RaisedBy = from;
		BoltNetwork.PendingEvents.Add(evnt);
	}
}

public struct PrefabId : IEquatable<PrefabId>
{
	public readonly int Value;
	public PrefabId(int value) { Value = value; }
	public static bool operator ==(PrefabId a, PrefabId b) { return a.Value == b.Value; }
	public static bool operator !=(PrefabId a, PrefabId b) { return a.Value != b.Value; }
	public bool Equals(PrefabId other) { return Value == other.Value; }
	public override bool Equals(object obj) { return obj is PrefabId && Equals((PrefabId)obj); }
	public override int GetHashCode() { return Value; }
	public override string ToString() { return "[PrefabId:" + Value + "]"; }
}

namespace Bolt
{
	public interface IPrefabPool
	{
		GameObject LoadPrefab(PrefabId prefabId);
		GameObject Instantiate(PrefabId prefabId, Vector3 position, Quaternion rotation);
		void Destroy(GameObject gameObject);
	}

	// Loads a Bolt prefab from Resources by its BoltPrefabs name; absent prefabs give null, as Resources does.
	public class DefaultPrefabPool : IPrefabPool
	{
		public GameObject LoadPrefab(PrefabId prefabId) { return Resources.Load(BoltPrefabs.NameOf(prefabId)) as GameObject; }

		public GameObject Instantiate(PrefabId prefabId, Vector3 position, Quaternion rotation)
		{
			GameObject prefab = LoadPrefab(prefabId);
			return prefab == null ? null : UnityEngine.Object.Instantiate(prefab, position, rotation);
		}

		public void Destroy(GameObject gameObject) { UnityEngine.Object.Destroy(gameObject); }
	}

	// Drives the local simulation: one Bolt frame per fixed step, as Bolt does.
	public class BoltPoll : MonoBehaviour
	{
		protected void FixedUpdate() { BoltNetwork.Simulate(); }
		protected void OnDestroy() { BoltNetwork.Stopped(this); }
	}
}

public static class BoltLauncher
{
	public static void StartServer() { BoltNetwork.Start(BoltNetworkModes.Host); }
	/// <summary>
	/// The port is ignored and no socket is opened, unlike Bolt, which binds the server to that
	/// port.
	/// </summary>
	public static void StartServer(int port) { BoltNetwork.Start(BoltNetworkModes.Host); }
	public static void StartSinglePlayer() { BoltNetwork.Start(BoltNetworkModes.Host); }
	public static void StartClient() { BoltNetwork.Start(BoltNetworkModes.Client); }
	/// <summary>
	/// The port is ignored and no socket is opened, unlike Bolt, which binds the client to that
	/// port.
	/// </summary>
	public static void StartClient(int port) { BoltNetwork.Start(BoltNetworkModes.Client); }
	public static void Shutdown() { BoltNetwork.Shutdown(); }
}

public static class BoltNetwork
{
	private static BoltNetworkModes s_mode;
	private static GameObject s_behaviours;
	private static IPrefabPool s_pool = new DefaultPrefabPool();
	private static string s_scene;
	private static bool s_hooked;
	internal static readonly List<BoltEntity> Entities = new List<BoltEntity>();
	internal static readonly List<GlobalEventListener> Listeners = new List<GlobalEventListener>();
	internal static readonly List<Bolt.Event> PendingEvents = new List<Bolt.Event>();
	internal static readonly List<BoltConnection> Connections = new List<BoltConnection>();

	public static bool isRunning { get { return s_mode != BoltNetworkModes.None; } }
	public static bool isServer { get { return s_mode == BoltNetworkModes.Host; } }
	public static bool isClient { get { return s_mode == BoltNetworkModes.Client; } }
	public static int serverFrame { get; private set; }
	public static int frame { get { return serverFrame; } }
	public static IEnumerable<BoltEntity> entities { get { return Entities.ToArray(); } }
	public static IEnumerable<BoltConnection> connections { get { return Connections.ToArray(); } }

	public static void SetPrefabPool(IPrefabPool pool)
	{
		if (pool == null) throw new ArgumentNullException("pool");
		s_pool = pool;
	}

	public static BoltEntity Instantiate(PrefabId prefabId, Vector3 position, Quaternion rotation)
	{
		if (!RequireRunning("Instantiate")) return null;
		GameObject go = s_pool.Instantiate(prefabId, position, rotation);
		if (go == null)
		{
			Debug.LogError("[Bolt] Could not find prefab " + BoltPrefabs.NameOf(prefabId) + " " + prefabId);
			return null;
		}
		return Attach(go, prefabId);
	}

	public static BoltEntity Instantiate(GameObject prefab, Vector3 position, Quaternion rotation)
	{
		if (!RequireRunning("Instantiate")) return null;
		BoltEntity template = prefab.GetComponent<BoltEntity>();
		if (template == null)
		{
			Debug.LogError("[Bolt] Prefab " + prefab.name + " has no BoltEntity component");
			return null;
		}
		return Attach(UnityEngine.Object.Instantiate(prefab, position, rotation), template.prefabId);
	}

	public static void Destroy(GameObject gameObject)
	{
		BoltEntity entity = gameObject != null ? gameObject.GetComponent<BoltEntity>() : null;
		if (entity == null)
		{
			Debug.LogError("[Bolt] Can only destroy gameobjects with a BoltEntity component through BoltNetwork.Destroy");
			return;
		}
		if (entity.isAttached)
		{
			if (!entity.isOwner)
			{
				Debug.LogWarning("[Bolt] Only the owner can destroy " + entity);
				return;
			}
			entity.Detach();
		}
		s_pool.Destroy(gameObject);
	}

	/// <summary>
	/// The scene is loaded only in this process, unlike Bolt, where a scene load on the server is
	/// also sent to connected clients.
	/// </summary>
	public static void LoadScene(string scene)
	{
		if (!RequireRunning("LoadScene")) return;
		s_scene = scene;
		foreach (GlobalEventListener l in LiveListeners()) l.SceneLoadLocalBegin(scene);
		SceneManager.LoadScene(scene);
	}

	private static BoltEntity Attach(GameObject go, PrefabId prefabId, BoltConnection from = null, Dictionary<Type, IState> states = null, bool announce = true)
	{
		BoltEntity entity = go.GetComponent<BoltEntity>() ?? go.AddComponent<BoltEntity>();
		entity.prefabId = prefabId;
		entity.Attach(from, states, announce);
		return entity;
	}

	internal static BoltEntity Arrive(BoltConnection from, PrefabId prefabId, Vector3 position, Quaternion rotation, Dictionary<Type, IState> states, bool announce)
	{
		if (!RequireRunning("Instantiate")) return null;
		GameObject go = s_pool.Instantiate(prefabId, position, rotation);
		return go == null ? null : Attach(go, prefabId, from, states, announce);
	}

	private static bool RequireRunning(string what)
	{
		if (isRunning) return true;
		Debug.LogError("[Bolt] You can not call BoltNetwork." + what + " while Bolt is not running");
		return false;
	}

	internal static void Start(BoltNetworkModes mode)
	{
		if (isRunning) Shutdown();
		if (!s_hooked)
		{
			s_hooked = true;
			Engine.ResetHooks += Clear;
		}
		SceneManager.sceneLoaded -= OnSceneLoaded;   // a reset of the engine drops the scene's listeners
		SceneManager.sceneLoaded += OnSceneLoaded;
		s_mode = mode;
		serverFrame = 0;
		s_behaviours = new GameObject("BoltBehaviours");
		UnityEngine.Object.DontDestroyOnLoad(s_behaviours);
		s_behaviours.AddComponent<BoltPoll>();
		UpdateGlobalBehaviours(null);
		foreach (GlobalEventListener l in LiveListeners()) l.BoltStartBegin();
		foreach (GlobalEventListener l in LiveListeners()) l.BoltStartDone();
	}

	internal static void Shutdown()
	{
		if (!isRunning) return;
		foreach (GlobalEventListener l in LiveListeners()) l.BoltShutdownBegin();
		BoltEntity[] all = Entities.ToArray();
		Array.Reverse(all);   // the latest first: an entity may lean on an earlier one as it goes
		foreach (BoltEntity e in all)
			if (e != null && e.isAttached) e.Detach();
		GameObject behaviours = s_behaviours;
		Clear();
		if (behaviours != null) UnityEngine.Object.Destroy(behaviours);
	}

	private static void Clear()
	{
		s_mode = BoltNetworkModes.None;
		s_behaviours = null;
		s_scene = null;
		serverFrame = 0;
		Entities.Clear();
		PendingEvents.Clear();
		Connections.Clear();
		s_pool = new DefaultPrefabPool();
	}

	internal static void Stopped(BoltPoll poll)
	{
		if (s_behaviours != null && poll.gameObject == s_behaviours) Clear();
	}

	// Scene loaded through BoltNetwork.LoadScene: the scene's global behaviours come in, then SceneLoadLocalDone.
	private static void OnSceneLoaded(Scene scene, LoadSceneMode mode)
	{
		if (!isRunning || s_scene == null || scene.name != s_scene) return;
		UpdateGlobalBehaviours(s_scene);
		foreach (GlobalEventListener l in LiveListeners()) l.SceneLoadLocalDone(s_scene);
	}

	// Adds to BoltBehaviours every [BoltGlobalBehaviour] listener for this mode and scene, and removes scene ones that no longer match.
	private static void UpdateGlobalBehaviours(string scene)
	{
		if (s_behaviours == null) return;
		foreach (Assembly asm in AppDomain.CurrentDomain.GetAssemblies())
		{
			Type[] types;
			try { types = asm.GetTypes(); }
			catch (ReflectionTypeLoadException e) { types = Array.FindAll(e.Types, t => t != null); }
			foreach (Type t in types)
			{
				if (!typeof(MonoBehaviour).IsAssignableFrom(t) || t.IsAbstract) continue;
				var attr = (BoltGlobalBehaviourAttribute)Attribute.GetCustomAttribute(t, typeof(BoltGlobalBehaviourAttribute), false);
				if (attr == null) continue;
				bool modeOk = (attr.Mode & s_mode) != 0;
				bool sceneOk = attr.Scenes.Length == 0 || (scene != null && Array.Exists(attr.Scenes, s => Regex.IsMatch(scene, "^(?:" + s + ")$")));
				Component existing = s_behaviours.GetComponent(t);
				if (modeOk && sceneOk && existing == null) s_behaviours.AddComponent(t);
				else if (!(modeOk && sceneOk) && existing != null) UnityEngine.Object.Destroy(existing);
			}
		}
	}

	internal static GlobalEventListener[] LiveListeners()
	{
		Listeners.RemoveAll(l => l == null);
		return Listeners.ToArray();
	}

	/// <summary>
	/// Each queued event goes to every live listener on the next fixed step, with no filtering by
	/// target.
	/// </summary>
	internal static void Simulate()
	{
		if (!isRunning) return;
		serverFrame++;
		Bolt.Event[] events = PendingEvents.ToArray();
		PendingEvents.Clear();
		foreach (Bolt.Event ev in events)
			foreach (GlobalEventListener l in LiveListeners()) ev.Dispatch(l);
		Entities.RemoveAll(e => e == null);
		foreach (BoltEntity e in Entities.ToArray())
			if (e != null && e.isAttached) e.Simulate();
	}
}

public static class BoltUtils
{
	// The component on the object itself, else on its children, else on its parents.
	public static T FindComponent<T>(GameObject gameObject) where T : Component
	{
		T c = gameObject.GetComponent<T>();
		if (c == null) c = gameObject.GetComponentInChildren<T>();
		if (c == null) c = gameObject.GetComponentInParent<T>();
		return c;
	}
}
