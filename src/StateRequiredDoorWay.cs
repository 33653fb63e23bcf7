/*
 * Lets a door attach only when the weights of the other doors already attached add up to a value
 * inside one of the configured ranges. attachTo sums those weights and passes the request on to
 * the base door only on a match. In the editor, a checkbox rebuilds the weighted list from every
 * door under the same root.
 */
using UnityEngine;
using RootMotion.FinalIK;
using System.Collections.Generic;

[ExecuteInEditMode]
public class StateRequiredDoorWay :DoorWay1
{
    [System.Serializable]
    public struct DoorWeight
    {
        public DoorWay1 Door;
        public float Weight;

        public DoorWeight(DoorWay1 door, float weight)
        {
            Door = door;
            Weight = weight;
        }
    }

    [System.Serializable]
    public struct Range
    {
        public float min;
        public float max;
    }

    public List<DoorWeight> Doors;
    public List<Range> Ranges;

    protected float Count;

    public bool WriteDebug;

    public bool ClearAndFindAllDoors;

    /// <summary>
    /// ExecuteInEditMode makes this run in the editor. The flag works as a one-shot button: it is
    /// cleared first, so the list is rebuilt once, with every weight starting at 0 and this door
    /// left out.
    /// </summary>
    public void Update()
    {
        if (!Application.isPlaying && ClearAndFindAllDoors)
        {
            ClearAndFindAllDoors = false;
            Doors = new List<DoorWeight>();

            DoorWay1[] Children = transform.root.GetComponentsInChildren<DoorWay1>();

            for (int i = 0; i < Children.Length; i++)
            {
                if (Children[i] != this)
                {
                    Doors.Add(new DoorWeight(Children[i], 0));
                }
            }
        }
    }

    /// <summary>
    /// Count is rebuilt on every call and null entries are skipped. Both range bounds are
    /// inclusive: with weights 1 and 2 attached, Count is 3 and a range of 2 to 4 passes. With no
    /// ranges, the request is always refused.
    /// </summary>
    public override bool attachTo(DoorWay1 otherDoor, bool first)
    {
        Count = 0;

        for (int i = 0; i < Doors.Count; i++)
        {
            if (Doors[i].Door != null)
            {
                if (Doors[i].Door.attached)
                {
                    Count += Doors[i].Weight;
                }
            }
        }

        bool valid = false;

        for (int r = 0; r < Ranges.Count; r++)
        {
            if (Count >= Ranges[r].min)
                if (Count <= Ranges[r].max)
                {
                    valid = true;
                    break;
                }
        }

        if (valid)
        {
            return base.attachTo(otherDoor, first);
        }
        else
        {
            return false;
        }
    }

}
