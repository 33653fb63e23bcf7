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

        static void Type(string command)
        {
            UnityEngine.Input.TypeText(command);
            Engine.RunFrames(1);
            UnityEngine.Input.TypeText("\n");
            UnityEngine.Input.SetKey(KeyCode.Return, true);
            Engine.RunFrames(1);
            UnityEngine.Input.SetKey(KeyCode.Return, false);
            Engine.RunFrames(5);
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
    }
}
