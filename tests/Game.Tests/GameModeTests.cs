using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class GameModeTests : SceneTest
    {
        const BindingFlags Inst = BindingFlags.Instance | BindingFlags.NonPublic;

        // The speed zone's HUD as the player prefab holds it: percentage and clock digits drawn from the number sprites.
        static SpeedzoneHUD SpeedzoneHud()
        {
            var go = new GameObject("SpeedzoneHUD");
            var hud = go.AddComponent<SpeedzoneHUD>();
            Sprite[] Numbers(string n) => Enumerable.Range(0, 11).Select(i => { var s = Sprite.Create(new Texture2D(4, 4), new Rect(0, 0, 4, 4), Vector2.zero); s.name = n + i; return s; }).ToArray();
            hud.ThickNumbers = Numbers("thick");
            hud.ThinNumbers = Numbers("thin");
            hud.Color1 = Color.white; hud.Color2 = Color.green;
            foreach (var f in typeof(SpeedzoneHUD).GetFields().Where(f => f.FieldType == typeof(SpriteRenderer)))
            {
                var digit = new GameObject(f.Name);
                digit.transform.SetParent(go.transform, false);
                f.SetValue(hud, digit.AddComponent<SpriteRenderer>());
            }
            return hud;
        }

        // The run's clock is kept three times under different random offsets; an edit of one copy in memory is outvoted,
        // the copy rebuilt, and the HUD keeps showing the true time.
        [Fact]
        public void SpeedzoneClockOutvotesATamperedCopyAndTheHudShowsTheTrueTime()
        {
            var hud = SpeedzoneHud();
            Engine.RunFrames(1);
            hud.timeInSeconds.Increment(65f);            // as TempSpeedZone.Update adds the run's time
            hud.percentage = 92;
            var copies = (Strafe_Utils.SemiProtectedValue[])typeof(Strafe_Utils.SemiProtectedValueSet).GetField("vals", Inst).GetValue(hud.timeInSeconds);
            var stored = typeof(Strafe_Utils.SemiProtectedValue).GetField("value", Inst);
            stored.SetValue(copies[0], (decimal)stored.GetValue(copies[0]) - 60m);   // the first copy edited down a minute
            Engine.RunFrames(1);

            Assert.Equal(65.0, hud.timeInSeconds.Get());
            Assert.Equal(new[] { 65m, 65m, 65m }, copies.Select(c => c.Get()));
            Assert.Equal(new[] { "thin5", "thin0", "thin1" }, new[] { hud.Seconds1, hud.Seconds2, hud.Minutes1 }.Select(r => r.sprite.name));
            Assert.Equal(new[] { "thick9", "thick2", "thick10" }, new[] { hud.Percentage1, hud.Percentage2, hud.Percentage3 }.Select(r => r.sprite.name));
            Assert.Equal(Color.green, hud.Percentage1.color);
        }

        // A pause hides the HUD's digits and the resume shows them again, the second pause as the first.
        [Fact]
        public void SpeedzoneHudHidesItsDigitsAtEachPause()
        {
            var hud = SpeedzoneHud();
            Engine.RunFrames(1);
            hud.timeInSeconds.Increment(65f);
            for (int pause = 1; pause <= 2; pause++)
            {
                Time.timeScale = 0f;
                Engine.RunFrames(1);
                Assert.False(hud.Seconds1.enabled || hud.Minutes1.enabled || hud.Percentage1.enabled, "pause " + pause);
                Time.timeScale = 1f;
                Engine.RunFrames(1);
                Assert.True(hud.Seconds1.enabled && hud.Minutes1.enabled && hud.Percentage1.enabled, "resume " + pause);
            }
        }
    
        // The tutorial's jump station: the first state puts the player on the station with jumping allowed and looking held; the
        // first jump completes it, names the count in the centre text and, after the station's delay, moves the tutorial to the next station.
        [Fact]
        public void TutorialJumpStationCompletesOnTheFirstJumpAndMovesToTheNextStation()
        {
            var floor = new GameObject("Floor");
            floor.AddComponent<BoxCollider>().size = new Vector3(50f, 1f, 50f);
            floor.transform.position = new Vector3(0f, -0.5f, 0f);
            MenuPrefabs.Register();
            var player = PlayerRig.Build(Vector3.zero);
            MiniGameScenes.GiveDescriptionText(player.GetComponent<StrafeMan_Controller>());
            var centre = new GameObject("CenterText");
            centre.AddComponent<RectTransform>();
            centre.SetActive(false);
            var template = new GameObject("Line").AddComponent<UnityEngine.UI.Text>();
            template.transform.SetParent(centre.transform, false);
            new GameObject("Strike").AddComponent<UnityEngine.UI.Image>().transform.SetParent(template.transform, false);
            FirstScene.Set(centre.AddComponent<CenterTextController>(), "LineTemplate", template);
            centre.SetActive(true);

            GameObject Station(string name, Vector3 at) { var g = new GameObject(name); g.SetActive(false); g.transform.position = at; return g; }
            var jump = Station("JumpStation", new Vector3(0f, 0f, 5f));
            jump.AddComponent<JumpZoneController>();
            var next = Station("NextStation", new Vector3(0f, 0f, 15f));
            var go = new GameObject("Tutorial");
            go.SetActive(false);
            go.AddComponent<AudioSource>();
            var tutorial = go.AddComponent<TutorialController>();
            tutorial.foodDispenser = new GameObject("FoodDispenser").AddComponent<FoodDispenser>();
            tutorial.foodDispenser.enabled = false;            // the food station's own state
            TutorialController.TutorialStateData State(GameObject station, bool jumping) => new TutorialController.TutorialStateData
            {
                ToActivate = station, PlayerPosition = station.transform, AllowJump = jumping, AllowMovement = true, AllowLook = !jumping, TimeDelayToEndState = 0.5f,
                DelayedObjectActivations = new TutorialController.ObjectTimePair[0], ObjectsToActivateEarly = new TutorialController.ObjectTimePair[0], ObjectToDisableTemporarily = new TutorialController.ObjectTimePair[0],
            };
            FirstScene.Set(tutorial, "StateData", new[] { State(Station("Intro", Vector3.zero), false), State(jump, true), State(next, false) });
            FirstScene.Set(tutorial, "StartingState", 1);       // the intro movie already seen
            go.SetActive(true);
            Engine.RunFrames(30);

            var input = player.GetComponent<vp_FPInput>();
            Assert.True(jump.activeSelf);
            Assert.True(input.AllowJump && !input.AllowMouseLook);
            Assert.Equal(5f, player.transform.position.z, 1);
            UnityEngine.Input.SetButton("Jump", true);
            Engine.RunFrames(2);
            UnityEngine.Input.SetButton("Jump", false);
            Assert.StartsWith("1 ", template.text);
            Engine.RunSeconds(1f);                              // the station's end delay

            Assert.False(jump.activeSelf);
            Assert.True(next.activeSelf);
            Assert.False(input.AllowJump);
            Assert.True(input.AllowMouseLook);
            Assert.Equal("", template.text);                    // the line went back with the station
        }
    }
}
