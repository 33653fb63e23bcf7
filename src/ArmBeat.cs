/*
 * Outside the Murderzone, clears the player's hits for the level, selects cave track 0, stops the
 * music and then arms the beat transition, passing null.
 */
using UnityEngine;
using DG.Tweening;
public class ArmBeat : MonoBehaviour {

    public void Arm()
    {
        if (LevelGenManager.CurrentZone == LevelGenManager.eCurrentZone.Murderzone)
            return;
        StrafeMan_Controller.playerComponent.myEventHandler.HitsThisLevel.Set.Invoke(0);
        MusicController.TheMusicController.setTrack(MusicController.Zone.Cave, 0);
        MusicController.TheMusicController.Stop();
        MusicController.TheMusicController.ArmForBeatTransition(null);
    }
}
