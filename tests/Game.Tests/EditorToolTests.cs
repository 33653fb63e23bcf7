using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    public class EditorToolTests : SceneTest
    {
        static void AssertNear(Vector3 expected, Vector3 actual) { Assert.True((expected - actual).magnitude < 1e-3f, expected + " != " + actual); }

        // The start run with these arguments and typed lines; returns what it printed.
        static string Start(string input, params string[] args)
        {
            var (was, wasIn, log) = (Console.Out, Console.In, new StringWriter());
            Console.SetIn(new StringReader(input + "\nquit\n"));
            Console.SetOut(log);
            try { typeof(FirstScene).Assembly.EntryPoint.Invoke(null, new object[] { args }); }
            finally { Console.SetOut(was); Console.SetIn(wasIn); }
            return log.ToString();
        }

        // With no headset every eye pose is the identity: the strafe rig added to the player's camera (here in the
        // multiplayer test's host run) faces the player's heading as the mouse turns it, level (the head's pitch is the
        // headset's to give), at the camera.
        [Fact]
        public void StrafeCameraWithNoHeadsetFollowsThePlayersHeading()
        {
            Start("click Host\nframes 3\nadd FPSCamera OVRStrafeCamera\naxis Mouse X 1\naxis Mouse Y 1\nframes 10\naxis Mouse X 0\naxis Mouse Y 0\nframes 20", "-scene", "MPMainMenu");

            var player = MPTestCallbacks.PlayerEntity.transform;
            var camera = player.GetComponentInChildren<vp_FPCamera>().transform;
            var rig = camera.GetComponent<OVRStrafeCamera>();
            Assert.False(OVRManager.isHmdPresent || OVRManager.tracker.isPresent);
            Assert.InRange(player.eulerAngles.y, 10f, 350f);
            Assert.NotEqual(0f, camera.eulerAngles.x);
            foreach (var eye in new[] { rig.leftEyeAnchor, rig.centerEyeAnchor, rig.rightEyeAnchor })
            {
                AssertNear(player.forward, eye.forward);
                AssertNear(camera.position, eye.position);
            }
        }

        // The game scene opens in edit mode too, built as saved with no script awake: its hub and its player stand.
        [Fact]
        public void GameSceneOpensInEditModeWithItsHubAndPlayer()
        {
            Start("list", "-scene", "STRAFE1", "-edit");

            Assert.False(Application.isPlaying);
            Assert.NotNull(GameObject.Find("Teleporter"));
            Assert.Null(StrafeMan_Controller.playerComponent);
            Assert.NotNull(UnityEngine.Object.FindObjectOfType<StrafeMan_Controller>());
        }

        // From the start, a room opened in edit mode takes tools through add: ticked, fixDoorways puts each doorway
        // of the room under a holder of its own and levelnodechecker logs the rooms at the scene's root, once.
        [Fact]
        public void ToolsAddedToARoomOpenedInEditModeRunOnIt()
        {
            var log = Start("add Start fixDoorways perform=true\nadd Start levelnodechecker test=true\nframes 2", "-scene", "Room Start", "-edit");

            var room = GameObject.Find("Start");
            Assert.False(Application.isPlaying);
            var door = room.GetComponentInChildren<DoorWay1>().transform;
            Assert.Equal("DoorHolder", door.parent.name);
            Assert.Same(room.transform, door.parent.parent);
            Assert.Single(room.GetComponentsInChildren<Transform>(), t => t.name == "DoorHolder");
            Assert.Single(log.Split('\n'), l => l.Trim() == "Start");
        }

        // The rooms a level in progress furnishes (the speed zone's end, Pete's exit) open alone as well, with no level.
        [Fact]
        public void LevelFurnishedRoomsOpenAloneInEditMode()
        {
            foreach (var room in new[] { "Speedzone End", "Pete Exit" })
            {
                var log = Start("list", "-scene", "Room " + room, "-edit");
                Assert.NotNull(GameObject.Find(room));
                Assert.DoesNotContain("Exception", log);
            }
        }

        // Luftenstein opened alone lays its rooms: a door that snaps to a door already holding data gets the sandwich
        // that Resources holds from the start, not only once the hub's cabinet is built.
        [Fact]
        public void LuftensteinOpenedAloneLaysItsRoomsWithTheirDoorSandwiches()
        {
            var log = Start("frames 2", "-scene", "Luftenstein");
            Assert.DoesNotContain("Exception", log);
            Assert.Contains(UnityEngine.Object.FindObjectsOfType<Transform>(), t => t.name == "LuftDoorSandwich(Clone)");
        }

        // The SDK's right-handed poses become Unity's left-handed ones (z of the position, x and y of the rotation
        // negated) unless the caller asks to keep them.
        [Fact]
        public void OvrPoseConvertsHandednessOnlyWhenAsked()
        {
            var pose = new Ovr.Posef { Position = new Ovr.Vector3f { x = 1, y = 2, z = 3 }, Orientation = new Ovr.Quatf { x = 0.1f, y = 0.2f, z = 0.3f, w = 0.9f } };
            var lh = pose.ToPose();
            var rh = pose.ToPose(false);
            Assert.Equal(new Vector3(1, 2, -3), lh.position);
            Assert.Equal(new Quaternion(-0.1f, -0.2f, 0.3f, 0.9f), lh.orientation);
            Assert.Equal(new Vector3(1, 2, 3), rh.position);
            Assert.Equal(new Quaternion(0.1f, 0.2f, 0.3f, 0.9f), rh.orientation);
        }

        // In the editor the ladder builds its pieces from the prefabs, one unit apart, grows and shrinks to its
        // size and stretches the climb volume over them; in play mode it leaves what the scene holds.
        [Fact]
        public void LadderLaysOutItsPiecesInEditModeOnly()
        {
            Engine.EditMode = true;
            var ladder = new GameObject("Ladder");
            ladder.transform.position = new Vector3(2f, 1f, 0f);
            var climb = FirstScene.Child(ladder, "Climb");
            climb.AddComponent<vp_Climb>();
            var tool = ladder.AddComponent<Ladder>();
            tool.bottom = LevelRooms.NewPrefab("Bottom"); tool.middle = LevelRooms.NewPrefab("Middle"); tool.top = LevelRooms.NewPrefab("Top");
            tool.sizeOfLadder = 3;

            Engine.RunFrames(2);
            var pieces = ladder.transform.Cast<Transform>().Where(t => t != climb.transform).OrderBy(t => t.position.y).ToList();
            Assert.Equal(new[] { "Bottom(Clone)", "Middle(Clone)", "Middle(Clone)", "Middle(Clone)", "Top(Clone)" }, pieces.Select(t => t.name));
            AssertNear(new Vector3(2f, 5f, 0f), pieces[4].position);
            AssertNear(new Vector3(1f, 5f, 1f), climb.transform.localScale);
            AssertNear(new Vector3(0f, 2.5f, 0f), climb.transform.localPosition);

            tool.sizeOfLadder = 1;
            Engine.RunFrames(2);
            Assert.Equal(4, ladder.transform.childCount);
            AssertNear(new Vector3(0f, 1.5f, 0f), climb.transform.localPosition);

            Engine.EditMode = false;
            tool.sizeOfLadder = 4;
            Engine.RunFrames(2);
            Assert.Equal(4, ladder.transform.childCount);
        }

        // In the editor, ticking Perform swaps one material for another on every mesh renderer of the scene, once;
        // a script without [ExecuteInEditMode] (the fan's rotator) gets no messages there.
        [Fact]
        public void EditModeRunsOnlyExecuteInEditModeTools()
        {
            Engine.EditMode = true;
            Material old = FirstScene.Mat("Default"), other = FirstScene.Mat("Metal"), fresh = FirstScene.Mat("Concrete");
            var wall = new GameObject("Wall").AddComponent<MeshRenderer>();
            wall.sharedMaterials = new[] { old, other };
            var tool = new GameObject("Tools").AddComponent<switchdefaultmat>();
            tool.toFind = old; tool.replaceWith = fresh; tool.Perform = true;
            var fan = new GameObject("Fan").AddComponent<Rotator>();
            fan.isActive = true; fan.speed = 90f;

            Engine.RunFrames(30);
            Assert.True(Application.isEditor && !Application.isPlaying);
            Assert.Equal(new[] { fresh, other }, wall.sharedMaterials);
            Assert.False(tool.Perform);
            Assert.Equal(0f, fan.transform.eulerAngles.y);
        }

        // The DOS screen's disk listing totals the inspector sizes of the files still shown, and the space left.
        [Fact]
        public void DosScreenTotalsTheShownFakeFiles()
        {
            var screen = new GameObject("Files");
            var listing = screen.AddComponent<DOSScreenFileSize>();
            screen.AddComponent<Text>();
            listing.bytesText = FirstScene.Child(screen, "Bytes").AddComponent<Text>();
            listing.freeSpaceText = FirstScene.Child(screen, "Free").AddComponent<Text>();
            listing.totalFreeSpace = 10000;
            listing.files = new[] { 1200, 800, 500 }.Select(n =>
            {
                var f = FirstScene.Child(screen, "File" + n).AddComponent<FakeFileSize>();
                f.fileSizeInBytes = n;
                return f;
            }).ToArray();
            listing.files[2].gameObject.SetActive(false);

            Engine.RunFrames(1);
            Assert.StartsWith(2000.ToString("n0", SettingsController.NumberFormatting) + " ", listing.bytesText.text);
            Assert.StartsWith("2 ", screen.GetComponent<Text>().text);
            Assert.StartsWith(8000.ToString("n0", SettingsController.NumberFormatting) + " ", listing.freeSpaceText.text);
        }
    }
}
