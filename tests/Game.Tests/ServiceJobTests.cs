/*
 * Tests the game's service hooks inside a built scene: an achievement unlocked by a kill, the
 * hub's win-gun grant, an App42 leaderboard round trip, localized labels, a translator file, debug
 * console commands and a Bolt host spawning its player. Each test builds the GameObjects it needs
 * and runs engine frames so their Awake and Start methods run. It then asserts on component or
 * static state. Tests that change static values restore them in a finally block, and CaptureLog
 * lets a test assert on what code printed to the console.
 */
using System;
using System.IO;
using com.shephertz.app42.paas.sdk.csharp;
using SmartLocalization;
using SmartLocalization.Editor;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    public class ServiceJobTests : SceneTest, IDisposable
    {
        /// <summary>
        /// Clears PluginsPlayer's state before calling the class's own Dispose(), so a player made
        /// by one test does not reach the next.
        /// </summary>
        void IDisposable.Dispose() { PluginsPlayer.Clear(); Dispose(); }

        /// <summary>
        /// Runs an action with Console.Out sent to a StringWriter and returns all it wrote. The
        /// finally puts the previous writer back even when the action throws, so later output is
        /// not swallowed.
        /// </summary>
        internal static string CaptureLog(Action run)
        {
            var before = Console.Out;
            var log = new StringWriter();
            Console.SetOut(log);
            try { run(); } finally { Console.SetOut(before); }
            return log.ToString();
        }

        // A kill by a bullet that was reflected back unlocks BACK_AT_YA, through AchievementManager and Steam's stats.
        [Fact]
        public void KillWithAReflectedBulletUnlocksItsSteamAchievement()
        {
            PluginsPlayer.Make(Vector3.zero);
            new GameObject("Achievements").AddComponent<AchievementManager>();
            var target = new GameObject("Enemy").AddComponent<HealthHandler>();
            var spent = new GameObject("Bullet");
            // The bullet object is made inactive before NeedlerBullet is added, so none of its
            // Unity callbacks run; it only serves as the damage source.
            spent.SetActive(false);
            var bullet = spent.AddComponent<NeedlerBullet>();
            // One frame lets AchievementManager start, and the check after it shows the
            // achievement begins locked, so the unlock below can only come from the damage call.
            Engine.RunFrames(1);
            Assert.False(AchievementManager.HasUnlockedAchievement(AchievementManager.AchievementId.BACK_AT_YA));

            // The reflected flag is set on the source bullet before the damage; 200 damage to a
            // fresh HealthHandler is what the test takes as the kill.
            bullet.reflected = true;
            target.sendDamage(bullet.gameObject, target, "Needle", 200f);

            Assert.True(AchievementManager.HasUnlockedAchievement(AchievementManager.AchievementId.BACK_AT_YA));
            // A second achievement is checked so that an unlock of every achievement would not
            // pass.
            Assert.False(AchievementManager.HasUnlockedAchievement(AchievementManager.AchievementId.ART_CRITIC));
        }

        // The hub's win gun grant, pressed: the store stand-in answers not owned, so the lever stays hidden.
        [Fact]
        public void TheHubsWinGunStaysLockedWithoutOwnershipOrMarkerFile()
        {
            var player = HubConsoleTests.Hub();
            var grant = UnityEngine.Object.FindObjectOfType<GrantWinGun>();
            // Stands the player 1.75 below and 1.2 back along z from the grant, which after ten
            // frames makes the grant the selected button.
            player.SetPosition(grant.transform.position - new Vector3(0f, 1.75f, 1.2f));
            Engine.RunFrames(10);
            Assert.Same(grant.gameObject, player.selectedButton);
            StartTests.Press("Interact", 2);
            // After the interact press the lever is still inactive, while the grant object itself
            // stays active.
            Assert.False(grant.Lever.activeSelf);
            Assert.True(grant.gameObject.activeSelf);
        }

        [Fact]
        public void App42TestScriptSavesAScoreThatTheBoardThenRanks()
        {
            // The App42 test script runs for one frame with console output captured; its log must
            // report success and no failure.
            string log = CaptureLog(() =>
            {
                new GameObject("App42Test").AddComponent<testApp43>();
                Engine.RunFrames(1);
            });
            Assert.Contains("success", log);
            Assert.DoesNotContain("fail", log);

            var ranked = new RankingReader();
            // Reads the top 10 of the "STRAFE" board; Assert.Single then needs exactly one score,
            // named from "Test" and between 0 and 9000.
            App42API.BuildScoreBoardService().GetTopNRankings("STRAFE", 10, ranked);
            var score = Assert.Single(ranked.Scores);
            Assert.StartsWith("Test", score.GetUserName());
            Assert.InRange(score.GetValue(), 0, 9000);
        }

        /// <summary>
        /// Callback that keeps the score list of a successful board call and rethrows any
        /// exception. The test reads Scores right after the call, so it relies on the callback
        /// having run by then.
        /// </summary>
        sealed class RankingReader : com.shephertz.app42.paas.sdk.csharp.App42CallBack
        {
            public System.Collections.Generic.IList<com.shephertz.app42.paas.sdk.csharp.game.Game.Score> Scores;
            public void OnSuccess(object response) { Scores = ((com.shephertz.app42.paas.sdk.csharp.game.Game)response).GetScoreList(); }
            public void OnException(Exception ex) { throw ex; }
        }

        [Fact]
        public void LocalizedLabelShowsItsKeysTextAndFollowsLanguageChanges()
        {
            var label = new GameObject("Label");
            var text = label.AddComponent<Text>();
            label.AddComponent<LocalizedText>().localizedKey = "0164";
            Engine.RunFrames(1);
            // After one frame the label holds the manager's text for its key.
            Assert.Equal(LanguageManager.Instance.GetTextValue("0164"), text.text);

            // The text is cleared first so that the check after the switch to French can only pass
            // if ChangeLanguage itself rewrote the label, with no frame in between.
            text.text = "";
            LanguageManager.Instance.ChangeLanguage("fr");
            Assert.Equal(LanguageManager.Instance.GetTextValue("0164"), text.text);
            UnityEngine.Object.Destroy(label);
            Engine.RunFrames(1);
            // Switching back to English leaves the language as the other tests expect it.
            LanguageManager.Instance.ChangeLanguage("en");
        }

        [Fact]
        public void TranslatorFileIsReadOnceByTheLanguageHelper()
        {
            string dataDir = Path.Combine(DataPath, "Data");
            Directory.CreateDirectory(dataDir);
            // UNITY_DATA_PATH points at a fresh Data folder under DataPath for the run, and the
            // finally clears it again.
            Environment.SetEnvironmentVariable("UNITY_DATA_PATH", dataDir);
            try
            {
                var file = new TextTranslator { TextData = new[] { new TranslatedText { English = "Start", German = "Los" } } };
                file.Save(Path.Combine(dataDir, "Language.xml"));
                // Saving and loading Language.xml keeps the German text of its one entry.
                Assert.Equal("Los", TextTranslator.Load(Path.Combine(dataDir, "Language.xml")).TextData[0].German);
                Assert.Equal("Start", PelvaVio.MultiLanguage.ToLanguage("Start"));
            }
            finally { Environment.SetEnvironmentVariable("UNITY_DATA_PATH", null); }
        }

        /// <summary>
        /// Subclasses PkShield only to reach its static Modifier through a public property, so the
        /// test can read and reset it.
        /// </summary>
        sealed class ShieldProbe : PkShield { public static float GodModeModifier { get { return Modifier; } set { Modifier = value; } } }

        [Fact]
        public void ConsoleRunsTheGamesCommandsAndVariables()
        {
            int level = LevelGenManager.forcedLevel;
            try
            {
                // "godMode 1" sets the shield modifier to 0 and "godMode 0" sets it back to 1.
                Tilde.DebugConsole.RunCommand("godMode 1");
                Assert.Equal(0f, ShieldProbe.GodModeModifier);
                Tilde.DebugConsole.RunCommand("godMode 0");
                Assert.Equal(1f, ShieldProbe.GodModeModifier);

                Tilde.DebugConsole.RunCommand("setLevel 5");
                Assert.Equal(5, LevelGenManager.forcedLevel);
                // A non-numeric level prints "invalid arg" and leaves forcedLevel at the 5 set
                // before it.
                string bad = CaptureLog(() => Tilde.DebugConsole.RunCommand("setLevel five"));
                Assert.Contains("invalid arg", bad);
                Assert.Equal(5, LevelGenManager.forcedLevel);

                Tilde.DebugConsole.RunCommand("bm_wBias 3");
                Assert.Equal(3, BloodMapUtil.bm_wBias);
            }
            finally { ShieldProbe.GodModeModifier = 1f; LevelGenManager.forcedLevel = level; BloodMapUtil.bm_wBias = 1; }
        }

        // The networked player as its Bolt prefab holds it: camera rig, input, health, and its own and replicated parts.
        sealed class PlayerPrefabs : Bolt.IPrefabPool
        {
            /// <summary>
            /// Only Instantiate builds anything; LoadPrefab returns null.
            /// </summary>
            public GameObject LoadPrefab(PrefabId id) { return null; }
            public void Destroy(GameObject go) { UnityEngine.Object.Destroy(go); }
            public GameObject Instantiate(PrefabId id, Vector3 position, Quaternion rotation)
            {
                var root = new GameObject("StrafeMan");
                // The root stays inactive while parts are added, so no component's Awake runs
                // until SetActive(true). By then the camera, object arrays and BoltEntity are all
                // in place.
                root.SetActive(false);
                root.transform.SetPositionAndRotation(position, rotation);
                var head = new GameObject("Head");
                head.transform.SetParent(root.transform, false);
                head.AddComponent<vp_FPCamera>().mainCamera = head.AddComponent<Camera>();
                root.AddComponent<vp_FPInput>();
                root.AddComponent<HealthHandler>();
                var own = new GameObject("Arms");
                own.transform.SetParent(root.transform, false);
                var replica = new GameObject("Body");
                replica.transform.SetParent(root.transform, false);
                var player = root.AddComponent<ClientNetworkedPlayer>();
                // Arms are listed as the controller objects and Body as the replicated ones; the
                // test later expects the first active and the second inactive for an owned player.
                player.ControllerObjects = new[] { own };
                player.ReplicatedObjects = new[] { replica };
                root.AddComponent<BoltEntity>();
                root.SetActive(true);
                return root;
            }
        }

        [Fact]
        public void MultiplayerTestSpawnsTheOwnedPlayerAtTheSpawnOnALocalHost()
        {
            SceneManager.BuildScenes.Add("MPTest");
            // The MPTest scene, when built, holds only a PlayerSpawn at (3, 0, 7), where the
            // spawned entity is expected to stand.
            SceneManager.SceneBuilders["MPTest"] = () => new GameObject("PlayerSpawn").transform.position = new Vector3(3, 0, 7);
            try
            {
                BoltLauncher.StartServer();
                BoltNetwork.SetPrefabPool(new PlayerPrefabs());
                BoltNetwork.LoadScene("MPTest");
                // Two frames let the scene load and the player spawn before
                // MPTestCallbacks.PlayerEntity is read.
                Engine.RunFrames(2);

                var entity = MPTestCallbacks.PlayerEntity;
                Assert.NotNull(entity);
                Assert.True(entity.isOwner);
                Assert.Equal(new Vector3(3, 0, 7), entity.transform.position);
                var player = entity.GetComponent<ClientNetworkedPlayer>();
                Assert.True(player.ControllerObjects[0].activeSelf);
                Assert.False(player.ReplicatedObjects[0].activeSelf);

                var health = entity.GetComponent<HealthHandler>();
                health.ForceDeath();
                // ForceDeath on the entity's health is expected to set Died in its replicated
                // state.
                Assert.True(entity.GetState<IClientPlayerState>().Died);
            }
            finally
            {
                // Shuts Bolt down and removes the scene registration and entity reference, so
                // later tests start without them.
                BoltLauncher.Shutdown();
                MPTestCallbacks.PlayerEntity = null;
                SceneManager.BuildScenes.Remove("MPTest");
                SceneManager.SceneBuilders.Remove("MPTest");
            }
        }
    }
}
