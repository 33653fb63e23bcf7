/*
 * Drives the level's music through the shared MusicController singleton, starting the Hub or
 * Icarus track in Start and chaining the first Icarus clip into the next one when it ends. Each
 * frame it watches two lists of objects and treats a list as cleared once every entry is null or
 * has health at or below zero. Clearing the Icarus list fades to Icarus track 2. Clearing the
 * other list arms a switch to Canyon track 1 that waits for playback to reach a beat window.
 */
using UnityEngine;
using System.Collections.Generic;

public class e3MusicController : MonoBehaviour {

    /// <summary>
    /// gets beat starting at 44100/4. 
    /// add 1/6th * 441000 -> 7350
    /// then add entirety of arpeggio -> 42675
    /// ex, working beats could operate like beat % 42675 < 2000
    /// </summary>
    public float introBeat;
    /// <summary>
    /// Set once the Canyon switch has happened, so Update stops polling the time sample.
    /// </summary>
    public bool musicSwitched;
    public bool startAtIcarus;

    public List<GameObject> DieOrPickupIcarus = new List<GameObject>();
    public List<GameObject> DieOrPickup = new List<GameObject>();
    private bool gluttonDied;
    private bool gluttonDiedIcarus;

    void Start() {
        // The Icarus start fades into Icarus track 0, while the default sets Hub track 0 and plays
        // it directly.
        if (startAtIcarus) {
            MusicController.TheMusicController.Play(false);
            MusicController.TheMusicController.FadeTo(MusicController.Zone.Icarus, 0, 3, false);
        }
        else {
            MusicController.TheMusicController.setTrack(MusicController.Zone.Hub, 0);
            MusicController.TheMusicController.Play(true);
        }
        MusicController.TheMusicController.myAudioEnded += SongEnded;
    }

    void SongEnded() {
        // Only the end of the first Icarus clip is handled, and it moves playback on to Icarus
        // track 1.
        if (MusicController.TheMusicController.currentClip == MusicController.TheMusicController.IcarusZone[0])
        {
            Debug.Log("peace dog");
            MusicController.TheMusicController.setTrack(MusicController.Zone.Icarus, 1);
            MusicController.TheMusicController.Play(true);
        }
    }

    void Update() {
        // The flag stops the check once it succeeds, so the fade is requested only once.
        if (!gluttonDiedIcarus) {
            CheckExistenceIcarus();
        }

        if (!gluttonDied) {
            CheckExistence();
        }
        else {
            if (!musicSwitched) {
                introBeat = MusicController.TheMusicController.CurrentTimeSample;
                // The switch waits until playback falls in the first 2000 samples of a
                // 42675-sample cycle, e.g. 85500 % 42675 = 150 switches, while 50000 gives 7325
                // and waits.
                if (introBeat % 42675 <= 2000) {
                    MusicController.TheMusicController.setTrack(MusicController.Zone.Canyon,1);
                    MusicController.TheMusicController.Play(true);
                    musicSwitched = true;
                }
            }
        }
    }

    void CheckExistenceIcarus() {
        // An empty list returns here without setting the flag, so it never triggers the fade.
        if(DieOrPickupIcarus.Count == 0) {
            return;
        }

        // Any entry that is still alive, or that has no HealthHandler, ends the check for this
        // frame, and dead entries are nulled so later frames skip them.
        for (int i = 0; i < DieOrPickupIcarus.Count; i++) { 
            if(DieOrPickupIcarus[i] != null) {
                var health = HealthHandler.getHandler(DieOrPickupIcarus[i]);
                if (health != null) {
                    if(health.health > 0) {
                        return;
                    }
                    else {
                        DieOrPickupIcarus[i] = null;
                    }
                }
                else {
                    return;
                }
            }
        }

        // Reached only when every entry is null, including those nulled during this pass.
        gluttonDiedIcarus = true;
        MusicController.TheMusicController.FadeTo(MusicController.Zone.Icarus, 2, 2, true);
    }

    void CheckExistence() {
        if(DieOrPickup.Count == 0) {
            return;
        }

        for (int i = 0; i < DieOrPickup.Count; i++) {
            if(DieOrPickup[i] != null) {
                var health = HealthHandler.getHandler(DieOrPickup[i]);
                if(health != null) {
                    if(health.health > 0) {
                        return;
                    }
                    else {
                        DieOrPickup[i] = null;
                    }
                }
                else {
                    return;
                }
            }
        }

        // From the next frame, Update stops checking and waits for the beat window instead.
        gluttonDied = true;
    }
}
