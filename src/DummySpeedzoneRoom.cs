/*
 * Acts as a placeholder room during generation. On Start it enables only the doorway group
 * matching the current SpeedZone index and subscribes to the generation-done event. When that
 * event fires, it creates the real speed-zone room, or moves the existing one, to this spot. It
 * then links the chosen doorway's sectors in both directions and sends itself far away.
 */
using UnityEngine;

public class DummySpeedzoneRoom : MonoBehaviour
{
    public GameObject RealSpeedzone;
    public SECTR_Portal[] portals;

    private void Start()
    {
        // MoveRoom removes this handler again, so it runs once.
        LevelGenManager.TheLevelGenManager.DoneGenerating += new LevelGenManager.ManagerDelegate(MoveRoom);
        // Each of four portal grandparents is active only when SpeedZone equals its index; for
        // example, SpeedZone 2 shows only the third. A SpeedZone outside 0 to 3 hides all four,
        // and the portals indexing in MoveRoom then throws.
        if (StrafeMan_Controller.SpeedZone == 0)
            portals[0].transform.parent.parent.gameObject.SetActive(true);
        else
            portals[0].transform.parent.parent.gameObject.SetActive(false);
        if (StrafeMan_Controller.SpeedZone == 1)
            portals[1].transform.parent.parent.gameObject.SetActive(true);
        else
            portals[1].transform.parent.parent.gameObject.SetActive(false);
        if (StrafeMan_Controller.SpeedZone == 2)
            portals[2].transform.parent.parent.gameObject.SetActive(true);
        else
            portals[2].transform.parent.parent.gameObject.SetActive(false);
        if (StrafeMan_Controller.SpeedZone == 3)
            portals[3].transform.parent.parent.gameObject.SetActive(true);
        else
            portals[3].transform.parent.parent.gameObject.SetActive(false);
    }

    private void MoveRoom()
    {
        LevelGenManager.TheLevelGenManager.DoneGenerating -= new LevelGenManager.ManagerDelegate(MoveRoom);
        if (StrafeMan_Controller.SpeedzoneRoom == null)
        {
            StrafeMan_Controller.SpeedzoneRoom = Instantiate(RealSpeedzone, transform.position, transform.rotation) as GameObject;
        }
        else
        {
            StrafeMan_Controller.SpeedzoneRoom.transform.position = transform.position;
            StrafeMan_Controller.SpeedzoneRoom.transform.rotation = transform.rotation;
            // When reusing the room, the player is also detached from its parent.
            StrafeMan_Controller.playerComponent.transform.parent = null;
        }
        var tempSpeedZone = StrafeMan_Controller.SpeedzoneRoom.GetComponent<TempSpeedZone>();
        var roomPortal = tempSpeedZone.Doors[StrafeMan_Controller.SpeedZone].GetComponentInChildren<SECTR_Portal>();
        var dummyDoor = portals[StrafeMan_Controller.SpeedZone].GetComponent<DoorWay1>();
        var levelPortal = dummyDoor.attachedTo.GetComponent<SECTR_Portal>();
        // The level-side portal now fronts the speed-zone sector, and the room's matching door
        // fronts the sector on the level portal's root.
        levelPortal.FrontSector = tempSpeedZone.GetComponent<SECTR_Sector>();
        roomPortal.FrontSector = levelPortal.transform.root.GetComponent<SECTR_Sector>();
        // The dummy's own portal stops fronting any sector.
        portals[StrafeMan_Controller.SpeedZone].FrontSector = null;
        // The dummy is parked far away rather than destroyed.
        transform.position = new Vector3(1000f, 1000f, 1000f);
    }
}
