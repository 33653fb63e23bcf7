/*
 * Inspector toggles drive the MonsterCloset on this object. Activate forces it open, first adding
 * an empty GameObject if myInsides is empty, and Reverse forces it shut.
 */
using UnityEngine;

public class TestClosetAPI : MonoBehaviour
{
    public bool Activate;
    public bool Reverse;

    protected MonsterCloset mc;

	void Start ()
    {
        mc = GetComponent<MonsterCloset>();
	}
	
	void Update ()
    {
	    if(Activate)
        {
            // Each flag clears itself, so one tick in the inspector fires one call.
            Activate = false;
            if(mc.myInsides.Count == 0)
            {
                mc.myInsides.Add(new GameObject());
            }
            mc.ForceActivate();
        }

        if(Reverse)
        {
            Reverse = false;
            mc.ForceShut();
        }
	}
}
