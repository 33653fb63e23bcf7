/*
 * Runs a tutorial as an ordered list of states set in the inspector, each either a movie or an
 * interactive step with audio, subtitles, a player spawn point and input permissions. Other
 * scripts call the static GoToNextState, which starts the GoToNextStateImpl coroutine. That
 * coroutine may wait for the current state's clip and end delay, checks an optional predicate,
 * then tears down the old state and applies the next one. The static helpers go through the single
 * instance set in Start, so they only work between Start and OnDisable or OnDestroy. Update pauses
 * the current movie and audio while the time scale is zero and resumes them afterwards.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class TutorialController : MonoBehaviour
{
    /// <summary>
    /// Single live instance behind the static API; Start throws if one already exists, and
    /// OnDisable and OnDestroy clear it.
    /// </summary>
    private static TutorialController instance;

    /// <summary>
    /// Set in Start next to instance but, unlike it, never cleared here.
    /// </summary>
    public static TutorialController Self;

    public FoodDispenser foodDispenser;
    /// <summary>
    /// True only while Update holds the movie paused for a zero time scale, so Update resumes only
    /// what it paused itself.
    /// </summary>
    private bool MoviePaused;

    /// <summary>
    /// Static, so it outlives this component; created lazily by EndingTexture.
    /// </summary>
    private static RenderTexture endingTexture;

    /// <summary>
    /// A GameObject paired with a delay in seconds, consumed by DelayedObjectActivation.
    /// </summary>
    [Serializable]
    public struct ObjectTimePair
    {
        [SerializeField]
        public GameObject ToActivate;
        [SerializeField]
        public float Time;
    }

    /// <summary>
    /// IsMovie picks the branch in GoToNextStateImpl: movie states use Movie, StartFadeOutTime and
    /// SubtitleNumber, while other states use Audio, its delay, ToActivate, PlayerPosition and the
    /// Allow flags.
    /// </summary>
    [Serializable]
    public struct TutorialStateData
    {
        [SerializeField]
        public bool IsMovie;
        [SerializeField]
        public CrossPlatformMovie Movie;
        [SerializeField]
        public float StartFadeOutTime;

        [SerializeField]
        public AudioClip Audio;
        [SerializeField]
        public float AudioStartDelay;
        [SerializeField]
        public int SubtitleNumber;

        /// <summary>
        /// When set, leaving this state first waits out the rest of Audio if that clip is still the
        /// one playing.
        /// </summary>
        [SerializeField]
        public bool ForceListenToAudioClip;

        /// <summary>
        /// Seconds to wait before leaving this state; a negative value skips the wait. It is also
        /// the reference point for the next state's ObjectsToActivateEarly.
        /// </summary>
        [SerializeField]
        public float TimeDelayToEndState;
        [SerializeField]
        public ObjectTimePair[] DelayedObjectActivations;
        /// <summary>
        /// Activated pair.Time seconds before the previous state's end delay runs out, and again
        /// pair.Time seconds after this state starts.
        /// </summary>
        [SerializeField]
        public ObjectTimePair[] ObjectsToActivateEarly;
        /// <summary>
        /// Deactivated pair.Time seconds after this state starts and reactivated pair.Time seconds
        /// after it ends.
        /// </summary>
        [SerializeField]
        public ObjectTimePair[] ObjectToDisableTemporarily;

        [SerializeField]
        public GameObject ToActivate;

        [SerializeField]
        public Transform PlayerPosition;

        [SerializeField]
        public bool AllowMovement;
        [SerializeField]
        public bool AllowLook;
        [SerializeField]
        public bool AllowJump;
        [SerializeField]
        public bool AllowUse;
    }

    /// <summary>
    /// Index of the first state entered; a negative value starts at state 0. The end delay of the
    /// state before it is skipped on entry.
    /// </summary>
    [SerializeField]
    private int StartingState;
    [SerializeField]
    private TutorialStateData[] StateData;

    /// <summary>
    /// Seconds after the last state starts before EndMenu appears and the cursor is freed.
    /// </summary>
    [SerializeField]
    private float TimeToEnableEndMenu;

    [SerializeField]
    private GameObject EndMenu;

    AudioSource audioSource;

    /// <summary>
    /// Null clips are ignored; any other clip replaces whatever the shared audio source is playing.
    /// </summary>
    static public void PlayClip(AudioClip clip)
    {
        if (clip == null) { return; }
        instance.PlayClipImpl(clip);
    }

    /// <summary>
    /// canTransition is evaluated after any forced audio wait; if it returns false the advance is
    /// cancelled and the state stays as it is.
    /// </summary>
    static public void GoToNextState(System.Func<bool> canTransition = null)
    {
        instance.StartNextStateCoroutine(canTransition);
    }

    static public void StopMovie()
    {
        // Indexes the current state, so these movie helpers need currentStateIndex to be at least
        // 0.
        CrossPlatformMovie movie = instance.StateData[instance.currentStateIndex].Movie;
        if (movie != null)
        {
            movie.Stop();
        }
    }

    static public void PauseMovie()
    {
        CrossPlatformMovie movie = instance.StateData[instance.currentStateIndex].Movie;
        if (movie != null)
        {
            movie.Pause();
        }
    }

    static public void UnPauseMovie()
    {
        CrossPlatformMovie movie = instance.StateData[instance.currentStateIndex].Movie;
        if (movie != null)
        {
            movie.UnPause();
        }
    }


    static public bool IsPlayingMovie()
    {
        CrossPlatformMovie movie = instance.StateData[instance.currentStateIndex].Movie;
        if (movie != null)
        {
            return movie.IsMoviePlaying();
        }
        return false;
    }

    static public float LeftoverAudioClipDuration
    {
        get
        {
            // Seconds left in the playing clip, or 0 when idle; for example a 10 s clip at 4 s
            // gives 6.
            return instance.audioSource.isPlaying ? instance.audioSource.clip.length - instance.audioSource.time : 0f;
        }
    }

    static public RenderTexture EndingTexture
    {
        get
        {
            // Created at the current screen resolution with no depth buffer on first access, then
            // reused at that size.
            if (endingTexture == null)
            {
                endingTexture = new RenderTexture(SettingsController.ScreenResolution.width, SettingsController.ScreenResolution.height, 0);
            }
            return endingTexture;
        }
    }

    void OnEnable()
    {
        // Quick restart stays off while this component is enabled; OnDisable turns it back on.
        PauseMenuController.AllowQuickRestart = false;
    }

    void Start()
    {
        Self = this;
        // A second controller throws here before it can replace instance.
        if (instance != null) { throw new System.Exception(); }
        instance = this;
        TutorialCompleted = false;

        // Input stays locked until the first state applies its own Allow flags.
        StrafeMan_Controller.playerComponent.myInput.AllowGameplayInput = false;
        StrafeMan_Controller.playerComponent.myInput.AllowMouseLook = false;

        audioSource = GetComponent<AudioSource>();

        if (StartingState >= 0)
        {
            // One below StartingState because GoToNextStateImpl pre-increments; for example
            // StartingState 3 gives 2, and the first call enters state 3.
            currentStateIndex = StartingState - 1;
            // If the skipped-over state is a movie, the movie object is hidden.
            if (currentStateIndex >= 0 && StateData[currentStateIndex].IsMovie)
            {
                TutorialMovieController.SetActive(false);
            }
        }

        StartNextStateCoroutine();
    }

    public void ExitToMainMenu()
    {
        // Records the tutorial as skipped in the cached save and writes it before loading scene 0.
        GoToGameOnTutorialCompleted = false;
        STRAFESave save = STRAFESave.GetCachedSave();
        save.tutorialSkipped = true;
        STRAFESave.SaveCachedSave();

        TutorialCompleted = true;
        SceneManager.LoadScene(0);
    }

    void OnDisable()
    {
        PauseMenuController.AllowQuickRestart = true;
        instance = null;
    }

    void OnDestroy()
    {
        instance = null;
    }

    void StartNextStateCoroutine(System.Func<bool> canTransition = null)
    {
        StartCoroutine(GoToNextStateImpl(canTransition));
    }

    void Update()
    {
        // Pauses the movie only if it was playing when time stopped, then resumes it once the time
        // scale is nonzero.
        if (!MoviePaused && IsPlayingMovie() && Time.timeScale == 0)
        {
            PauseMovie();
            MoviePaused = true;
        }

        if (MoviePaused && Time.timeScale != 0)
        {
            UnPauseMovie();
            MoviePaused = false;
        }


        // Same pattern for the audio source, tracked by Paused.
        if (audioSource != null && audioSource.isPlaying && Time.timeScale == 0)
        {
            audioSource.Pause();
            Paused = true;
        }

        if (Paused && audioSource != null && Time.timeScale != 0)
        {
            audioSource.UnPause();
            Paused = false;
        }

    }

    IEnumerator GoToNextStateImpl(System.Func<bool> canTransition = null)
    {        
        // Advances exactly one state and does nothing when already at the last one.
        if (currentStateIndex + 1 == StateData.Length)
        {
            yield break;
        }

        if (currentStateIndex >= 0)
        {
            TutorialStateData prevState = StateData[currentStateIndex];
            if (prevState.ForceListenToAudioClip)
            {
                // For example, a 10 s clip at 3 s waits 7 s before continuing.
                if (audioSource.isPlaying && audioSource.clip == prevState.Audio)
                {
                    yield return new WaitForSeconds(audioSource.clip.length - audioSource.time);
                }
            }

            if (canTransition != null && !canTransition())
            {
                yield break;
            }

            if (currentStateIndex + 1 < StateData.Length)
            {
                TutorialStateData nextState = StateData[currentStateIndex + 1];
                // Schedules the next state's early objects against this state's end delay; for
                // example delay 5 and pair.Time 2 activates after 3 s, 2 s before the switch.
                for (int i = 0; i < nextState.ObjectsToActivateEarly.Length; ++i)
                {
                    ObjectTimePair pair = nextState.ObjectsToActivateEarly[i];
                    StartCoroutine(DelayedObjectActivation(pair.ToActivate, prevState.TimeDelayToEndState - pair.Time, true));
                }
            }


            // On the first call currentStateIndex + 1 equals StartingState, so the leaving delay
            // is skipped; later calls have moved past it.
            if (StartingState != currentStateIndex + 1)
            {
                //don't wait the first time we enter tutorial

                if (prevState.TimeDelayToEndState >= 0)
                {
                    yield return new WaitForSeconds(prevState.TimeDelayToEndState);
                }
            }            

            // Objects this state disabled temporarily are re-enabled pair.Time seconds after it
            // ends.
            for (int i = 0; i < prevState.ObjectToDisableTemporarily.Length; ++i)
            {
                ObjectTimePair pair = prevState.ObjectToDisableTemporarily[i];
                StartCoroutine(DelayedObjectActivation(pair.ToActivate, pair.Time, true));
            }
        }

        // Between states all input is cut and the player's movement is zeroed and stopped;
        // interactive states re-enable input from their flags below.
        StrafeMan_Controller.playerComponent.myInput.AllowGameplayInput = false;
        StrafeMan_Controller.playerComponent.myInput.AllowMouseLook = false;
        StrafeMan_Controller.playerComponent.myInput.AllowJump = false;
        StrafeMan_Controller.playerComponent.myInput.AllowInteract = false;

        StrafeMan_Controller.playerComponent.myEventHandler.InputMoveVector.Set(Vector2.zero);
        StrafeMan_Controller.playerComponent.MotorAcceleration = 0.0f;

        StrafeMan_Controller.playerComponent.Stop();

        // Hides the root of the state being left unless it is a movie; this check also skips state
        // index 0.
        if (currentStateIndex > 0)
        {
            TutorialStateData previousState = StateData[currentStateIndex];
            if (!previousState.IsMovie)
            {
                previousState.ToActivate.SetActive(false);
            }
        }

        // Pre-increment makes currentStateIndex the new state for all code below.
        TutorialStateData state = StateData[++currentStateIndex];

        for (int i = 0; i < state.ObjectsToActivateEarly.Length; ++i)
        {
            ObjectTimePair pair = state.ObjectsToActivateEarly[i];
            StartCoroutine(DelayedObjectActivation(pair.ToActivate, pair.Time, true));
        }

        for (int i = 0; i < state.ObjectToDisableTemporarily.Length; ++i)
        {
            ObjectTimePair pair = state.ObjectToDisableTemporarily[i];
            StartCoroutine(DelayedObjectActivation(pair.ToActivate, pair.Time, false));
        }

        if (state.IsMovie)
        {
            // The movie controller hides itself and advances the tutorial when the movie ends,
            // except for the last state.
            TutorialMovieController.PlayMovie(state.Movie, state.StartFadeOutTime, currentStateIndex != StateData.Length - 1);

            // SubtitleNumber 0 means no subtitle for a movie state.
            if (state.SubtitleNumber != 0)
            {
                TutorialSubtitles.Subs.CurrentSubtitle = state.SubtitleNumber;
                TutorialSubtitles.Subs.MyText.text = string.Empty;
                TutorialSubtitles.Subs.CurrentTime = 0f;
                TutorialSubtitles.Subs.MySubtitles[TutorialSubtitles.Subs.CurrentSubtitle].PlayNow = true;
            }

            // Activates the next state's root and moves the player to its position
            // StartFadeOutTime seconds after the movie starts.
            if (state.StartFadeOutTime > 0 && currentStateIndex < StateData.Length - 1)
            {
                TutorialStateData nextState = StateData[currentStateIndex + 1];
                StartCoroutine(PositionPlayerAccordingToState(nextState, state.StartFadeOutTime));
            }
            
            if (currentStateIndex == StateData.Length - 1)
            {
                // The final movie state shows EndMenu and unlocks the cursor after
                // TimeToEnableEndMenu.
                StartCoroutine(DelayedObjectActivation(EndMenu, TimeToEnableEndMenu, true));
                StartCoroutine(ActivateMouse(TimeToEnableEndMenu));
            }
        }
        else
        {
            // Stops the previous clip even when this state has no audio.
            audioSource.Stop();
            if (state.Audio != null)
            {
                audioSource.clip = state.Audio;
                audioSource.time = 0f;
                audioSource.PlayDelayed(state.AudioStartDelay);
                TutorialSubtitles.Subs.CurrentSubtitle = state.SubtitleNumber;
                TutorialSubtitles.Subs.MyText.text = string.Empty;
                // Subtitle time starts at minus the audio delay, for example -1.5 for a 1.5 s
                // delay, matching the delayed start of the clip.
                TutorialSubtitles.Subs.CurrentTime = -state.AudioStartDelay;
                TutorialSubtitles.Subs.MySubtitles[TutorialSubtitles.Subs.CurrentSubtitle].PlayNow = true;
            }

            state.ToActivate.SetActive(true);

            // Teleports the player and sets the camera; StayInPosition reapplies this for 10
            // frames.
            StrafeMan_Controller.playerGameObject.transform.position = state.PlayerPosition.position;
            StrafeMan_Controller.playerComponent.myCamera.resetInitialRotation();
            StrafeMan_Controller.playerComponent.myCamera.Angle = state.PlayerPosition.eulerAngles;

            StartCoroutine(StayInPosition(state.PlayerPosition.position, state.PlayerPosition.eulerAngles));

            StrafeMan_Controller.playerComponent.myInput.AllowGameplayInput = state.AllowMovement;

            StrafeMan_Controller.playerComponent.myInput.AllowMouseLook = state.AllowLook;

            StrafeMan_Controller.playerComponent.myInput.AllowJump = state.AllowJump;

            StrafeMan_Controller.playerComponent.myInput.AllowInteract = state.AllowUse;
            // The food dispenser is on only at state index 11 and off in every other non-movie
            // state.
            if (currentStateIndex == 11)
                foodDispenser.enabled = true;
            else
                foodDispenser.enabled = false;
            //take away barrel throw in fire room
            if (currentStateIndex == 10 && StrafeMan_Controller.playerComponent.myEventHandler.CurrentWeaponName.Get() == "BarrelThrow")
            {
                // Empties and removes the carried barrel, re-equips the prevWeapon stored on the
                // grabbed BarrelNewGrab and clears the interactable; the cast expects the current
                // interactable to be that type.
                StrafeMan_Controller.playerComponent.myEventHandler.SetLoadedAmmo.Try(new object[] { "BarrelThrow", 0 });
                StrafeMan_Controller.playerComponent.myEventHandler.RemoveItem.Try(new object[] { "BarrelThrow", 1 });
                StrafeMan_Controller.playerComponent.myEventHandler.SetWeaponByName.Try(((BarrelNewGrab)StrafeMan_Controller.playerComponent.myEventHandler.Interactable.Get()).prevWeapon);
                StrafeMan_Controller.playerComponent.myEventHandler.Interactable.Set(null);
            }
        }
    }

    /// <summary>
    /// Same placement as a non-movie state's entry, but delayed and without input changes or
    /// StayInPosition.
    /// </summary>
    IEnumerator PositionPlayerAccordingToState(TutorialStateData state, float time = 0f)
    {
        if (time > 0f)
        {
            yield return new WaitForSeconds(time);
        }

        state.ToActivate.SetActive(true);

        StrafeMan_Controller.playerGameObject.transform.position = state.PlayerPosition.position;
        StrafeMan_Controller.playerComponent.myCamera.resetInitialRotation();
        StrafeMan_Controller.playerComponent.myCamera.Angle = state.PlayerPosition.eulerAngles;
    }

    /// <summary>
    /// With active false this disables the object after the delay; callers above use it both ways.
    /// </summary>
    IEnumerator DelayedObjectActivation(GameObject obj, float delayTime, bool active)
    {
        yield return new WaitForSeconds(delayTime);
        obj.SetActive(active);
    }

    IEnumerator ActivateMouse(float delayTime)
    {
        yield return new WaitForSeconds(delayTime);

        Cursor.lockState = CursorLockMode.None;
        Cursor.visible = true;
    }

    /// <summary>
    /// Plays the clip as non-spatial, centred audio from its start.
    /// </summary>
    void PlayClipImpl(AudioClip clip)
    {
        audioSource.Stop();
        audioSource.clip = clip;

        audioSource.panStereo = 0f;
        audioSource.spatialBlend = 0f;
        audioSource.time = 0f;

        audioSource.Play();
    }

    /// <summary>
    /// Reasserts position and camera every frame for 10 frames after a teleport.
    /// </summary>
    IEnumerator StayInPosition(Vector3 pos, Vector3 eulerAngles) {
        for(int i = 0; i < 10; i++) {
            StrafeMan_Controller.playerGameObject.transform.position = pos;
            StrafeMan_Controller.playerComponent.myCamera.resetInitialRotation();
            StrafeMan_Controller.playerComponent.myCamera.Angle = eulerAngles;
            yield return null;
        }
    }

    /// <summary>
    /// -1 means no state has been entered yet.
    /// </summary>
    int currentStateIndex = -1;
    /// <summary>
    /// Set only when Update paused the audio source.
    /// </summary>
    bool Paused;

    /// <summary>
    /// Cleared by ExitToMainMenu and not set anywhere else here.
    /// </summary>
    public static bool GoToGameOnTutorialCompleted { get; set; }
    public static bool TutorialCompleted { get; set; }


}
