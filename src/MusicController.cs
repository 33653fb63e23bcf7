/*
 * Drives music and ambience from one object. Initialize adds two music AudioSources, keeps them
 * with any already present, and adds four ambience sources. Tracks are picked from per-zone clip
 * lists by zone and index. setTrack with Play, PlayOneOffTrack and the Fade coroutine each move
 * PrimarySource to a free music source. Update polls that source every frame and raises the looped
 * and ended callbacks by comparing its timeSamples with the previous frame. When a clip ends by
 * itself, SwitchToLoop, hooked to myAudioEnded, moves from an even-indexed intro to the
 * odd-indexed loop after it.
 */
using System.Diagnostics;
using UnityEngine;
using System.Collections;
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine.Audio;
using UnityEngine.Scripting.APIUpdating;

public class MusicController : MonoBehaviour
{
    /// <summary>
    /// Set by the first instance to be enabled; later instances leave it as it is.
    /// </summary>
    public static MusicController TheMusicController;
    float t;
    public AudioMixerGroup MusicMixer;  // Assign the music mixer.
    public AudioMixerGroup AmbienceMixer;  // Assign the ambience mixer.
    /// <summary>
    /// Update compares this with LevelGenManager.CurrentLevel, so the empty-level music only starts
    /// once the count of finished generations catches up with the current level number.
    /// </summary>
    protected int InitializedLevel = 0;  // initialized to 0 so we can check after level gen is complete, before flow is possible
    public AudioCallback myAudioStart;
    public AudioCallback myAudioStop;
    public AudioCallback myAudioLooped;
    public AudioCallback myAudioEnded;
    public AudioCallback myAudioSwitchedToLoop;
    public AudioClip FirstKillImpact;
    /// <summary>
    /// A list of sources for ambient sounds.
    /// </summary>
    public List<AudioSource> AmbienceSources;
    /// <summary>
    /// The boss track!
    /// </summary>
    public AudioClip BossTrack;
    /// <summary>
    /// The srings that play after beating the boss.
    /// </summary>
    public AudioClip PostBossStrings;
    /// <summary>
    /// We've added the credits song to the music controller so that we can turn off music suppression during the credit roll.
    /// </summary>
    public AudioClip Credits;
    protected bool m_initialized = false;
    /// <summary>
    /// inspector flag for manual music system
    /// </summary>
    public bool ManualOnly = false;

    /// <summary>
    /// Built in Zone enum order, because every lookup indexes it with a cast Zone value.
    /// </summary>
    private List<List<AudioClip>> Zones;

    AudioSource[] Sources;
    public AudioSource PrimarySource;
    /// <summary>
    /// Position of PrimarySource at the end of the last Update; a smaller position now means the
    /// clip wrapped.
    /// </summary>
    int PrevSourceSamples;

    /// <summary>
    /// Order must match the list order in Initialize, since (int)zone selects a list from Zones.
    /// </summary>
    public enum Zone {
        Hub,
        Shop,
        Icarus,
        Canyon,
        Cave,
        Complex,
        LuftenStein,
        Pete
    }

    /// <summary>
    /// Returns the zone that the CURRENT TrackSet belongs to. Only "Switch"es between zones on track squence change, not when "active track set" changes.
    /// </summary>
    public Zone CurrentTrackZone
    {
        get
        {
            // Lists are tested in a fixed order, so a clip held by two lists reports the earlier
            // zone; an unknown clip also reports Hub.
            if (PrimarySource == null) { return Zone.Hub; }
            if (HubZone.Contains(PrimarySource.clip))
            {
                return Zone.Hub;
            }
            else
            if (ShopZone.Contains(PrimarySource.clip))
            {
                return Zone.Shop;
            }
            else
            if (IcarusZone.Contains(PrimarySource.clip))
            {
                return Zone.Icarus;
            }
            else
            if (CanyonZone.Contains(PrimarySource.clip))
            {
                return Zone.Canyon;
            }
            else
            if (CaveZone.Contains(PrimarySource.clip))
            {
                return Zone.Cave;
            }
            else
            if (ComplexZone.Contains(PrimarySource.clip))
            {
                return Zone.Complex;
            }
            else
            if (LuftensteinZone.Contains(PrimarySource.clip))
            {
                return Zone.LuftenStein;
            }
            else
            if (PeteZone.Contains(PrimarySource.clip))
            {
                return Zone.Pete;
            }
            else
            {
                return Zone.Hub;
            }
        }
    }

