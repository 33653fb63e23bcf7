/*
 * Tests for two shared mode services: the centre-text line pool handed out as handles, and the
 * music controller's zone tracks, fades and ambience. Both tests build their component on an
 * inactive object and fill its fields, one of them private and set by reflection, before switching
 * it on. Clip makes a one-second mono clip (44100 samples at 44100 Hz) whose name the asserts look
 * up.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    public class ModeTests : SceneTest
    {
        /// <summary>
        /// xUnit builds a new class instance for each test, so NextRun.Start runs before every
        /// test.
        /// </summary>
        public ModeTests() { NextRun.Start(); }

        static AudioClip Clip(string name) { var c = AudioClip.Create(name, 44100, 1, 44100, false); c.name = name; return c; }

        [Fact]
        public void CentreTextHandlesTakeLinesInOrderAndCloseTheGapOnReturn()
        {
            var hud = new GameObject("CenterText").AddComponent<RectTransform>();
            hud.sizeDelta = new Vector2(400, 200);
            var template = new GameObject("Line").AddComponent<Text>();
            template.rectTransform.SetParent(hud, false);
            template.rectTransform.sizeDelta = new Vector2(400, 40);
            var bar = new GameObject("Strike").AddComponent<RectTransform>();
            bar.gameObject.AddComponent<Image>();
            bar.SetParent(template.rectTransform, false);
            hud.gameObject.SetActive(false);
            var centre = hud.gameObject.AddComponent<CenterTextController>();
            // LineTemplate is private, so it is set by reflection before the object becomes
            // active.
            typeof(CenterTextController).GetField("LineTemplate", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).SetValue(centre, template);
            hud.gameObject.SetActive(true);
            Engine.RunFrames(1);

            var lines = hud.GetComponentsInChildren<Text>(true);
            Assert.Equal(4, lines.Length);           // the template and copies at -40, -80, -120
            // Copies step down by the template's 40-unit height: 3 x -40 = -120.
            Assert.Equal(-120f, lines[3].rectTransform.anchoredPosition.y);
            var a = CenterTextController.Instance.GetTextHandle();
            var b = CenterTextController.Instance.GetTextHandle();
            a.text = "KILL THEM ALL";
            b.text = "FIND THE EXIT";
            Assert.Equal(0, a.LineIndex);
            Assert.Equal("KILL THEM ALL", lines[0].text);
            Assert.Equal("FIND THE EXIT", lines[1].text);
            b.strikeThrough = true;

            CenterTextController.Instance.ReturnTextHandle(a);
            Assert.Equal(0, b.LineIndex);
            Assert.Equal("FIND THE EXIT", lines[0].text);
            Assert.Equal("", lines[1].text);
            // The freed line is emptied and hidden.
            Assert.False(lines[1].gameObject.activeSelf);
            CenterTextController.Instance.ReturnTextHandle(b);
        }

        [Fact]
        public void MusicFadesToTheZoneTrackAndAmbiencePlaysOnce()
        {
            var go = new GameObject("Music");
            go.SetActive(false);
            var music = go.AddComponent<MusicController>();
            music.ManualOnly = true;
            music.AmbienceSources = new List<AudioSource>();
            music.HubZone.Add(Clip("hub"));
            music.IcarusZone.AddRange(new[] { Clip("icarus intro"), Clip("icarus loop") });
            music.BurbsAmbience.Add(Clip("burbs wind"));
            go.SetActive(true);
            // Activating the object registers it as the shared TheMusicController.
            Assert.Same(music, MusicController.TheMusicController);

            music.setTrack(MusicController.Zone.Hub, 0);
            music.Play(true);
            Assert.Equal(MusicController.Zone.Hub, music.CurrentTrackZone);
            // A 0.5-second fade to Icarus track 0, the intro clip in IcarusZone.
            music.FadeTo(MusicController.Zone.Icarus, 0, 0.5f, false);
            Engine.RunSeconds(0.25f);
            // A quarter second in, the hub clip is still on the primary source.
            Assert.Equal("hub", music.PrimarySource.clip.name);
            Engine.RunSeconds(0.5f);
            Assert.Equal(MusicController.Zone.Icarus, music.CurrentTrackZone);
            Assert.Equal(0, music.CurrentTrack);
            Assert.True(music.PrimarySource.isPlaying);
            // After 0.75 seconds in all, the fade is over and the new track plays at full volume.
            Assert.Equal(1f, music.PrimarySource.volume);

            var wind = music.PlayAmbience(MusicController.Zone.Cave, 0);
            // Cave ambience is drawn from the BurbsAmbience list.
            Assert.Equal("burbs wind", wind.clip.name);
            Assert.True(wind.isPlaying && wind.loop);
            Assert.Null(music.PlayAmbience(MusicController.Zone.Cave, 0, false));   // already playing
            music.ClearAllAmbience();
            Assert.False(wind.isPlaying);
        }
    }
}
