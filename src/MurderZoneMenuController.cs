/*
 * Runs the Murderzone menu. It shows per-zone and per-hub stats, draws experience as blood filling
 * a chain of bar segments, switches on unlock objects by level, and loads the chosen hub. OnEnable
 * gates the menu behind a first-time tutorial, lays out the segment ranges once, then pulls state
 * from the save through GetSaveInfo before SetEXP and UpdateEverything draw it. AddEXP animates
 * gains frame by frame and writes the save when done. EnterMurderzone runs LoadMurderzone, which
 * rebuilds the level and defers the teleport to LevelComplete through the DoneGenerating event.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System.Collections.Generic;
using SmartLocalization;
using GUI_Objects;

public class MurderZoneMenuController : SubFullOptionsMenuController {
	/// <summary>
	/// Assigned in Start, so it points at the most recently started instance.
	/// </summary>
	public static MurderZoneMenuController Self;
	/// <summary>
	/// While true, Update dismisses the tutorial on the next key, button or click.
	/// </summary>
	bool ShowingPopup;

	/// <summary>
	/// Stays false until the first SetEXP finishes, so unlocks already earned on the first draw
	/// appear without the flash effect.
	/// </summary>
	bool EXPInitialized;
	public GameObject TutorialPopup;
	public GameObject[] Unlocks;
	public RectTransform ProgressBar;
	public Text ZoneText;
	public Text HubText;
	public Image LevelPreview;
	public Text LastRoundText;
	public Text MostKillsText;
	public Text FurthestRoomText;
	public Text LongestTimeText;
	public Text PlaysText;
	public Text BloodSpilledText;
	public Text ProgressBarText;
	public Text NextLevelGallonsText;

	public BloodBarInfo[] BloodBars;

	/// <summary>
	/// Sum of StartingSize for each PartOfBar. Its ten slots match the ten EXPGoals, so PartOfBar
	/// must be 0 to 9.
	/// </summary>
	float[] TotalBarLengths = new float[10];

	public int CurrentZone;
	public static int SavedCurrentZone;
	public int CurrentHub;
	public string[] ZoneNames;

	bool AddingEXP;
	public float PlayerEXP;
	public float EXPPerFrame = 1;
	/// <summary>
	/// Cooldown that Update counts down; NextZone and NextHub ignore input while it is above zero
	/// and reset it to 0.25 s.
	/// </summary>
	float ChangingZone;

	public enum BloodBarType {
		Up,
		Down,
		Left,
		Right,
		Corner
	}
	[System.Serializable]
	public struct BloodBarInfo {
		[HideInInspector]
		public float EXPStart;
		[HideInInspector]
		public float EXPEnd;
		public Image BarItself;
		[HideInInspector]
		public RectTransform MyRect;
		public BloodBarType Type;
		public float StartingPosition;
		public float StartingSize;
		/// <summary>
		/// Index of the EXPGoals entry (level) whose experience this segment shows.
		/// </summary>
		public int PartOfBar;
	}
	bool BloodbarInfoSet;

	[System.Serializable]
	public struct ZoneStats {
		public int[] LastRound;
		public int[] MostKills;
		public int[] FurthestRoom;
		public float[] LongestTime;
		public int[] Plays;
		public int[] BloodSpilled;
	}
	public ZoneStats[] Stats;
	[System.Serializable]
	public struct HubInformation {
		public string[] HubNames;
		public Sprite[] HubImages;
		public int[] LevelToLoad;
	}
	public HubInformation[] HubInfo;

	/// <summary>
	/// Vector3.one means no position recorded yet. The first load stores the player's position
	/// here, and later loads move the player back to it.
	/// </summary>
	Vector3 HubPosition = Vector3.one;

	int LevelToLoad = 18;

	public static int[] MyExpGoals = new int[10];
	/// <summary>
	/// Per-level amounts, not running totals. Reaching level 2 takes 1000 + 2000 = 3000, and all
	/// ten sum to 55000, the cap AddEXP checks.
	/// </summary>
	public int[] EXPGoals = new int[] {
		1000,
		2000,
		3000,
		4000,
		5000,
		6000,
		7000,
		8000,
		9000,
		10000 };

	bool loadingLevel;
	DoomStyleWipe wipe;

	public DOSScreenMenuController baseMenu;
	public List<Header> myHeaders;
	public List<Button> myButtons;

	
    public AudioSource FillingSFX;
    public AudioSource FinishSFX;
	STRAFESave Save;

	public Sprite[] BloodBarCornerAniamtion;
	/// <summary>
	/// Set to 4 when AddEXP starts; LoadMurderzone waits out whatever is left of it.
	/// </summary>
	float BufferTimer;
	public float UnlockFlashSpeed = 2;

	public GameObject[] UnlockEffects;

	protected override void Start () {
		base.Start ();
		Self = this;
	}

	void Update () {
		// Pressing 4 raises MostExposedZone to Complex, which widens the range NextZone cycles
		// through.
		if (Input.GetKeyDown(KeyCode.Alpha4, false)) {
			SettingsController.MostExposedZone = LevelGenManager.eCurrentZone.Complex;
		}
		BufferTimer -= Time.deltaTime;
		ChangingZone -= Time.deltaTime;
		if (ShowingPopup) {
			// Dismissing re-enables every header not marked StayDisabled and every button, then
			// stores the seen flag in the save file.
			if (Input.anyKeyDown || Input.GetButtonDown("Jump") || Input.GetButtonDown("Pause") || Input.GetButtonDown("Cancel") || Input.GetMouseButtonDown(0)) {
				ShowingPopup = false;
				TutorialPopup.SetActive(false);
				for (int i = 0; i < myHeaders.Count; i++) {
					if (!myHeaders[i].StayDisabled) {
						myHeaders[i].Controllable = true;
					}
				}
				for (int i = 0; i < myButtons.Count; i++) {
					myButtons[i].interactable = true;
				}
				STRAFESave.GetCachedSave().MurderzonePopupSeen = true;
				STRAFESave.Save(STRAFESave.GetCachedSave(), "/Save.STRAFE");
			}
		}
	}
	/// <summary>
	/// Two passes. The first totals segment sizes per part. The second gives each segment a share
	/// of its part's goal in proportion to its size, with ranges laid end to end in array order.
	/// Example: part 0 (goal 1000) with sizes 100 and 300 gives 0–250 and 250–1000, and the next
	/// segment starts at 1000. Ranges line up with level thresholds only when the array lists
	/// segments part by part. Because the totals accumulate, a second run would double them; the
	/// BloodbarInfoSet flag stops that.
	/// </summary>
	void SetBloodbarInfo() {
		BloodbarInfoSet = true;
		for (int i = 0; i < BloodBars.Length; i++) {
			TotalBarLengths[BloodBars[i].PartOfBar] += BloodBars[i].StartingSize;
			BloodBars[i].MyRect = BloodBars[i].BarItself.GetComponent<RectTransform>();
		}
		float startAmount = 0;
		for (int i = 0; i < BloodBars.Length; i++) {
			BloodBars[i].EXPStart = startAmount;
			float amountPerFull =  ((float)(EXPGoals[BloodBars[i].PartOfBar]) * (BloodBars[i].StartingSize / TotalBarLengths[BloodBars[i].PartOfBar]));
			BloodBars[i].EXPEnd = startAmount + amountPerFull;
			startAmount += amountPerFull;
		}
	}

	void OnEnable () {
		MyExpGoals = EXPGoals;
		Save = STRAFESave.GetCachedSave();
		if (myHeaders.Count == 0) {
			myHeaders.AddRange(GetComponentsInChildren<Header>());
		}
		if (myButtons.Count == 0) {
			myButtons.AddRange(GetComponentsInChildren<Button>());
		}
		if (!Save.MurderzonePopupSeen) {
			ShowingPopup = true;
			TutorialPopup.SetActive(true);
			for (int i = 0; i < myHeaders.Count; i++) {
				// Headers that were already uncontrollable are marked so the later re-enable loops
				// leave them off.
				if (!myHeaders[i].Controllable) {
					myHeaders[i].StayDisabled = true;
				}
				myHeaders[i].Controllable = false;
			}
			for (int i = 0; i < myButtons.Count; i++) {
				myButtons[i].interactable = false;
			}
		} else {
			TutorialPopup.SetActive(false);
			for (int i = 0; i < myHeaders.Count; i++) {
				if (!myHeaders[i].StayDisabled) {
					myHeaders[i].Controllable = true;
				}
			}
			for (int i = 0; i < myButtons.Count; i++) {
				myButtons[i].interactable = true;
			}
		}
		// Has to come before SetEXP, which reads EXPStart, EXPEnd and MyRect.
		if (!BloodbarInfoSet) {
			SetBloodbarInfo();
		}
		GetSaveInfo();
        SetEXP(true);
        UpdateEverything();
    }

    /// <summary>
    /// Returns at once when EXP is already at the 55000 cap. Otherwise it locks the menu, waits 0.5
    /// s, then adds EXPPerFrame per fixed step, clamped to what remains. Adding 250 at a rate of 1
    /// takes 250 steps, and SetEXP redraws after each one. The save is written only once the loop
    /// ends, and then controls and selection are restored.
    /// </summary>
    public IEnumerator AddEXP(float i) {
		if (PlayerEXP >= 55000) {
			yield break;
		}
		// Keeps LoadMurderzone from starting the level for up to 4 s after a gain begins.
		BufferTimer = 4;
		for (int k = 0; k < myHeaders.Count; k++) {
			myHeaders[k].Controllable = false;
		}
		for (int k = 0; k < myButtons.Count; k++) {
			myButtons[k].interactable = false;
		}
		AddingEXP = true;
		yield return new WaitForSeconds(0.5f);
        FillingSFX.outputAudioMixerGroup = StrafeMan_Controller.playerComponent.sounds.MainMenuMixer;
        FillingSFX.Play();
        float EXPToAdd = i;
		while (EXPToAdd > 0 && PlayerEXP < 55000) {
			float amount = Mathf.Clamp(EXPPerFrame, 0, EXPToAdd);

			EXPToAdd -= amount;
			PlayerEXP += amount;
			SetEXP();
			yield return new WaitForFixedUpdate();
		}
		GetSaveInfo(true);
        FillingSFX.Stop();
        FinishSFX.outputAudioMixerGroup = StrafeMan_Controller.playerComponent.sounds.MainMenuMixer;
        FinishSFX.Play();
        AddingEXP = false;
		for (int k = 0; k < myHeaders.Count; k++) {
			if (!myHeaders[k].StayDisabled) {
				myHeaders[k].Controllable = true;
			}
		}
		for (int k = 0; k < myButtons.Count; k++) {
			myButtons[k].interactable = true;
		}
		PerformInitialSelection();
	}
	/// <summary>
	/// Subtracts goals in order to find the level and the remainder. Example: 4500 minus 1000 and
	/// minus 2000 reaches level 2 with 1500 of 3000. The bar is then 765 × 0.5 = 382.5 wide at x =
	/// 606 − (765 − 382.5)/2 = 414.75. Moving it left by half the missing width keeps the left edge
	/// fixed when the pivot is centered.
	/// </summary>
	public void SetEXP(bool playEffects = true) {
		float currentEXP = PlayerEXP;

		float EXP = currentEXP;
		int CurrentLevel = 0;

		for (int i = 0; i < 10; i++) {
			if (EXP >= EXPGoals[i]) {
				EXP -= EXPGoals[i];
				CurrentLevel++;
			} else {
				break;
			}
		}
		// At level 10 there is no next goal, so the bar is drawn full and the last goal is shown
		// in both labels.
		if (CurrentLevel == 10) {
			ProgressBarText.text = EXPGoals[9].ToString() + " " +  LanguageManager.Instance.GetTextValue("0609");
			ProgressBar.sizeDelta = new Vector2(765, ProgressBar.rect.height);
			ProgressBar.localPosition = new Vector2(606, ProgressBar.localPosition.y);
			NextLevelGallonsText.text = EXPGoals[9].ToString() + " " +  LanguageManager.Instance.GetTextValue("0609");
		} else { 
			ProgressBarText.text = Mathf.RoundToInt(EXP) + " " +  LanguageManager.Instance.GetTextValue("0609");

			ProgressBar.sizeDelta = new Vector2(765 * (EXP / EXPGoals[CurrentLevel]), ProgressBar.rect.height);
			ProgressBar.localPosition = new Vector2(606 - ((765) - ((765) * (EXP / EXPGoals[CurrentLevel])))/2, ProgressBar.localPosition.y);
			NextLevelGallonsText.text = EXPGoals[CurrentLevel].ToString() + " " +  LanguageManager.Instance.GetTextValue("0609");
		}

		for (int i = 0; i < BloodBars.Length; i++) {
			// A segment stays hidden until EXP passes its start. percentFull can go above 1 for
			// segments already passed, and the branches below cap those at full size.
			if (currentEXP > BloodBars[i].EXPStart) {
				
				BloodBars[i].BarItself.gameObject.SetActive(true);
				float percentFull = (currentEXP - BloodBars[i].EXPStart)/(BloodBars[i].EXPEnd - BloodBars[i].EXPStart);

				float shorterSection = BloodBars[i].StartingSize * percentFull;
				float newPosition = 0;

				// Corner segments step through 12 sprites instead of resizing. Below 1/12 the
				// segment is hidden; otherwise it shows frame floor(p×12) − 1, so p = 0.5 gives
				// frame 5 and full gives frame 11.
				if (BloodBars[i].Type == BloodBarType.Corner) {
					if (percentFull >= 1) {
						BloodBars[i].BarItself.sprite = BloodBarCornerAniamtion[11];
					} else if (percentFull < 1f/12f) {
						BloodBars[i].BarItself.gameObject.SetActive(false);
					} else {
						BloodBars[i].BarItself.sprite = BloodBarCornerAniamtion[Mathf.FloorToInt(percentFull*12)-1];
					}
				} else {
					if (percentFull >= 1) {
						shorterSection = BloodBars[i].StartingSize;
						newPosition = BloodBars[i].StartingPosition;
					} else if (BloodBars[i].Type == BloodBarType.Up) {
						newPosition = BloodBars[i].StartingPosition - ((BloodBars[i].StartingSize - shorterSection)/2);
					} else if (BloodBars[i].Type == BloodBarType.Down) {
						newPosition = BloodBars[i].StartingPosition + ((BloodBars[i].StartingSize - shorterSection)/2);
					} else if (BloodBars[i].Type == BloodBarType.Left) {
						newPosition = BloodBars[i].StartingPosition + ((BloodBars[i].StartingSize - shorterSection)/2);
					} else if (BloodBars[i].Type == BloodBarType.Right) {
						newPosition = BloodBars[i].StartingPosition - ((BloodBars[i].StartingSize - shorterSection)/2);
					}
					// Vertical bars change height and y; horizontal bars change width and x.
					if (BloodBars[i].Type == BloodBarType.Up || BloodBars[i].Type == BloodBarType.Down) {
						BloodBars[i].MyRect.sizeDelta = new Vector2(BloodBars[i].MyRect.rect.width, shorterSection);
						BloodBars[i].MyRect.localPosition = new Vector2(BloodBars[i].MyRect.localPosition.x, newPosition);
					} else {
						BloodBars[i].MyRect.sizeDelta = new Vector2(shorterSection, BloodBars[i].MyRect.rect.height);
						BloodBars[i].MyRect.localPosition = new Vector2(newPosition, BloodBars[i].MyRect.localPosition.y);
					}
				}
			} else {
				BloodBars[i].BarItself.gameObject.SetActive(false);
			}
		}



		if (CurrentLevel == 10) {
			AchievementManager.UnlockAchievement(AchievementManager.AchievementId.BLOOD_BANK_FULL);
		}
		// Unlocks are indexed by level, so Unlocks needs an entry per level up to 10. An unlock
		// plays the effect only when it turns on after the first draw and playEffects is true.
		for (int i = 0; i < CurrentLevel; i++) {
			if (!Unlocks[i].activeSelf) {

				Unlocks[i].SetActive(true);
				if (EXPInitialized && playEffects) {
					StartCoroutine(PlayUnlockEffect(i));
				}
			}
		}
		EXPInitialized = true;
	}

	/// <summary>
	/// Shows effect b and plays the sound with spatialBlend 0, which makes it 2D. All bars then
	/// pulse twice, red to white and back. Each half takes 1/UnlockFlashSpeed seconds of unscaled
	/// time, so a speed of 2 gives 0.5 s per half and 2 s in total, and the bars end red.
	/// </summary>
	IEnumerator PlayUnlockEffect(int b) {
		UnlockEffects[b].SetActive(true);

		AudioSource sfx = Strafe_Utils.PlayAudioAt("MurderZone_ItemUnlock_New", transform.position, 1, 1, 0, StrafeMan_Controller.playerComponent.sounds.MainMenuMixer, true, 1, 1.01f, 0);
		if (sfx != null) {
			sfx.spatialBlend = 0;
		}

		Color StartColor = new Color(249f/255f, 1/255f, 1/255f, 1);
		Color EndColor = new Color(1, 1, 1, 1);
		for (int p = 0; p < 2; p++) {
			float timer = 0;
			while (true) {
				timer += Time.unscaledDeltaTime * UnlockFlashSpeed;
				for (int o = 0; o < BloodBars.Length; o++) {
					BloodBars[o].BarItself.color = Color.Lerp(StartColor, EndColor, timer);
				}
				yield return new WaitForFixedUpdate();
				if (timer >= 1) {
					break;
				}
			}
			timer = 0;
			while (true) {
				timer += Time.unscaledDeltaTime * UnlockFlashSpeed;
				for (int o = 0; o < BloodBars.Length; o++) {
					BloodBars[o].BarItself.color = Color.Lerp(EndColor, StartColor, timer);
				}
				yield return new WaitForFixedUpdate();
				if (timer >= 1) {
					break;
				}
			}
		}
	}
		

	public void NextZone() {
		// Clears the hub because zones can have different hub counts.
		if (AddingEXP || ChangingZone > 0) { return; }
		CurrentHub = 0;
		CurrentZone ++;
		// Wraps to zone 0 past the most exposed zone or past ZoneNames. Example: with
		// MostExposedZone at value 1, moving from zone 1 to 2 wraps to 0.
		if ((int)SettingsController.MostExposedZone < CurrentZone || CurrentZone >= ZoneNames.Length) {
			CurrentZone = 0;
		}

		UpdateEverything();
		ChangingZone = 0.25f;
	}
	public void NextHub() {
		if (AddingEXP || ChangingZone > 0) { return; }
		CurrentHub ++;
		if (CurrentHub >= HubInfo[CurrentZone].HubImages.Length) {
			CurrentHub = 0;
		}
		
		UpdateEverything();
		ChangingZone = 0.25f;
	}

	void UpdateEverything() {
		// Without overwrite, this reloads Stats and PlayerEXP from the save before the labels are
		// drawn. It also picks LevelToLoad, which LoadMurderzone uses.
		GetSaveInfo();
		ZoneText.text = LanguageManager.Instance.GetTextValue(ZoneNames[CurrentZone]);
		HubText.text = HubInfo[CurrentZone].HubNames[CurrentHub];
		LevelPreview.sprite = HubInfo[CurrentZone].HubImages[CurrentHub];
		LevelToLoad = HubInfo[CurrentZone].LevelToLoad[CurrentHub];

		LastRoundText.text = Stats[CurrentZone].LastRound[CurrentHub].ToString() + "/10";
		MostKillsText.text = Stats[CurrentZone].MostKills[CurrentHub].ToString();
		FurthestRoomText.text = Stats[CurrentZone].FurthestRoom[CurrentHub].ToString() + "/10";
		LongestTimeText.text = Stats[CurrentZone].LongestTime[CurrentHub].GetMinutes();
		PlaysText.text = Stats[CurrentZone].Plays[CurrentHub].ToString();
		BloodSpilledText.text = Stats[CurrentZone].BloodSpilled[CurrentHub].ToString();
	}
	/// <summary>
	/// LastRound arrives one lower than the displayed count: 0 becomes 1 and shows "1/10". It is
	/// clamped to 0–10, and the result is written to the save before the labels are redrawn.
	/// </summary>
	public void SaveStatsData(int LastRound, int Kills, int LongestTime, int BloodSpilled) {
		LastRound ++;
		Stats[CurrentZone].LastRound[CurrentHub] = Mathf.Clamp(LastRound, 0,10);
		if (Kills > Stats[CurrentZone].MostKills[CurrentHub]) {
			Stats[CurrentZone].MostKills[CurrentHub] = Kills;
		}
		if (LastRound > Stats[CurrentZone].FurthestRoom[CurrentHub]) {
			Stats[CurrentZone].FurthestRoom[CurrentHub] = Mathf.Clamp(LastRound, 0,10);
		}
		if (LongestTime > Stats[CurrentZone].LongestTime[CurrentHub]) {
			Stats[CurrentZone].LongestTime[CurrentHub] = LongestTime;
		}
		Stats[CurrentZone].Plays[CurrentHub] ++;
		Stats[CurrentZone].BloodSpilled[CurrentHub] += BloodSpilled;
		GetSaveInfo(true);
		UpdateEverything();
	}
	/// <summary>
	/// Works in two directions. With overwrite, or when the save has no Murderzone data yet, it
	/// copies Stats and EXP into the save and writes the file. Otherwise it reads them from the
	/// save. Stats then refers to the same array as the cached save, so later edits change the
	/// in-memory save even before the next write.
	/// </summary>
	void GetSaveInfo(bool overwrite = false) {
		if (overwrite || !Save.MurderzoneInitialized) {
			Save.MurderzoneStats = Stats;
			Save.MurderzoneEXP = PlayerEXP;
			Save.MurderzoneInitialized = true;
			STRAFESave.Save(Save, "/Save.STRAFE");
		} else {
			Stats = Save.MurderzoneStats;
			PlayerEXP = Save.MurderzoneEXP;
		}
	}


	public void EnterMurderzone() {
		if (!loadingLevel) {
			StartCoroutine(LoadMurderzone());
		}
	}
    /// <summary>
    /// Parks or restores the player at the hub, locks the menu, and waits out the EXP buffer. It
    /// then stops any running generation, unloads everything outside the Hub bounds, reseeds, sets
    /// spawn counts by level and rebuilds. Lighting follows the zone, and LevelComplete finishes
    /// the load.
    /// </summary>
    protected IEnumerator LoadMurderzone() {

		if (HubPosition != Vector3.one) {
			StrafeMan_Controller.playerComponent.transform.position = HubPosition;
			StrafeMan_Controller.playerComponent.myCamera.resetInitialRotation();
			StrafeMan_Controller.playerComponent.LockPlayer();
		} else {
			HubPosition = StrafeMan_Controller.playerComponent.transform.position;
		}
        LevelGenManager levelGen = LevelGenManager.TheLevelGenManager;
        levelGen.ResetPool();

        baseMenu.ConnectingBar.gameObject.SetActive(true);

		for (int i = 0; i < myHeaders.Count; i++) {
			myHeaders[i].Controllable = false;
		}
		for (int i = 0; i < myButtons.Count; i++) {
			myButtons[i].interactable = false;
		}

        if (BufferTimer > 0) {
            yield return new WaitForSeconds(BufferTimer);
        }
		wipe = MainMenuController.TheMainMenuController.MainMenuDoomWipe;
		MainMenuController.TheMainMenuController.gameObject.SetActive(false);

		loadingLevel = true;

		if (levelGen.isGenerating) {
			levelGen.ForceStopLevelGen();
		}

		// Lets the forced stop settle for one frame before unloading.
		yield return new WaitForEndOfFrame();

		LevelGenManager.ForceStayWhenUnloadingBounds = GameObject.Find("Hub").transform.GetComponent<BoxCollider>().bounds;

		levelGen.UnloadLevelForTeleport(true);


		LevelGenManager.TheLevelGenManager.LevelsUsed = new List<LevelUse>();

		LevelGenManager.TheLevelGenManager.SetUpSeed();
        
        LevelGenManager.CurrentLevel = LevelToLoad;

        // Works out the level the same way SetEXP does. EnemySpawner is indexed with LevelToLoad −
        // 1. Entry 0 spawns 6–12 from level 4 up, entry 1 spawns 2–4 from level 9 up, and both
        // spawn none below that. Level 5, for example, gets 6–12 and none.
        float EXP = PlayerEXP;
        float RealEXP = EXP;
        int PlayerLevel = 0;
        for (int i = 0; i < 10; i++) {
            if (RealEXP >= EXPGoals[i]) {
                RealEXP -= EXPGoals[i];
                PlayerLevel ++;
            } else {
                break;
            }
        }
        if (PlayerLevel < 4) {
            LevelGenManager.TheLevelGenManager.EnemySpawner[LevelToLoad-1].ToSpawnInLevel[0].Min = 0;
            LevelGenManager.TheLevelGenManager.EnemySpawner[LevelToLoad-1].ToSpawnInLevel[0].Max = 0;
        } else {
            LevelGenManager.TheLevelGenManager.EnemySpawner[LevelToLoad-1].ToSpawnInLevel[0].Min = 6;
            LevelGenManager.TheLevelGenManager.EnemySpawner[LevelToLoad-1].ToSpawnInLevel[0].Max = 12;
        }

        if (PlayerLevel < 9) {
            LevelGenManager.TheLevelGenManager.EnemySpawner[LevelToLoad-1].ToSpawnInLevel[1].Min = 0;
            LevelGenManager.TheLevelGenManager.EnemySpawner[LevelToLoad-1].ToSpawnInLevel[1].Max = 0;
        } else {
            LevelGenManager.TheLevelGenManager.EnemySpawner[LevelToLoad-1].ToSpawnInLevel[1].Min = 2;
            LevelGenManager.TheLevelGenManager.EnemySpawner[LevelToLoad-1].ToSpawnInLevel[1].Max = 4;
        }
		

		levelGen.RebuildLevel();

		// Zones above 3 get no lighting switch.
		switch (CurrentZone) {
		case 0:
			LightingSceneAdjuster.TheLightingSceneAdjuster.StartSwitch(LightingSceneAdjuster.TheLightingSceneAdjuster.IcarusRenderSettings, 0);
			break;
		case 1:
			LightingSceneAdjuster.TheLightingSceneAdjuster.StartSwitch(LightingSceneAdjuster.TheLightingSceneAdjuster.CanyonRenderSettings, 0);
			break;
		case 2:
			LightingSceneAdjuster.TheLightingSceneAdjuster.StartSwitch(LightingSceneAdjuster.TheLightingSceneAdjuster.CaveRenderSettings, 0);
			break;
		case 3:
			LightingSceneAdjuster.TheLightingSceneAdjuster.StartSwitch(LightingSceneAdjuster.TheLightingSceneAdjuster.ComplexRenderSettings, 0);
			break;
		}
		SavedCurrentZone = CurrentZone;


		// LevelComplete removes itself from DoneGenerating, so each load runs it once.
		levelGen.DoneGenerating += LevelComplete;

    }
    /// <summary>
    /// Saves the player's pose and moves them to the MurderzoneSpawnPosition object, turning the
    /// camera to its yaw. It then starts the level timer, closes the menus, runs the wipe, pops a
    /// controller restriction and starts the Murderzone room.
    /// </summary>
    private void LevelComplete() {
        LevelGenManager.TheLevelGenManager.DoneGenerating -= LevelComplete;
        loadingLevel = false;

        StrafeMan_Controller.playerComponent.SavedPosition = StrafeMan_Controller.playerComponent.transform.position;
        StrafeMan_Controller.playerComponent.SavedRotation = StrafeMan_Controller.playerComponent.myCamera.transform.rotation;

        
		GameObject ses = GameObject.Find("MurderzoneSpawnPosition");
		StrafeMan_Controller.playerComponent.transform.position = ses.transform.position;
        StrafeMan_Controller.playerComponent.myCamera.resetInitialRotation();
		StrafeMan_Controller.playerComponent.myCamera.SetRotation(new Vector2(0, ses.transform.rotation.eulerAngles.y), true, true);

		MainMenuController.TheMainMenuController.enterGameSnap.TransitionTo(4);
		LevelGenManager.TheLevelGenManager.StartLevelTimer();

		// NeedsToReloadMainGame is false only during the ReturnToMainMenu call and is set back to
		// true right after it.
		LevelGenManager.NeedsToReloadMainGame = false;
        baseMenu.ReturnToMainMenu();
		LevelGenManager.NeedsToReloadMainGame = true;
        MainMenuController.TheMainMenuController.gameObject.SetActive(false);

        wipe.DoItInvisible(-1);

        ControllerMapManager.PopRestriction();

		if (StrafeMan_Controller.MurderzoneRoom != null) {
			StrafeMan_Controller.MurderzoneRoom.StartRoom();
		} else {
			Debug.Log("Big problems");
		}

    }
}
