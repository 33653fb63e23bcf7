using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Game.Tests.StartTests;

namespace Game.Tests
{
    public class DosTerminalTests : SceneTest
    {
        public DosTerminalTests() { NextRun.Start(); }

        // The game scene with the terminal opened from the main menu's DOS computer and its start-up screen typed out.
        static CommandLineText OpenTerminal()
        {
            FirstScene.Load();
            Engine.RunFrames(400);
            Press(KeyCode.RightArrow);
            Press("Submit", 200);
            return Object.FindObjectOfType<CommandLineText>();
        }

        internal static void Type(string command)
        {
            UnityEngine.Input.TypeText(command);
            Engine.RunFrames(1);
            UnityEngine.Input.TypeText("\n");
            UnityEngine.Input.SetKey(KeyCode.Return, true);
            Engine.RunFrames(1);
            UnityEngine.Input.SetKey(KeyCode.Return, false);
            Engine.RunFrames(5);
        }

        static void Erase(int letters)
        {
            for (int i = 0; i < letters; i++) { UnityEngine.Input.TypeText("\b"); Engine.RunFrames(1); }
        }

        static string[] Answers(CommandLineText line) { return line.lines.Select(l => l.GetComponentsInChildren<Text>(true).Last().text).ToArray(); }

        [Fact]
        public void TypedSpeedzoneCommandPlaysTheEntryAnimationIntoTheSpeedZoneMenu()
        {
            var line = OpenTerminal();
            Assert.NotNull(line);
            Type("speedzone");
            Assert.Equal(new[] { "SPEEDZONE", "RUNNING" }, Answers(line).Take(2));
            var dos = DOSScreenMenuController.Self;
            Engine.RunFrames(60);
            Assert.True(dos.SpeedZoneController.gameObject.activeInHierarchy);
            Assert.False(line.gameObject.activeInHierarchy);
        }
    
        // A line animated in from a hovered item, cut short by two backspaces, then another item hovered: the shorter text
        // is erased and the new one typed in.
        [Fact]
        public void AHoveredLineCutByBackspacesGivesWayToTheNextHoveredOne()
        {
            var line = OpenTerminal();
            var first = new GameObject("First").AddComponent<Text>();
            first.text = "speedzone";
            var second = new GameObject("Second").AddComponent<Text>();
            second.text = "dir";
            line.SetText(first);
            Engine.RunFrames(60);
            Assert.Equal("SPEEDZONE", line.text.text);
            Erase(2);
            var log = ServiceJobTests.CaptureLog(() => { line.SetText(second); Engine.RunFrames(60); });
            Assert.DoesNotContain("Exception", log);
            Assert.Equal("DIR", line.text.text);
        }

        // Every third answer reprints the directory listing under it: copies of its lines, the listing itself left in place.
        [Fact]
        public void TheThirdAnswerReprintsTheDirectoryAndLeavesTheListingInPlace()
        {
            var line = OpenTerminal();
            var listing = line.dirInfo.Skip(1).Where(d => d.gameObject.activeSelf).ToArray();
            var at = listing.Select(d => d.localPosition).ToArray();
            Type("dir");
            Type("dir");
            Type("dir");
            Assert.Equal(at, listing.Select(d => d.localPosition).ToArray());
        }

        // The password counts only right after LOGIN's prompt (then AllowDebug runs); a wrong one is refused, an unknown
        // command is named back, and a mini game answers "locked" until its save counter reaches 3.
        [Fact]
        public void PasswordAllowsDebugOnlyAfterThePromptAndMiniGamesStayLockedUntilUnlocked()
        {
            STRAFESave.GetCachedSave().DOSUnlocks[3] = 3;       // the mine game's packets all found
            var line = OpenTerminal();
            Type("910727");                                     // no prompt: nothing answers and the text stays typed
            Assert.Empty(line.lines);
            Assert.Equal("910727", line.text.text);
            Erase(6);
            Type("login");
            Type("123");
            Type("910727");                                     // the wrong password ended the prompt
            Erase(6);
            Type("dir");
            Assert.Equal(new[] { "LOGIN", "ENTER PASSWORD:", "123", "INCORRECT LOGIN", "DIR", "0454: \"DIR\"" }, Answers(line).Take(6));
            Assert.False(Input.AllowDebug);

            Type("LOGIN");
            Type("910727");
            Assert.Contains("ACCESS GRANTED", Answers(line));
            Assert.True(Input.AllowDebug);

            Type("jobyhawk");
            var answers = Answers(line);
            Assert.Equal("0453", answers[System.Array.LastIndexOf(answers, "JOBYHAWK") + 1]);
            Type("trappymine");                                 // unlocked: runs and hands back to the game
            answers = Answers(line);
            Assert.Equal("RUNNING", answers[System.Array.LastIndexOf(answers, "TRAPPYMINE") + 1]);
            Assert.False(DOSScreenMenuController.Self.gameObject.activeInHierarchy);
        }

        // RADRATS, unlocked as the save records three RadRats packets, loads the rats map and hands over to its player (the
        // level's player asleep), who walks with the rats gun; a lethal hit is the map's loss: he is taken out, the map
        // unloads and the level's player is back.
        [Fact]
        public void TypedRadratsHandsOverToTheRatsMapsPlayerAndItsLossBringsBackTheLevelsPlayer()
        {
            STRAFESave.GetCachedSave().DOSUnlocks[(int)InstallingNotice.PacketTypes.RadRats] = 3;
            OpenTerminal();
            var player = StrafeMan_Controller.playerComponent;
            Type("radrats");
            Engine.RunFrames(120);
            var small = StrafeMan_Controller.playerComponent;
            Assert.NotSame(player, small);
            Assert.False(player.gameObject.activeInHierarchy);
            Assert.Equal("RatsMap", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
            Assert.Equal("StrafeRatsGun", small.myEventHandler.CurrentWeaponName.Get());
            var at = small.transform.position;
            UnityEngine.Input.SetKey(KeyCode.W, true);
            Engine.RunFrames(60);
            UnityEngine.Input.SetKey(KeyCode.W, false);
            Assert.True(small.transform.position.z > at.z + 3f, small.transform.position.ToString());

            small.hh.sendDamage(Object.FindObjectOfType<RatsMapSpawner>().gameObject, small.hh, "Melee", 200f);
            Engine.RunFrames(60);
            Assert.True(RatsMapController.TheController.AlreadyLeaving);
            Assert.True(small.hh.health > 0f);
            Engine.RunFrames(8 * 60);
            Assert.Same(player, StrafeMan_Controller.playerComponent);
            Assert.True(player.gameObject.activeInHierarchy);
            Assert.Null(GameObject.Find("RatsMap"));
            Assert.False(STRAFESave.GetCachedSave().ratsCompleted);
        }
    }
}
