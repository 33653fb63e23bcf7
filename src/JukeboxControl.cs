/*
 * Runs an in-world music player with four zones of three songs each, on top of the shared
 * MusicController. PlayNewSong starts a track and subscribes to the controller's intro-to-loop or
 * loop callbacks, and MusicStopped chooses the next track depending on loop and shuffle mode.
 * ChangeSong and PowerOff handle button presses. Zone changes run a coroutine that fades mesh
 * tints and the light between the per-zone color sets. CurrentZone and CurrentSong together index
 * the indicator arrays as zone * 4 + song.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

public class JukeboxControl : MonoBehaviour
{
    public static JukeboxControl Jukebox;
    public int StartingZone;
    bool Power;
    public bool hubMachine = false;

    public Text ZoneName;
    public Text SongName;

    public string[] IcarusSongNames;
    public string[] CanyonSongNames;
    public string[] BurbsSongNames;
    public string[] ComplexSongNames;
    int CurrentSong;

    public Color[] Materials1Colors;
    public Color[] Materials2Colors;
    public Color[] Materials3Colors;

    public MeshRenderer[] Materials1;
    public MeshRenderer[] Materials2;
    public Light myLight;
    AudioSource CurrentAudio;

    public GameObject LoopButton;
    bool Looping = true;
    bool Shuffle;
    public GameObject ShuffleButton;

    bool inIntro = false;

    public GameObject[] SongBlips;
    public GameObject[] ZoneSelected;

    int CurrentZone = 2;
    Coroutine colorFade;

    public void ToggleLooping()
    {
        Looping = !Looping;
        LoopButton.SetActive(Looping);
    }
    public void ToggleShuffle()
    {
        Shuffle = !Shuffle;
        ShuffleButton.SetActive(Shuffle);
    }
    /// <summary>
    /// CurrentZone starts at 2, so the first fade goes from zone 2's colors to StartingZone, even
    /// though playback has not switched zones yet.
    /// </summary>
    void Start()
    {
        JukeboxControl.Jukebox = this;
        Power = true;
        colorFade = StartCoroutine(ChangeMaterialColors(CurrentZone, StartingZone));
    }
    public void StartFirstSong()
    {
        MusicController.TheMusicController.myAudioEnded = null;
        MusicController.TheMusicController.Reinitialize();
        CurrentZone = StartingZone;
        // The integer Random.Range excludes the upper bound, so the first song is 0, 1 or 2.
        CurrentSong = Random.Range(0, 3);
        PlayNewSong();
    }
    // Update is called once per frame
    void Update()
    {
        // Follows the controller's current primary source so PowerOff stops whichever source is
        // playing now.
        if (CurrentAudio != MusicController.TheMusicController.PrimarySource)
        {
            CurrentAudio = MusicController.TheMusicController.PrimarySource;
        }
    }

    private void OnDisable()
    {
        MusicController.TheMusicController.myAudioSwitchedToLoop = null;
        MusicController.TheMusicController.myAudioLooped = null;
    }

    /// <summary>
    /// While powered on, pressing the current zone cycles its songs 0, 1, 2 and back to 0. Pressing
    /// another zone, or any zone while off, jumps to that zone's first song.
    /// </summary>
    public void ChangeSong(int Zone)
    {
        // Any earlier fade still running is stopped before the new one starts.
        if (!Power||CurrentZone != Zone)
        {
            if (colorFade != null) StopCoroutine(colorFade);
            colorFade = StartCoroutine(ChangeMaterialColors(CurrentZone, Zone));
        }
        // Indicator index is zone * 4 + song; for example zone 2, song 1 lights SongBlips[9].
        SongBlips[CurrentZone * 4 + CurrentSong].SetActive(false);
        if (Power && CurrentZone == Zone)
        {
            if (CurrentSong == 2)
                CurrentSong = 0;
            else
                CurrentSong++;
        }
        else
        {
            CurrentZone = Zone;
            CurrentSong = 0;
        }
        Power = true;
        PlayNewSong();
    }
    /// <summary>
    /// t grows by frame time, so the blend takes about one second. Color.Lerp clamps t, so the
    /// final pass, made when t reaches 1, writes the exact target colors before the loop exits.
    /// </summary>
    IEnumerator ChangeMaterialColors(int prev, int next)
    {
        float t = 0;
        while (true)
        {
            t += Time.deltaTime;
            for (int i = 0; i < Materials1.Length; i++)
            {
                Materials1[i].material.SetColor("_TintColor", Color.Lerp(Materials1Colors[prev], Materials1Colors[next], t));
            }
            for (int i = 0; i < Materials2.Length; i++)
            {
                Materials2[i].material.color = Color.Lerp(Materials2Colors[prev], Materials2Colors[next], t);
            }
            myLight.color = Color.Lerp(Materials3Colors[prev], Materials3Colors[next], t);
            yield return new WaitForFixedUpdate();
            if (t >= 1)
                break;
        }
    }
    /// <summary>
    /// Calls while already off do nothing. Otherwise it drops the callbacks, stops and clears the
    /// current clip, and turns off the zone and song indicators. A hub machine then hands playback
    /// back to the hub track.
    /// </summary>
    public void PowerOff()
    {
        if (Power)
        {
            MusicController.TheMusicController.myAudioSwitchedToLoop = null;
            MusicController.TheMusicController.myAudioLooped = null;
            if (CurrentAudio != null)
            {
                CurrentAudio.Stop();
                CurrentAudio.clip = null;
            }
            ZoneSelected[CurrentZone].SetActive(false);
            SongBlips[CurrentZone * 4 + CurrentSong].SetActive(false);
            Power = false;
            if (hubMachine)
            {
                MusicController.TheMusicController.Reinitialize();
                MusicController.TheMusicController.setTrack(MusicController.Zone.Hub, 0);
            }
        }
    }
    public void PlayNewSong()
    {
        // Both callbacks are cleared first so that only handlers for the new track remain
        // subscribed.
        MusicController.TheMusicController.myAudioSwitchedToLoop = null;
        MusicController.TheMusicController.myAudioLooped = null;
        ZoneSelected[0].SetActive(false); ZoneSelected[1].SetActive(false); ZoneSelected[2].SetActive(false); ZoneSelected[3].SetActive(false);
        ZoneSelected[CurrentZone].SetActive(true);
        MusicController.Zone zone;
        switch (CurrentZone)
        {
            case 0:
                zone = MusicController.Zone.Icarus;
                ZoneName.text = "ICARUS";
                SongName.text = IcarusSongNames[CurrentSong];
                break;
            case 1:
                zone = MusicController.Zone.Canyon;
                ZoneName.text = "BLACK CANYON";
                SongName.text = CanyonSongNames[CurrentSong];
                break;
            case 2:
                zone = MusicController.Zone.Cave;
                ZoneName.text = "BURBS";
                SongName.text = BurbsSongNames[CurrentSong];
                break;
            case 3:
                zone = MusicController.Zone.Complex;
                ZoneName.text = "ATHENA";
                SongName.text = ComplexSongNames[CurrentSong];
                break;
            default:
                zone = MusicController.Zone.Icarus;
                Debug.Log("What?");
                break;
        }
        // The track number passed is CurrentSong + 1. A true result means the track began with an
        // intro, so MusicStopped is attached only after LeftIntro runs when the loop section
        // starts.
        inIntro = MusicController.TheMusicController.setAndPlayTrackByLevel(zone, CurrentSong + 1);
        if (inIntro)
        {
            MusicController.TheMusicController.myAudioSwitchedToLoop += LeftIntro;
        }
        else
        {
            MusicController.TheMusicController.myAudioLooped += MusicStopped;
        }
        SongBlips[CurrentZone * 4 + CurrentSong].SetActive(true);
    }
    public void LeftIntro()
    {
        inIntro = false;
        MusicController.TheMusicController.myAudioSwitchedToLoop -= LeftIntro;
        MusicController.TheMusicController.myAudioLooped += MusicStopped;
    }
    public void MusicStopped()
    {
        // In loop mode without shuffle, it returns and the same track keeps looping.
        if (Looping && !Shuffle)
            return;
        int prevZone = CurrentZone;
        SongBlips[CurrentZone * 4 + CurrentSong].SetActive(false);
        if (Shuffle)
        {
            // The integer Random.Range(1, 2) always gives 1, so shuffle steps one zone and one
            // song ahead with wrap-around; for example zone 3, song 2 becomes zone 0, song 0.
            CurrentZone += Random.Range(1, 2);
            if (CurrentZone > 3)
                CurrentZone -= 4;
            CurrentSong += Random.Range(1, 2);
            if (CurrentSong > 2)
                CurrentSong -= 3;
        }
        else
        {
            CurrentSong++;
            if (CurrentSong >= 3)
                CurrentSong = 0;
        }
        PlayNewSong();
        // The fade starts after PlayNewSong and only when the zone actually changed.
        if (CurrentZone != prevZone)
        {
            if (colorFade != null) StopCoroutine(colorFade);
            colorFade = StartCoroutine(ChangeMaterialColors(prevZone, CurrentZone));
        }
    }
}