    /// <summary>
    /// Returns the index of the current track in the current zone.
    /// </summary>
    public int CurrentTrack
    {
        get
        {
            // Unlike CurrentTrackZone, this needs PrimarySource to be set. Returns -1 when the
            // clip is in no list.
            if (HubZone.Contains(PrimarySource.clip))
            {
                return HubZone.IndexOf(PrimarySource.clip);
            }
            else
            if (ShopZone.Contains(PrimarySource.clip))
            {
                return ShopZone.IndexOf(PrimarySource.clip);
            }
            else
            if (IcarusZone.Contains(PrimarySource.clip))
            {
                return IcarusZone.IndexOf(PrimarySource.clip);
            }
            else
            if (CanyonZone.Contains(PrimarySource.clip))
            {
                return CanyonZone.IndexOf(PrimarySource.clip);
            }
            else
            if (CaveZone.Contains(PrimarySource.clip))
            {
                return CaveZone.IndexOf(PrimarySource.clip);
            }
            else
            if (ComplexZone.Contains(PrimarySource.clip))
            {
                return ComplexZone.IndexOf(PrimarySource.clip);
            }
            else
            if (LuftensteinZone.Contains(PrimarySource.clip))
            {
                return LuftensteinZone.IndexOf(PrimarySource.clip);
            }
            else
                if (PeteZone.Contains(PrimarySource.clip))
                {
                    return PeteZone.IndexOf(PrimarySource.clip);
                }
            else
            {
                return -1;
            }
        }
    }

    /// <summary>
    /// Position of the current music in samples; reads and writes the same value as
    /// CurrentTimeSample.
    /// </summary>
    public int CurrentSamples
    {
        get
        {
            return PrimarySource.timeSamples;
        }
        set
        {
            PrimarySource.timeSamples = value;
        }
    }

    public static int VolumeSetting = 1;

    public AudioClip currentClip {
        get {
            if (PrimarySource == null) { return null; }
            return PrimarySource.clip;
        }
    }

    /// <summary>
    /// True while a stop comes from this class or once a natural end has been reported, so
    /// CheckStopped does not raise myAudioEnded for it again; only Play clears it.
    /// </summary>
    bool internalStop = true;

    public int CurrentTimeSample
    {
        get
        {
            return PrimarySource.timeSamples;
        }
        set
        {
            PrimarySource.timeSamples = value;
        }
    }

    private struct StrafeMusicTrack
    {
        Zone zone;
        int track;
        AudioClip clip;

        /// <summary>
        /// Only stores the three values; nothing else is done with them here.
        /// </summary>
        public StrafeMusicTrack(Zone zoneOfTrack, int Track, AudioClip Clip)
        {
            zone = zoneOfTrack;
            track = Track;
            clip = Clip;
        }
    }

    private void OnEnable()
    {
        // Only the first enabled instance takes the static slot.
        if (TheMusicController == null)
        {
            TheMusicController = this;
        }

        if (!m_initialized)
        {
            // Runs once, so the music and ambience sources are added only on the first enable.
            Initialize();
            // Hooked only here, so later enables don't add a second SwitchToLoop handler.
            myAudioEnded += SwitchToLoop;
        }
        else
        {
            // On a re-enable, resumes the source that was playing at disable time from its saved
            // sample position.
            if (PrimarySourceToReturn != null)
            {
                PrimarySourceToReturn.timeSamples = PrimarySourcePositionToReturn;
                PrimarySourceToReturn.Play();
            }
        }
    }

