/*
 * Scene tests for three behaviours: a debug key gated by the DOS terminal's AllowDebug, LoopColor
 * cycling a material's emission hue over time, and the up-close-only run mod moving an enemy's
 * parts onto layer 15. The tests change static game state, so the explicit Dispose clears it
 * before the scene is torn down.
 */
using System;
using UnityEngine;
using UnityEngine.Audio;
using Xunit;

namespace Game.Tests
{
    public class SharedTypesTests : SceneTest, IDisposable
    {
        /// <summary>
        /// Resets the statics these tests set (debug flag, active run mods, the plugins player) so
        /// a later test starts with debug off and no mods, then calls Dispose.
        /// </summary>
        void IDisposable.Dispose()
        {
            global::Input.AllowDebug = false;
            LevelGenManager.CurrentMod.Clear();
            PluginsPlayer.Clear();
            Dispose();
        }

        // A debug key (allowedInRelease false) counts only once the DOS terminal's AllowDebug ran.
        [Fact]
        public void DebugKeyWorksOnlyAfterTheTerminalAllowsDebugging()
        {
            var panel = new GameObject("DebugPanel").AddComponent<PressB>();
            var child = new GameObject("Hidden");
            child.transform.SetParent(panel.transform);
            child.SetActive(false);
            Engine.RunFrames(1);

            UnityEngine.Input.SetKey(KeyCode.B, true);
            Engine.RunFrames(1);
            UnityEngine.Input.SetKey(KeyCode.B, false);
            Engine.RunFrames(1);
            // The press before the terminal allowed debugging leaves the child hidden.
            Assert.False(child.activeSelf);

            // Only this call enables the debug key, so the same B press now shows the child.
            new GameObject("DOS").AddComponent<DOSScreenMenuController>().AllowDebug();
            UnityEngine.Input.SetKey(KeyCode.B, true);
            Engine.RunFrames(1);
            Assert.True(child.activeSelf);
        }

        [Fact]
        public void LoopColorCyclesTheHueThroughHsb()
        {
            var lamp = new GameObject("Lamp");
            var renderer = lamp.AddComponent<MeshRenderer>();
            var loop = lamp.AddComponent<LoopColor>();
            loop.paramName = "_EmissionColor";
            loop.speed = 1f;
            loop.parameters = new Vector4(1f, 1f, 1f, 0.5f);

            // With speed 1, a third of a second moves the hue a third of the way round: green
            // here, blue after two thirds; parameters.w comes out as alpha 0.5.
            Engine.RunSeconds(1f / 3f);
            Color green = renderer.material.GetColor("_EmissionColor");
            Assert.True(green.g > 0.9f && green.r < 0.15f && green.b < 0.15f, green.ToString());
            Assert.Equal(0.5f, green.a, 3);
            Engine.RunSeconds(1f / 3f);
            Color blue = renderer.material.GetColor("_EmissionColor");
            Assert.True(blue.b > 0.9f && blue.r < 0.15f && blue.g < 0.15f, blue.ToString());
        }

        // Under the "enemies up close only" mod the enemy's layer-0 parts move to layer 15, out of the movement ray mask.
        [Fact]
        public void UpCloseOnlyModMovesTheEnemysDefaultLayerPartsOutOfTheRayMask()
        {
            var player = PluginsPlayer.Make(Vector3.zero);
            player.sounds = player.gameObject.AddComponent<PlayerSounds>();
            player.sounds.EnemiesMixer = new AudioMixerGroup { audioMixer = new AudioMixer() };
            LevelGenManager.CurrentMod.addMod(LevelGenManager.RunMod.EnemiesUpCloseOnly);

            var enemy = new GameObject("Enemy");
            // The enemy is built inactive so that Enemy_Controller sets up only on activation,
            // with the full hierarchy already attached.
            enemy.SetActive(false);
            enemy.AddComponent<CharacterController>();
            enemy.AddComponent<HealthHandler>();
            var body = new GameObject("Body");
            body.transform.SetParent(enemy.transform);
            var arm = new GameObject("Arm");
            arm.transform.SetParent(body.transform);
            var shield = new GameObject("Shield") { layer = 8 };
            shield.transform.SetParent(enemy.transform);
            var strap = new GameObject("Strap");
            strap.transform.SetParent(shield.transform);
            enemy.AddComponent<Enemy_Controller>();
            enemy.SetActive(true);

            // Body and Arm started on layer 0 and end on 15; the Shield branch, set to 8, keeps 8.
            Assert.Equal(15, body.layer);
            Assert.Equal(15, arm.layer);
            Assert.Equal(8, shield.layer);
            Assert.Equal(8, strap.layer);
        }
    }
}
