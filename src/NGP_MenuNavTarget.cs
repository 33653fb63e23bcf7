/*
 * Each frame, points the target's euler angles at selected unless ShortGame is the current
 * modifier, in which case it uses nonSelected.
 */
using UnityEngine;

public class NGP_MenuNavTarget : MainMenuNavTarget
{
    public Vector3 nonSelected;
    public Vector3 selected;
    void Update()
    {
        if(ModMachine.ModToSet == LevelGenManager.RunMod.ShortGame)
        {
            LocalEulerTarget = nonSelected;
        }
        else
        {
            LocalEulerTarget = selected;
        }
    }
}
