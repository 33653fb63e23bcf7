using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using static Game.Tests.StartTests;

namespace Game.Tests
{
    public class GoingHomePropsTests : SceneTest
    {
        // Going Home's scene with its player handed over (as LoadGoingHome does): past the intro he picks up the photo and
        // walks ahead through the ambience zone, the music trigger and the voice line that makes the bin usable; the bin
        // takes the photo, and with the inventory empty the club's door opens.
        [Fact]
        public void WalkingAheadChangesTheAmbienceAndMusicAndTheBinTakesThePhotoAndOpensTheClubDoor()
        {
            SceneManager.LoadScene("Going Home");
            SceneManager.ProcessPendingLoads();
            var me = GameObject.Find("GoingHome").transform.GetChild(0);
            me.parent = null;
            me.gameObject.SetActive(true);
            Engine.RunFrames(6 * 60);
            Press("Interact", 2);
            var home = GoingHome.TheGoingHome;
            Assert.Equal("Photo", Assert.Single(home.Inventory).Name);
            UnityEngine.Input.SetKey(KeyCode.W, true);
            Engine.RunFrames(90);
            UnityEngine.Input.SetKey(KeyCode.W, false);
            Assert.Equal("GH_Song_Walk", home.MusicPlayer.clip.name);
            Assert.True(home.Rain.volume > 0f);
            Assert.Null(GameObject.Find("GHMusicTrigger"));
            var door = GameObject.Find("ClubDoor").transform;
            float shut = door.position.y;
            Engine.RunFrames(400);
            Press("Interact", 60);
            Assert.Empty(home.Inventory);
            Assert.True(door.position.y > shut + 2f);
        }
    }
}