    /// <summary>
    /// Adds SwitchToLoop again; if the handler is still attached, it then runs twice for each end.
    /// </summary>
    public void Reinitialize()
    {
        myAudioEnded += SwitchToLoop;
    }

    protected AudioSource PrimarySourceToReturn;
    protected int PrimarySourcePositionToReturn;

    private void OnDisable()
    {
        // Keeps the source only if it was playing, so a stopped track is not resumed on the next
        // enable.
        PrimarySourceToReturn = (PrimarySource != null && PrimarySource.isPlaying) ? PrimarySource : null;
        if (PrimarySource != null) {
            PrimarySourcePositionToReturn = PrimarySource.timeSamples;
        }
    }

    public void Start()
    {
        // Without a level manager, InitializedLevel never advances.
        if (LevelGenManager.TheLevelGenManager != null) {
            LevelGenManager.TheLevelGenManager.DoneGenerating += InitializeLevel;  // subscribes to gen toggle
        }
    }
    protected void InitializeLevel()
    {
        InitializedLevel++;
    }

    /// <summary>
    /// Each zone list is filled in the inspector. SwitchToLoop and setAndPlayTrackByLevel treat
    /// even indices as intros and the odd index after each as its loop.
    /// </summary>
    public List<AudioClip> HubZone = new List<AudioClip>() {
    };
    public List<AudioClip> ShopZone = new List<AudioClip>() {
    };
    public List<AudioClip> IcarusZone = new List<AudioClip>() {

    };
    public List<AudioClip> CanyonZone = new List<AudioClip>() {

    };
    public List<AudioClip> CaveZone = new List<AudioClip>() {

    };
    public List<AudioClip> ComplexZone = new List<AudioClip>() {

    };
    public List<AudioClip> PeteZone = new List<AudioClip>() {

    };
    public List<AudioClip> LuftensteinZone = new List<AudioClip>() {

    };

    public List<AudioClip> IcarusAmbience = new List<AudioClip>()
    {
    };

    public List<AudioClip> BurbsAmbience = new List<AudioClip>()
    {
    };

    public List<AudioClip> ComplexAmbience = new List<AudioClip>()
    {
    };

    /// <summary>
    /// When false, SwitchToLoop returns at once, so ended intros stay silent.
    /// </summary>
    public bool CanSwitchToLoop = true;

    public void Update()
    {

        if (ManualOnly)
        {
            return;
        }
        // Once the current level has no enemies and generation is over, the music switches to
        // Icarus track 8 on loop. IcarusZone needs at least nine entries. The clip check keeps
        // this from restarting the track every frame.
        if (InitializedLevel == LevelGenManager.CurrentLevel)
        {
                if (Enemy_Controller.EnemiesInLevel.Count == 0)
                {
                    if (!LevelGenManager.TheLevelGenManager.isGenerating)
                    {
                        if (PrimarySource != null) {
                            if (PrimarySource.clip != IcarusZone[8])
                            {
                                setTrack(Zone.Icarus, 8);
                                Play(true);
                            }
                        }
                    }
                }
        }
        // Allow for no music.
        if (PrimarySource == null)
        {
            return;
        }


        // The loop check runs before PrevSourceSamples is refreshed below, so each check compares
        // with the previous frame.
        CheckLooped();
        CheckStopped();
        CheckBeat();

        PrevSourceSamples = PrimarySource.timeSamples;
    }

    /// <summary>
    /// -1 means disarmed and -2 means switch to the loop at the next check. Any other value is the
    /// sample position on which the impact sound fires.
    /// </summary>
    float BeatToTransitionOn = -1;
    
