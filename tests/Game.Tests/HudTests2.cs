using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Game.Tests.StartTests;

namespace Game.Tests
{
    public class HudTests2 : SceneTest
    {
        public HudTests2() { NextRun.Start(); }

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

        // FAMILY shows the terminal's picture revealed line by line under its loading sound; TAPE plays the movie with its
        // sound track and hands back to the start-up screen by itself when the track ends.
        [Fact]
        public void TerminalShowsAPictureDrawnInAndPlaysATapeThatEndsByItself()
        {
            FirstScene.Load();
            Engine.RunFrames(400);
            Press(KeyCode.RightArrow);
            Press("Submit", 200);
            var start = Object.FindObjectOfType<DOSMenuController>();
            var bloom = GameObject.Find("DOSScreenUICamera(Clone)").GetComponent<UnityStandardAssets.ImageEffects.Bloom>();

            Type("family");
            var image = Object.FindObjectOfType<DOSImageController>();
            Assert.False(start.gameObject.activeInHierarchy);
            Assert.Same(image.Images[0], image.MyImage.sprite);
            Assert.Equal(new Vector2(200, 100), image.ImageBlocker.sizeDelta);
            Assert.Equal(3f, image.transform.localScale.x);          // a short picture is shown three times its size
            Assert.Equal(0.4f, bloom.bloomIntensity);
            Engine.RunSeconds(0.5f);
            float y = image.ImageBlocker.localPosition.y;
            Assert.InRange(y, -96f, -4f);
            Assert.Contains(Object.FindObjectsOfType<AudioSource>(), a => a.isPlaying && a.clip == image.LoadingSound && a.loop);
            Engine.RunSeconds(8f);
            Assert.Equal(-100f, image.ImageBlocker.localPosition.y);
            Press("Cancel", 5);
            Assert.True(start.gameObject.activeInHierarchy);
            Assert.False(image.gameObject.activeInHierarchy);
            Assert.Equal(0f, image.ImageBlocker.localPosition.y);

            Type("tape");
            var video = Object.FindObjectOfType<DOSVideoController>();
            Assert.Equal("Tape", video.PlayerAudio.clip.name);
            Assert.True(video.PlayerAudio.isPlaying && video.Movies[0].isPlaying);
            Assert.Equal(0.2f, bloom.bloomIntensity);
            Engine.RunSeconds(2f);
            Assert.False(video.Movies[0].isPlaying);
            Assert.True(video.gameObject.activeInHierarchy);          // held on its last frame...
            Engine.RunSeconds(1.6f);
            Assert.False(video.gameObject.activeInHierarchy);         // ...then back to the start-up screen
            Assert.True(start.gameObject.activeInHierarchy);
            Assert.False(video.PlayerAudio.isPlaying);
        }
    }
}
