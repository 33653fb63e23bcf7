/*
 * Holds RunMod flags as bits of one int, with bit n for enum value n. Comparing a ModSet to a
 * RunMod with == or != tests that bit, except in the speed zone, in a strafe zone or when the
 * player isn't the original Strafeman, where every mod reads as absent.
 */
using UnityEngine;
using System;

[Serializable]
public class ModSet
{
    public int modset;

    public ModSet()
	{

	}

    public void Clear()
    {
        modset = 0;
    }

    public void addMod(LevelGenManager.RunMod Mod)
    {
        // Example: a RunMod with value 3 sets 1<<3 = 8, so bit 3.
        modset |= (1 << ((int)Mod));
    }

    public void removeMod(LevelGenManager.RunMod Mod)
    {
        modset &= (~(1 << ((int)Mod)));
    }

    public static bool operator ==(ModSet set, LevelGenManager.RunMod Mod)
    {
        if (LevelGenManager.CurrentZone == LevelGenManager.eCurrentZone.SpeedZone || LevelGenManager.isStrafeZone || StrafeMan_Controller.playerComponent != StrafeMan_Controller.OriginalStrafeman)
            return false;
        return (((set.modset) & (1 << ((int)Mod))) != 0);
    }


    public static bool operator !=(ModSet set, LevelGenManager.RunMod Mod)
    {
        if (LevelGenManager.CurrentZone == LevelGenManager.eCurrentZone.SpeedZone || LevelGenManager.isStrafeZone || StrafeMan_Controller.playerComponent != StrafeMan_Controller.OriginalStrafeman)
            return true;
        return ((set.modset) & (1 << ((int)Mod))) == 0;
    }
}