    protected void CheckBeat()
    {
        if (LevelGenManager.CurrentZone == LevelGenManager.eCurrentZone.Murderzone)
        {
            return;
        }
        // Nothing happens until the player's hit counter for this level is above zero, so an armed
        // beat waits for the first hit.
        if (BeatToTransitionOn != -1 && StrafeMan_Controller.playerComponent.myEventHandler.HitsThisLevel.Get() > 0)
        {
            if (BeatToTransitionOn == -2)
            {
                SwitchToLoop();
                BeatToTransitionOn = -1;
            }
            // Fires only if the position passed the beat by under 1000 samples. With a beat at
            // 88200, a frame at 88500 fires and one at 89300 does not. A missed beat stays armed
            // until playback reaches it again.
            if (CurrentTimeSample > BeatToTransitionOn && CurrentTimeSample - BeatToTransitionOn < 1000)
            {
                BeatToTransitionOn = -1;
                AudioSource clipWeHit = Strafe_Utils.PlayAudioAt(FirstKillImpact,StrafeMan_Controller.playerComponent.myCameraComponent.transform.position,0.8f,1,0,MusicMixer,true);
                clipWeHit.transform.parent = StrafeMan_Controller.playerComponent.transform;
                // The impact sound is parented to the player and has its doppler level at zero, so
                // it follows the player without pitch shift.
                clipWeHit.dopplerLevel = 0;
            }
        }
    }

    /// <summary>
    /// Arms the first beat later than the current position, or wraps to the first entry for the
    /// next pass. With beats {1000, 5000, 9000}, position 6000 arms 9000 and position 9500 arms
    /// 1000. Beats are read in order, so they need to ascend. An empty array changes nothing, and
    /// null arms the loop switch.
    /// </summary>
    public void ArmForBeatTransition(int[] possibleBeats = null)
    {
        if (possibleBeats == null)
        {
            BeatToTransitionOn = -2;
        }
        else
        {
            int ctimesample = CurrentTimeSample;
            for (int i = 0; i < possibleBeats.Length; i++)
            {
                if (ctimesample < possibleBeats[i])
                {
                    BeatToTransitionOn = possibleBeats[i];
                    break;
                }
                else if(i == possibleBeats.Length - 1)
				{
                    BeatToTransitionOn = possibleBeats[0];
				}
            }
        }
    }

    public AudioSource PlayAmbience(Zone zoneOfTrack, int clip, bool replace = true)
    {
        if (replace)
        {
            ClearAllAmbience();
        }
        // Taken before the clip check, so a new ambience source may be added even when the call
        // then returns null.
        AudioSource AvailableAmbienceSource = GetFreeAmbienceSource();
        AudioClip ClipToPlay = null;
        
        // Test against any ambience, with preference for current zone.
        if (zoneOfTrack == Zone.Cave)
        {
            // Cave uses the BurbsAmbience list. Any zone other than Cave, Complex and Icarus
            // leaves the clip null.
            ClipToPlay = BurbsAmbience[clip];
        }
        else if (zoneOfTrack == Zone.Complex)
        {
            ClipToPlay = ComplexAmbience[clip];
        }
        else if (zoneOfTrack == Zone.Icarus)
        {
            ClipToPlay = IcarusAmbience[clip];
        }
        
        // A source already holding the clip is preferred. If it is playing, nothing new starts; if
        // it is stopped, the last such source is reused.
        for (int i = 0; i < AmbienceSources.Count; i++)
        {
            if (AmbienceSources[i].clip == ClipToPlay)
            {
                if (AmbienceSources[i].isPlaying)
                {
                    return null;
                } else {
                    AvailableAmbienceSource = AmbienceSources[i];
                }
            }
        }
        
        AvailableAmbienceSource.clip = ClipToPlay;
        AvailableAmbienceSource.loop = true;
        AvailableAmbienceSource.Play();
        return AvailableAmbienceSource;
    }

    /// <summary>
    /// Returns the first stopped ambience source, or adds a new one routed to AmbienceMixer, so the
    /// list grows when all are busy.
    /// </summary>
    private AudioSource GetFreeAmbienceSource()
    {
        
        for (int i = 0; i < AmbienceSources.Count; i++)
        {
            if (!AmbienceSources[i].isPlaying)
            {
                return AmbienceSources[i];
            }
        }
        AudioSource NewSource = gameObject.AddComponent<AudioSource>();
        NewSource.playOnAwake = false;
        NewSource.outputAudioMixerGroup = AmbienceMixer;
        AmbienceSources.Add(NewSource);

        return NewSource;
    }

