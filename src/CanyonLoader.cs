/*
 * Runs the transition room between levels. The entrance trigger opens its door once no enemies are
 * near. The loading trigger closes it, logs stats and then either sends the player to the jump map
 * or unloads this level and builds the next. The exit door opens only after a button press and
 * after loading finishes. _StartedUnloading and _BlockUnloading stop the unload from running
 * twice.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.Analytics;
using UnityEngine.Audio;
using UnityEngine.SceneManagement;
using StrafePublic;
using System.Collections.Generic;

public class CanyonLoader : MonoBehaviour {
    [System.Serializable]
    public struct ReplaceAudio {
        public AudioClip InPlace;
        public AudioClip SwapWith;
    }

	public GameObject EntranceDoor;
	public GameObject ExitDoor;
	public AudioClip PressedSFX;
	public AudioMixerGroup group;
	public StatScreen Screen;

    [SerializeField]
    public ReplaceAudio[] AmbiencesToSwap;

    protected bool _StartedUnloading;
	protected bool _Button1Pressed;
	protected bool _Button2Pressed;
	protected bool _FinishedUnloading;
	protected bool _BlockUnloading;

	public bool PlayJumpMap = false;
    public bool loadingJumpMap = false;
    public GameObject JumpMapTransition;

    private bool removeOnEnableDelegate = false;

    public GameObject EndSlate;

    protected bool FirstTimeOpen = true;
    protected bool FirstSoundPlay = true;

    public float AggroCheckRadius = 50.0f;

    /// <summary>
    /// Static, so shared by all loaders; reset to false the first time this exit door opens.
    /// </summary>
    static public bool doorClosed = false;

	void Start () {
		GetComponent<PlayerTrigger>().triggerCallbacks += this.PlayerTriggeredLoading;
		EntranceDoor.GetComponent<PlayerTrigger>().triggerCallbacks += this.TriggerOpenEntranceDoor;
	}

	void Update () {
		// Checked every frame until the jump map scene object exists. Then audio is muted, enemies
		// are frozen and the original player is disabled. Unloading is hooked to its re-enable, so
		// it runs when the player comes back.
		if(this.loadingJumpMap ==  true){
			if(GameObject.Find ("JumpMap") != null){
				AudioListener.volume = 0.0f;
                this.loadingJumpMap = false;
				Enemy_Controller.Freeze();
                StrafeMan_Controller.OriginalStrafeman.onEnableCallBack += this.StartUnloadingLoading;
                removeOnEnableDelegate = true;
                StrafeMan_Controller.OriginalStrafeman.DisablePlayerForSecret(null);
                StrafeMan_Controller.OriginalStrafeman.ActiveScene = SceneManager.GetActiveScene ();
                LightingSceneAdjuster.TheLightingSceneAdjuster.CurrentDirectional.enabled = false;

                // The jump map player is detached and its scene made active before it is enabled.
                Transform tran = GameObject.Find("JumpMap").transform.Find("StrafeMan_jumpmap");
                tran.transform.parent = null;
                SceneManager.SetActiveScene(SceneManager.GetSceneByName("Strafe Jump Map2"));
                tran.gameObject.SetActive(true);

                // After two seconds the transition object is destroyed and volume restored.
                vp_Timer.In (2.0f,() => {
					Destroy(StrafeMan_Controller.OriginalStrafeman.InstJumpTrans);
					AudioListener.volume = 1.0f;
				});
            }
        }
		// Pressing either button marks both, so one press is enough.
		if (this._Button1Pressed == true || this._Button2Pressed == true) {
			this._Button1Pressed = true;
			this._Button2Pressed = true;
		}
        // The music change happens once, only after loading finished and only in the Canyon or
        // Cave zone.
        if (this._Button1Pressed == true && this._Button2Pressed == true && this.FirstSoundPlay == true) {
            if (LevelGenManager.CurrentZone == LevelGenManager.eCurrentZone.Canyon && _FinishedUnloading) {
                MusicController.TheMusicController.setAndPlayTrackByLevel(MusicController.Zone.Canyon, LevelGenManager.zoneLevel);
                FirstSoundPlay = false;
            } else if (LevelGenManager.CurrentZone == LevelGenManager.eCurrentZone.Cave && _FinishedUnloading) {
                MusicController.TheMusicController.Stop();
                FirstSoundPlay = false;
            }
        }
		// Open is set every frame while both conditions hold; doorClosed is reset only on the
		// first opening.
		if (this._Button1Pressed == true && this._Button2Pressed == true && _FinishedUnloading) {
            ExitDoor.GetComponent<Animator>().SetBool("Open", true);
            if (FirstTimeOpen == true) {
                doorClosed = false;
                FirstTimeOpen = false;
            }	}
	}
	/// <summary>
	/// Also blocks later loading triggers, so a room marked complete never unloads again.
	/// </summary>
	public void SetLoadingAsComplete() {
		_FinishedUnloading = true;
		_BlockUnloading = true;
        if (LevelGenManager.CurrentLevel == 6) {
            StrafeMan_Controller match = StrafeMan_Controller.playerComponent;
            match.TurnOnRain();
        }
	}
	void PlayerTriggeredLoading(){
        // Every enemy is destroyed on each trigger, even when unloading is blocked.
        Enemy_Controller[] enemies = FindObjectsOfType<Enemy_Controller>();
        foreach (Enemy_Controller e in enemies) {
            Destroy(e.gameObject);
        }
		if(this._BlockUnloading == false){
            EntranceDoor.GetComponent<Animator>().SetBool("Open", false);
            // Secret count, timer stop, stat lock and analytics run only when the jump map is not
            // already loading.
            if (this.loadingJumpMap == false)
            {
                if (this.PlayJumpMap == false)
                {
                    LevelGenManager.TheLevelGenManager.SecretsFoundThisLevel++;
                    StrafeMan_Controller player = StrafeMan_Controller.playerComponent;
                    // Holding all seven letter items routes to the jump map; holding V does the
                    // same.
                    if (player.myEventHandler.GetItemCount.Send("LetterS") > 0 && player.myEventHandler.GetItemCount.Send("LetterT") > 0 && player.myEventHandler.GetItemCount.Send("LetterR") > 0 && player.myEventHandler.GetItemCount.Send("LetterA") > 0 && player.myEventHandler.GetItemCount.Send("LetterF") > 0 && player.myEventHandler.GetItemCount.Send("LetterE") > 0 && player.myEventHandler.GetItemCount.Send("LetterRegistered") > 0)
                    {
                        this.PlayJumpMap = true;
                    }
                    if (Input.GetKey(KeyCode.V, false))
                    {
                        this.PlayJumpMap = true;
                    }

                }
                LevelGenManager.TheLevelGenManager.StopLevelTimer();
                Screen.Locked = true;
                Analytics.CustomEvent("Level Completed", new Dictionary<string, object>(){
                {"Completed Level", LevelGenManager.CurrentLevel},
                {"Health", HealthHandler.getHandler(StrafeMan_Controller.playerGameObject).health},
                {"Shield", StrafeMan_Controller.playerGameObject.GetComponent<PkShield>().shield},
                {"Completed Time", LevelGenManager.TheLevelGenManager.MostRecentTime()},
                {"Total Time", LevelGenManager.TheLevelGenManager.TotalPlayTime()},
                {"PlayerPrimary", StrafeMan_Controller.playerComponent.GetPrimaryGunName()}});
            }

            // The jump map move is delayed 0.2 s. Unloading then waits for the player re-enable
            // callback instead of starting now.
            if (this.PlayJumpMap == true)
            {
                vp_Timer.In(0.2f, () =>
                {
                    StrafeMan_Controller player = StrafeMan_Controller.playerComponent;
                    player.GoToJumpZone();
                });
                this.loadingJumpMap = true;
            }
            if (this.loadingJumpMap == false)
            {
                this.StartUnloadingLoading();
            }
        }
	}
	/// <summary>
	/// The music switch comes before the _StartedUnloading guard, so it runs on every call; the
	/// unload itself runs only once.
	/// </summary>
	public void StartUnloadingLoading(){
        if (removeOnEnableDelegate == true) {
            StrafeMan_Controller.OriginalStrafeman.onEnableCallBack -= this.StartUnloadingLoading;
            LightingSceneAdjuster.TheLightingSceneAdjuster.CurrentDirectional.enabled = true;
        }
        if (MusicController.TheMusicController.CurrentTrack != 8) {
            MusicController.TheMusicController.setTrack(MusicController.Zone.Icarus,8);
            MusicController.TheMusicController.Play(true);
        }

		if (this._StartedUnloading) { return;}
		this._StartedUnloading = true;
		// Root position is saved and restored around DetachFromAll so detaching does not move the
		// room.
		Vector3 tempVec = transform.parent.root.transform.position;
		transform.parent.root.GetComponent<LevelNode1> ().DetachFromAll();
		transform.parent.root.transform.position = tempVec;
		// These statics tell the manager to keep this room, bounded by the root BoxCollider, while
		// the old level is unloaded.
		LevelGenManager.DestroyPreviousLevelEndComponent = false;
		LevelGenManager.ForceStayWhenUnloadingBounds = transform.root.GetComponent<BoxCollider>().bounds;
		LevelGenManager.TheLevelGenManager.UnloadLevel ();
		LevelGenManager.TheLevelGenManager.BuildNextLevel ();
		// OpenDoorToNextLevel unsubscribes itself after running.
		LevelGenManager.TheLevelGenManager.DoneGenerating += this.OpenDoorToNextLevel;
		transform.root.GetComponentInChildren<ExitTrailerSpawnAdjuster>().LevelLoading();
        // Level-specific lighting: level 5 switches to canyon cave, level 6 to rain with rain on,
        // level 7 to cave with rain off.
        if (LevelGenManager.CurrentLevel == 6) {
            LightingSceneAdjuster.TheLightingSceneAdjuster.StartSwitch(LightingSceneAdjuster.TheLightingSceneAdjuster.CanyonRainingRenderSettings,8.0f);
            StrafeMan_Controller match = StrafeMan_Controller.playerComponent;
            match.TurnOnRain();
        }
        if (LevelGenManager.CurrentLevel == 5) {
            LightingSceneAdjuster.TheLightingSceneAdjuster.StartSwitch(LightingSceneAdjuster.TheLightingSceneAdjuster.CanyonCaveRenderSettings,8.0f);
        }
        if (LevelGenManager.CurrentLevel == 7) {
            LightingSceneAdjuster.TheLightingSceneAdjuster.StartSwitch(LightingSceneAdjuster.TheLightingSceneAdjuster.CaveRenderSettings,6.0f);
            StrafeMan_Controller match = StrafeMan_Controller.playerComponent;
            match.TurnOffRain();
        }

	}

    void OpenDoorToNextLevel(){
        // On level 6, matching ambience clips are swapped, restarted and routed to the player's
        // mixer group.
        if (LevelGenManager.CurrentLevel == 6) {
            AudioSource match = StrafeMan_Controller.playerComponent.GetComponent<AudioSource>();
            AudioSource[] sources = GameObject.FindObjectsOfType<AudioSource>();
            foreach (AudioSource thissource in sources) {
                foreach (ReplaceAudio replace in AmbiencesToSwap) {
                    if (replace.InPlace == thissource.clip) {
                        thissource.clip = replace.SwapWith;
                        thissource.Play ();
                        thissource.outputAudioMixerGroup = match.outputAudioMixerGroup;
                    }
                }
            }
        }
        LevelGenManager.RemoveFromWhiteList (this.gameObject);
        Debug.Log("start the next level");
        // With this set, Update can open the exit door once a button is pressed.
        this._FinishedUnloading = true;
		LevelGenManager.TheLevelGenManager.StartLevelTimer();
        LevelGenManager.TheLevelGenManager.DoneGenerating -= this.OpenDoorToNextLevel;
    }
    void TriggerOpenEntranceDoor() {
        StartCoroutine(CheckDoorEntranceAndOpen());
    }
    IEnumerator CheckDoorEntranceAndOpen() {
        // Polls every 0.2 s until no enemies are within AggroCheckRadius.
        while (Strafe_Utils.CheckEnemiesInArea(transform.position, AggroCheckRadius) == true) {
            yield return new WaitForSeconds(0.2f);
        }
        EntranceDoor.GetComponent<Animator>().SetBool("Open", true);
        if (MusicController.TheMusicController.CurrentTrack != 8) {
            MusicController.TheMusicController.setTrack(MusicController.Zone.Icarus, 8);
            MusicController.TheMusicController.Play(true);
        }
    }
    /// <summary>
    /// Plays the press sound only on the first press; later presses change nothing.
    /// </summary>
    void Button1() {
		if (this._Button1Pressed == false) {
			Strafe_Utils.PlayAudioAt(PressedSFX,transform.position,1.0f,1.0f,0.0f,this.group,true,1.0f,1.01f);
		}
		this._Button1Pressed = true;
	}
	void Button2() {
		if (this._Button2Pressed == false) {
			Strafe_Utils.PlayAudioAt(PressedSFX,transform.position,1.0f,1.0f,0.0f,this.group,true,1.0f,1.01f);
		}
		this._Button2Pressed = true;
	}
}
