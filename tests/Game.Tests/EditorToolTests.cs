using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    public class EditorToolTests : SceneTest
    {
        static void AssertNear(Vector3 expected, Vector3 actual) { Assert.True((expected - actual).magnitude < 1e-3f, expected + " != " + actual); }

        // With no headset every eye pose is the identity: the strafe rig's eyes face the player's heading, level
        // (the head's pitch is the headset's to give), and follow the body as it turns.
        [Fact]
        public void StrafeCameraWithNoHeadsetFollowsThePlayersHeading()
        {
            var player = new GameObject("Player");
            player.transform.rotation = Quaternion.Euler(0f, 90f, 0f);
            var head = FirstScene.Child(player, "Head", Vector3.up);
            head.transform.localRotation = Quaternion.Euler(30f, 0f, 0f);
            var rigObject = FirstScene.Child(head, "OVRCameraRig");
            var rig = rigObject.AddComponent<OVRStrafeCamera>();
            rigObject.AddComponent<OculusStrafecontroller>();

            Engine.RunFrames(1);
            Assert.False(OVRManager.isHmdPresent || OVRManager.tracker.isPresent);
            foreach (var eye in new[] { rig.leftEyeAnchor, rig.centerEyeAnchor, rig.rightEyeAnchor })
            {
                AssertNear(Vector3.right, eye.forward);
                AssertNear(head.transform.position, eye.position);
            }

            player.transform.rotation = Quaternion.Euler(0f, 180f, 0f);
            Engine.RunFrames(1);
            AssertNear(Vector3.back, rig.centerEyeAnchor.forward);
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
