/*
 * Moves the run to the next level. Unload runs at most once per loader: it stops sprinklers, sends
 * a Level Completed analytics event and white-lists the root of the object the current slide's
 * doorway is attached to. It then unloads, builds the next level and picks which slide gets
 * DoneLoading once generation is done. RemoveComplexWhitelisted, hooked to the same event, takes
 * those objects back off the manager's white list.
 */
using UnityEngine;
using System.Collections.Generic;
using BoundsExt;
using Pathfinding;

public class ComplexLoader : MonoBehaviour {
	public SnapAndLoadSlides[] slide;
	protected bool unloading;
    /// <summary>
    /// Static, so it is shared by every loader; Start creates it if it is still null.
    /// </summary>
    public static List<GameObject> CurrentWhiteList;
    public void Start() {
        if (CurrentWhiteList == null) { CurrentWhiteList = new List<GameObject>(); }
    }
	public void Unload(){
		if(unloading){return;}
		Sprinkler.On = false;

		LevelGenManager.ForceStayWhenUnloadingBounds = new Bounds();

		unloading = true;
        UnityEngine.Analytics.Analytics.CustomEvent("Level Completed", new Dictionary<string, object>
                { { "Completed Level", LevelGenManager.CurrentLevel },
                    { "Health", (HealthHandler.getHandler(StrafeMan_Controller.playerGameObject).health) },
                    { "Shield", StrafeMan_Controller.playerGameObject.GetComponent<PkShield>().shield },
                    { "Completed Time", LevelGenManager.TheLevelGenManager.MostRecentTime() },
                    { "Total Time", LevelGenManager.TheLevelGenManager.TotalPlayTime() },
                    { "PlayerPrimary", StrafeMan_Controller.playerComponent.GetPrimaryGunName() }
                });

        // slide is indexed from zoneLevel: minus 1 for the doorway before building, and minus 2
        // for the finishing slide after building.
        GameObject WhiteListObject = slide[LevelGenManager.zoneLevel - 1].GetComponentInChildren<DoorWay1>().attachedTo.gameObject.transform.root.gameObject;

        LevelGenManager.DestroyPreviousLevelEndComponent = true;
        LevelGenManager.AddToWhiteList(WhiteListObject);
        CurrentWhiteList.Add(WhiteListObject);
        LevelGenManager.TheLevelGenManager.UnloadLevel();
        LevelGenManager.TheLevelGenManager.BuildNextLevel();
		// Level 13 or the Condensed mode use fixed slides: slide 0 for Condensed, slide 1 for
		// ShortGame (which also marks the alarm colors extinguished), and slide 2 otherwise.
		if (LevelGenManager.CurrentLevel == 13 || LevelGenManager.CurrentMod == LevelGenManager.RunMod.Condensed) {
            if (LevelGenManager.CurrentMod == LevelGenManager.RunMod.Condensed) {
                LevelGenManager.TheLevelGenManager.DoneGenerating += slide[0].DoneLoading;
            } else if(LevelGenManager.CurrentMod == LevelGenManager.RunMod.ShortGame) {
                FindObjectOfType<TestAlarmColors>().Extinguished = true;
                LevelGenManager.TheLevelGenManager.DoneGenerating += slide[1].DoneLoading;
			}else{
                LevelGenManager.TheLevelGenManager.DoneGenerating += slide[2].DoneLoading;
			}
		}else{
			LevelGenManager.TheLevelGenManager.DoneGenerating += slide[(LevelGenManager.zoneLevel - 2)].DoneLoading;
		}

        // White-list entries are taken back off only once the manager reports that generation is
        // done.
        LevelGenManager.TheLevelGenManager.DoneGenerating += RemoveComplexWhitelisted;

    }

    /// <summary>
    /// Removes each entry from the manager's white list, then empties the shared list.
    /// </summary>
    public static void RemoveComplexWhitelisted() {
        for (int i = 0; i < CurrentWhiteList.Count; i++) {
            LevelGenManager.RemoveFromWhiteList(CurrentWhiteList[i]);
        }
        CurrentWhiteList.Clear();
    }
}
