/*
 * Sets up each pizza-level entrance room once level generation finishes. It sorts each room into
 * the first room, the first exit or a later room through two static references, then opens doors,
 * toggles triggers and picks which weapon to show to match. The first room reveals the pizza
 * cutter and starts dialogue, and PizzaItem opens FirstRoom's exit door when the cutter is picked
 * up. StartGen unloads the old level while keeping this room's bounds loaded, builds the next one
 * and waits on DoneGenerating, where GenFinished opens the exit door; EnterLevel then closes it
 * behind the player.
 */
using System.Collections;
using UnityEngine;
using DG.Tweening;

public class PizzaExitController : MonoBehaviour {

    public GameObject PizzaCutter;
    public GameObject LevelGenTrigger;
    public GameObject CaveIn;
    public GameObject TriggerToCloseDoor;
    public DOTweenAnimation EntranceDoor;
    public DOTweenAnimation EntranceHallwayDoor;
    public DOTweenAnimation ExitDoor;
    public DOTweenAnimation ExitHallwayDoor;
    public static PizzaExitController FirstRoom;
    public static PizzaExitController FirstExit;
    public GameObject[] Weapons;
    bool Usable=true;
	/// <summary>
	/// Sorting needs the generator's placed nodes, so this polls each frame until generation stops.
	/// A room whose root is the root of PlacedNodes[0][0] becomes FirstRoom, and the first other
	/// instance to get here claims FirstExit. Every other room takes the last branch, which
	/// requires LevelGenTrigger, EntranceDoor and TriggerToCloseDoor to be assigned.
	/// </summary>
	IEnumerator Start () {
        while (LevelGenManager.TheLevelGenManager.isGenerating)
            yield return new WaitForEndOfFrame();
        if (transform.root == LevelGenManager.TheLevelGenManager.CurrentGeoGenerator.PlacedNodes[0][0].transform)
            FirstRoom = this;
        else if (FirstExit==null)
            FirstExit = this;
        PizzaCutter.SetActive(false);
        if (FirstRoom == this)
        {
            if (LevelGenTrigger!=null)
                LevelGenTrigger.SetActive(false);
            if (CaveIn!=null)
                CaveIn.SetActive(false);
            SetWeaponForEntrance(0);
            StartCoroutine(FirstDialouge());
        }
        else if (FirstExit == this)
        {
            if (LevelGenTrigger != null)
                LevelGenTrigger.SetActive(true);
            if (CaveIn != null)
                CaveIn.SetActive(false);
            if (EntranceHallwayDoor != null)
                EntranceHallwayDoor.DOPlay();
            if (EntranceDoor != null)
                EntranceDoor.DOPlay();
            SetWeaponForEntrance(1);
        }
        else
        {
            LevelGenTrigger.SetActive(false);
            if (CaveIn != null)
                CaveIn.SetActive(true);
            EntranceDoor.DOPlay();
            TriggerToCloseDoor.SetActive(true);
            // -1 matches no index, so every object in Weapons is hidden.
            SetWeaponForEntrance(-1);
        }
    }
    IEnumerator FirstDialouge()
    {
        while (LevelGenManager.TheLevelGenManager.isGenerating)
            yield return new WaitForEndOfFrame();
        PizzaCutter.SetActive(true);
        vp_Timer.In(1, delegate () {
            PizzaManController.ThePizzaMan.Dialogue.SetText(0);
        });
    }
	public void ApproachingRubble()
    {
        PizzaManController.ThePizzaMan.Dialogue.SetText(3);
    }
    public void CheckForRolls()    {       PizzaManController.ThePizzaMan.Dialogue.SetText(4);    }
    public void StartGen()
    {
        if (EntranceHallwayDoor != null)
            EntranceHallwayDoor.DOPlayBackwards();
        // Cleared while the next level builds; GenFinished sets it back to true.
        LevelGenManager.DestroyPreviousLevelEndComponent = false;
        LevelGenManager.ForceStayWhenUnloadingBounds = transform.root.GetComponent<BoxCollider>().bounds;
        LevelGenManager.TheLevelGenManager.UnloadLevel();
        LevelGenManager.TheLevelGenManager.BuildNextLevel();
        LevelGenManager.TheLevelGenManager.DoneGenerating += GenFinished;
    }
    public void SetWeaponForEntrance(int wep)
    {
        for (int i = 0; i < Weapons.Length; i++)
        {
            if (wep == i)
                Weapons[i].SetActive(true);
            else
                Weapons[i].SetActive(false);
        }
    }
    public void GenFinished()
    {
        LevelGenManager.TheLevelGenManager.DoneGenerating -= GenFinished;
        PizzaManController.ThePizzaMan.Dialogue.SetText(2);
        ExitDoor.DOPlay();
        PizzaManController.ThePizzaMan.MusicSource.Stop();
        PizzaManController.ThePizzaMan.PlayTrack(2);
        LevelGenManager.DestroyPreviousLevelEndComponent = true;
    }
    public void EnterLevel()
    {
        ExitDoor.DOPlayBackwards();
        ExitHallwayDoor.DOPlay();
    }
}