    public void ClearAllAmbience()
    {
        for (int i = 0; i < AmbienceSources.Count; i++)
        {
            AmbienceSources[i].Stop();
        }
    }

    public void Initialize()
    {
        m_initialized = true;
        Zones = new List<List<AudioClip>>() {
            HubZone,
            ShopZone,
            IcarusZone,
            CanyonZone,
            CaveZone,
            ComplexZone,
            LuftensteinZone,
            PeteZone
        };

        gameObject.AddComponent<AudioSource>();
        gameObject.AddComponent<AudioSource>();
        // Read before the ambience sources are added, so Sources holds only the music sources and
        // any present beforehand.
        Sources = GetComponents<AudioSource>();

        for (int i = 0; i < Sources.Length; i++)
        {
            // Priority 0 is the highest AudioSource priority, so the music is the last thing Unity
            // culls when voices run short.
            Sources[i].priority = 0;
        }

        AmbienceSources.Add(gameObject.AddComponent<AudioSource>());
        AmbienceSources.Add(gameObject.AddComponent<AudioSource>());
        AmbienceSources.Add(gameObject.AddComponent<AudioSource>());
        AmbienceSources.Add(gameObject.AddComponent<AudioSource>());

        foreach (AudioSource S in Sources)
        {
            S.playOnAwake = false;
            S.outputAudioMixerGroup = MusicMixer;
        }

        for (int i = 0; i < AmbienceSources.Count; i++)
        {
            AmbienceSources[i].playOnAwake = false;
            AmbienceSources[i].outputAudioMixerGroup = AmbienceMixer;
        }
    }

    public void setTrack(Zone zone, int trackNumber)
    {
        // The free source is chosen before StopAll. If all were playing, none is chosen; StopAll
        // still clears them all, and PrimarySource keeps its old source, now without a clip.
        AudioSource ValidClip = getFreeAudioSource();
        StopAll();
        if (ValidClip != null)
        {
            // Marks the coming silence as deliberate, so CheckStopped does not treat the cleared
            // track as an ended one. Playback itself needs a following Play.
            internalStop = true;
            ValidClip.clip = Zones[(int)zone][trackNumber];
            PrimarySource = ValidClip;
        }
    }

    public void Play(bool loop)
    {
        if (PrimarySource != null)
        {
            // Cleared so that the clip ending by itself later raises myAudioEnded once.
            internalStop = false;
            if (!PrimarySource.isPlaying) {
                PrimarySource.Play();
            }
            PrimarySource.loop = loop;
            // Reset so the first CheckLooped after starting does not see a backwards jump from the
            // old track.
            PrevSourceSamples = 0;
            if (myAudioStart != null)
            {
                myAudioStart();
            }
        }
    }

    public void PlayOneOffTrack(AudioClip SpecificTrack, bool loop)
    {
        if (PrimarySource == null)
        {
            // Makes sure some music source is set before the same source swap that setTrack does.
            PrimarySource = getFreeAudioSource();
        }
        if (PrimarySource != null)
        {
            AudioSource ValidClip = getFreeAudioSource();
            StopAll();

            if (ValidClip != null)
            {
                internalStop = true;
                ValidClip.clip = SpecificTrack;
                PrimarySource = ValidClip;
            }
            Play(loop);
        }
    }

    public void Stop()
    {
        if (PrimarySource != null)
        {
            // Marked as deliberate before stopping, so CheckStopped does not raise myAudioEnded as
            // well.
            internalStop = true;
            PrimarySource.Stop();
            PrevSourceSamples = 0;
            if (myAudioStop != null)
            {
                myAudioStop();
            }
        }
    }

