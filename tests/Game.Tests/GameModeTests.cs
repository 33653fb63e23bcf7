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
    }
}
