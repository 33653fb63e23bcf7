using System.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class BloodFloorTests : SceneTest
    {
        // Icarus Three hangs its vendor room (the exit tube's) under a doorway of the main path's last room, and the doorway
        // closing turns every collider under it back on. The player's acid check on that floor, the last room mirrored,
        // reads the floor's blood map by the triangle its ray hits.
        [Fact]
        public void FloorOfAVendorRoomHungUnderAClosedDoorwayReadsItsBloodMap()
        {
            var last = LevelRooms.BuildRoom("Big Room");
            var vendor = LevelRooms.BuildRoom("Tee");
            var door = last.GetComponentsInChildren<DoorWay1>().First();
            vendor.transform.SetParent(door.transform.parent, false);
            vendor.transform.position = new Vector3(0f, 0f, 40f);   // beyond the doorway, clear of the last room's floor
            last.transform.localScale = new Vector3(-1f, 1f, 1f);
            door.SilentCloseDoor();
            var feet = new GameObject("Feet").transform;
            feet.position = vendor.transform.Find("Floor").position + Vector3.up * 0.3f;
            Assert.Equal(BloodMapPixel.None, BloodMapUtil.GetBloodMapPixel(feet, 0.25f));
        }
    }
}