    public void StopAll()
    {
        // Unlike Stop, this raises no callback and leaves internalStop as it is.
        foreach (AudioSource S in Sources)
        {
            S.Stop();
            S.time = 0;
            S.clip = null;
        }
    }

    public void FadeTo(Zone zone, int trackNumber, float secondsToFade, bool loop, int forceSampleToStartAt = 0)
    {
        // The clip must exist at that index. forceSampleToStartAt sets where the new clip begins.
        AudioClip ClipToFadeTo = Zones[(int)zone][trackNumber];

        StartCoroutine(Fade(ClipToFadeTo, secondsToFade, loop, forceSampleToStartAt));
    }

    public void FadeOut(float SecondsToFade)
    {
        // A null target makes Fade only fade out and then call Stop.
        StartCoroutine(Fade(null, SecondsToFade, false));
    }

    protected AudioSource getFreeAudioSource()
    {
        // Sources are scanned in order, so the first stopped one is used; null means all are busy.
        foreach (AudioSource S in Sources)
        {
            if (!S.isPlaying)
            {
                return S;
            }
        }
        return null;
    }

    private void SwitchToLoop()
    {
        if (!CanSwitchToLoop)
        {
            return;
        }
        // Read before the callback, which fires whether or not a loop follows.
        AudioClip ASruc = currentClip;
        if (myAudioSwitchedToLoop != null)
        {
            myAudioSwitchedToLoop();
        }
        int ClipN = IcarusZone.IndexOf(ASruc);
        int ClipC = CanyonZone.IndexOf(ASruc);
        int ClipABB = CaveZone.IndexOf(ASruc);
        int ClipLarkAndLink = ComplexZone.IndexOf(ASruc);

        // Only an even index, an intro, moves on. For example, Icarus index 2 ending plays index 3
        // on loop. Only this branch checks that a next entry exists; the other zone lists need one
        // after every even index.
        if (ClipN != -1 && ClipN % 2 == 0)
        {
            if (ClipN+1 >= IcarusZone.Count)
            {
                return;
            }
            if (IcarusZone[ClipN + 1] != null)
            {
                setTrack(Zone.Icarus, ClipN + 1);
                Play(true);
            }
        }
        // On level 1, any clip outside IcarusZone, including none, falls back to Icarus track 1.
        if (ClipN == -1 && LevelGenManager.CurrentLevel == 1)
        {
            setTrack(Zone.Icarus, 1);
            Play(true);
        }
        if (ClipC != -1 && ClipC % 2 == 0)
        {
            if (CanyonZone[ClipC + 1] != null)
            {
                setTrack(Zone.Canyon, ClipC + 1);
                Play(true);
            }
        }
        if (ClipABB != -1 && ClipABB % 2 == 0)
        {
            if (CaveZone[ClipABB + 1] != null)
            {
                setTrack(Zone.Cave, ClipABB + 1);
                Play(true);
            }
        }
        if (ClipLarkAndLink != -1 && ClipLarkAndLink % 2 == 0)
        {
            if (ComplexZone[ClipLarkAndLink + 1] != null)
            {
                setTrack(Zone.Complex, ClipLarkAndLink + 1);
                Play(true);
            }
        }
        return;
    }

