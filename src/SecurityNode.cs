using UnityEngine;

//this is an extension of a the modular level node system that only spawns in rooms with a doorway of a certain dimension
public class SecurityNode : LevelNode1
{
    public DoorWay1 EntranceDoor;
    public DoorWay1 ExitDoor;

    //did not protect for insufficient doors, scriptable object should assure that
    public override DoorWay1 getRandomUnattachedDoorOfType(int x, int y)
    {
        // Only the x dimension is compared; y is ignored, so any doorway of matching width can
        // attach here.
        if (x != EntranceDoor.Dimension.x)
        {
            return null;
        }
        // Entrance is always offered before exit, so the first attachment always lands on the
        // entrance door.
        if (!EntranceDoor.attached)
        {
            return EntranceDoor;
        }
        if (!ExitDoor.attached)
        {
            return ExitDoor;
        }
        return null;
    }
}