    /// <summary>
    /// Crossfades to a free source; a null clip fades out. The primary drops linearly from its
    /// start volume by 1/secs per second, so a start volume under 1 goes negative before the end.
    /// It does nothing when no source is free.
    /// </summary>
    private IEnumerator Fade(AudioClip fadeToClip, float secs, bool loop, int ForceSampleToStartAt = 0)
    {
        float timeFading = 0f;
        AudioSource alternateSource = getFreeAudioSource();
        if (alternateSource == null)
        {
            yield break;
        }
        // Chosen before the primary is replaced, so the two are different sources whenever the
        // target clip is playing.
        alternateSource.clip = fadeToClip;
        alternateSource.timeSamples = ForceSampleToStartAt;
        if (alternateSource.clip != null)
        {
            alternateSource.Play();
        }

        if (PrimarySource == null || PrimarySource.clip == null || !PrimarySource.isPlaying)
        {
            // With no music playing, another free source stands in as a silent primary, so the
            // loop below has something to fade down.
            PrimarySource = getFreeAudioSource();
            if (PrimarySource == null)
            {
                alternateSource.Stop();
                yield break;
            }
            PrimarySource.clip = null;
            PrimarySource.Stop();
        }

        float primaryStartVolume = PrimarySource.volume;

        if (alternateSource != null)
        {
            alternateSource.volume = 0;
            while (timeFading < secs)
            {
                yield return new WaitForEndOfFrame();
                timeFading += Time.deltaTime;
                // With secs 2 and a start volume of 1, after 1 s both sources sit at 0.5.
                PrimarySource.volume = primaryStartVolume - timeFading / secs;
                alternateSource.volume = timeFading / secs;
            }

            PrimarySource.Stop();
            if (alternateSource.clip == null)
            {
                alternateSource.Stop();
            }
            // Both volumes go back to 1, so the stopped old source can be reused at full volume.
            PrimarySource.volume = 1;
            alternateSource.volume = 1;
            PrimarySource = alternateSource;
            // Taken from the new source, so the next CheckLooped compares against its own
            // position.
            PrevSourceSamples = PrimarySource.timeSamples;
            PrimarySource.loop = loop;
            if (PrimarySource.clip != null)
            {
                // Play also clears internalStop and raises myAudioStart; Stop raises myAudioStop.
                Play(loop);
            }
            else
            {
                Stop();
            }
        }
    }

    /// <summary>
    /// Writes the current value into the first array slot each frame; an array is used because
    /// iterator methods cannot take ref parameters. Mathf.Lerp clamps, so the last write is exactly
    /// to. A zero or negative duration leaves the slot as it is.
    /// </summary>
    public static IEnumerator FadeValue(float from, float to, float seconds, float[] value)
    {
        float timeFading = 0f;
        while (timeFading < seconds)
        {
            yield return new WaitForEndOfFrame();
            timeFading += Time.deltaTime;
            value[0] = Mathf.Lerp(from, to, timeFading / seconds);
        }
    }

    public bool setAndPlayTrackByLevel(Zone zone, int level)
    {
        // Level n maps to intro index 2(n-1), so level 3 uses index 4.
        int AbsoleteTrack = level - 1;
        AbsoleteTrack *= 2;
        AudioClip Track = Zones[(int)zone][AbsoleteTrack];
        if (Track != null)
        {
            setTrack(zone, AbsoleteTrack);
            Play(false);
            return true;
        }
        else
        {
            // A null intro entry falls through to its loop at the next index, played looping, and
            // the method returns false.
            setTrack(zone, AbsoleteTrack + 1);
            Play(true);
            return false;
        }
    }

    protected void CheckLooped()
    {
        if (PrimarySource.isPlaying)
        {
            if (PrimarySource.loop)
            {
                // A wrap on a looping source shows as a smaller position. For example, a previous
                // 441000 and a current 2000 raise myAudioLooped.
                if (PrimarySource.timeSamples < PrevSourceSamples)
                {
                    if (myAudioLooped != null)
                    {
                        myAudioLooped();
                    }
                }
            }
        }
    }

    protected void CheckStopped()
    {
        if (PrimarySource != null)
        {
            if (!PrimarySource.isPlaying)
            {
                // A clip still loading has not started yet, so its silence is not counted as an
                // ended track.
                if (PrimarySource.clip == null || PrimarySource.clip.loadState != AudioDataLoadState.Loading)
                {
                    if (!internalStop && myAudioEnded != null)
                    {
                        // Set before the callback, because a handler such as SwitchToLoop may call
                        // Play, which clears it again for the new track.
                        internalStop = true;
                        myAudioEnded();
                    }
                }
                
            }
        }
    }

    public delegate void AudioCallback();
    public delegate void DamageTaken(string source, int damage);
}
