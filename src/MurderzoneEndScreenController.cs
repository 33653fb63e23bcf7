/*
 * Builds the run summary screen shown on victory or when the player is dead. OnEnable fills in
 * stats from the player and the controller, hides the window and turns input off.
 * OnBloodWipeComplete starts a coroutine that slides the reveal bars apart and turns input back
 * on. OnContinueConfirm ends the run: it stops the music, restores the player, unloads the level
 * except the hub, grants experience and saves stats, and resets the player last. Self holds the
 * most recently enabled instance.
 */
using UnityEngine;
using System.Collections;

public class MurderzoneEndScreenController : BaseMenuController {

	[SerializeField]
	private GameObject BaseWindow;
	[SerializeField]
	private WipeMask WipeMaskUIEffect;
	[SerializeField]
	private FlickerTargets FlickerOnUIEffect;

	[SerializeField]
	private RectTransform TopRevealBar;
	[SerializeField]
	private RectTransform BottomRevealBar;
	[SerializeField]
	private float RevealSpeed = 1.0f;

	[SerializeField]
	private UnityEngine.UI.Text TimeStatText;
	[SerializeField]
	private UnityEngine.UI.Text KillsStatText;
	[SerializeField]
	private UnityEngine.UI.Text ScrapStatText;
	[SerializeField]
	private UnityEngine.UI.Text CreditsStatText;
	[SerializeField]
	private UnityEngine.UI.Text KilledByStatText;
	[SerializeField]
	private UnityEngine.UI.Text BloodSpilledStatText;
	[SerializeField]
	private Transform FireRateBar;
	[SerializeField]
	private Transform AccuracyBar;
	[SerializeField]
	private Transform AmmoBar;
	[SerializeField]
	private Transform DamageBar;
	[SerializeField]
	private UIStatsItemsController ItemsController;

	[SerializeField]
	private UnityEngine.UI.Text RoomNumber;
	/// <summary>
	/// Copied from the controller's CurrentRound when the screen opens; it indexes PyramidBlockers
	/// and VictoryLines.
	/// </summary>
	private int RoomsCleared;

	public UnityEngine.UI.Text VictoryText;
	public GameObject [] PyramidBlockers;
	public string [] VictoryLines;

	[SerializeField]
	private UnityEngine.UI.Text RoomsText;

	public GameObject DarkBackground;

	/// <summary>
	/// Non-empty only on victory, where it replaces the killer name.
	/// </summary>
	private string ForcedKillName = string.Empty;

	/// <summary>
	/// Run length in whole seconds. FillInInformation sets it and OnContinueConfirm reuses it; it
	/// keeps its old value when TimeStarted is negative.
	/// </summary>
	private int timeAlive;
	private float Blood;

	/// <summary>
	/// Reveal progress from 0 to 1 that drives the bar offsets.
	/// </summary>
	protected float normReveal;

	public bool SendingFromMurderzone;

	public static MurderzoneEndScreenController Self;

	void OnEnable()
	{
		Self = this;
		// Without a controller, only Self is set.
		if(MurderzoneController.TheMurderZoneController == null)
		{
			return;
		}
		if(MurderzoneController.TheMurderZoneController.WonMurderzone)
		{
			DarkBackground.SetActive(true);
			ForcedKillName = SmartLocalization.LanguageManager.Instance.GetTextValue ("0486");
		}
		else
		{
			ForcedKillName = string.Empty;
			// On a lost run with the player still alive, the screen is left unfilled and input
			// stays on.
			if(StrafeMan_Controller.playerComponent.GetComponent<HealthHandler>().health > 0)
			{
				return;
			}
		}
		// Input stays off until OnCompleteReveal turns it back on after the reveal.
		if(EventSystem != null)
		{
			EventSystem.enabled = false;
		}
		RoomsCleared = MurderzoneController.TheMurderZoneController.CurrentRound;
		BaseWindow.SetActive(false);
		TopRevealBar.gameObject.SetActive(false);
		BottomRevealBar.gameObject.SetActive(false);
		WipeMaskUIEffect.enabled = true;
		FillInInformation();
		vp_FPPlayerEventHandler eventHandler = StrafeMan_Controller.playerComponent.myEventHandler;
		SetupUpgradePips(FireRateBar, eventHandler.FireRateStat.Get ());
		SetupUpgradePips(AccuracyBar, eventHandler.AccuracyStat.Get ());
		SetupUpgradePips(AmmoBar, eventHandler.CapacityStat.Get ());
		SetupUpgradePips(DamageBar, eventHandler.DamageStat.Get ());
	}

	void SetupUpgradePips (Transform bar, int upgradePoints)
	{
		// Turns on the first upgradePoints children and turns off the rest. For example, 3 points
		// on a bar of 5 pips turns on children 0 to 2 and off 3 and 4. With 7 points all 5 light
		// up and the second loop does nothing.
		for(int i = 0; i < upgradePoints && i < bar.childCount; i++)
		{
			bar.GetChild (i).gameObject.SetActive (true);
		}
		for(int i = upgradePoints; i < bar.childCount; i++)
		{
			bar.GetChild (i).gameObject.SetActive (false);
		}
	}

	void FillInInformation()
	{
		Blood = StrafeMan_Controller.playerComponent.MurderzoneUIElements.actualBlood;
		// Turns on all ten blockers, then hides the first RoomsCleared of them. PyramidBlockers
		// therefore needs at least ten entries, and VictoryLines at least RoomsCleared plus one.
		for(int i=0; i<10; i++)
		{
			PyramidBlockers[i].SetActive(true);
		}
		for(int i=0; i<RoomsCleared; i++)
		{
			PyramidBlockers[i].SetActive(false);
		}
		VictoryText.text = SmartLocalization.LanguageManager.Instance.GetTextValue(VictoryLines[RoomsCleared]);

		StrafeMan_Controller StrafeStats = StrafeMan_Controller.playerComponent;

		if(MurderzoneController.TheMurderZoneController.TimeStarted >= 0)
		{
			// TimeEnded is stamped with the current time only while it is still 0, so a later fill
			// keeps the first end time.
			if(MurderzoneController.TheMurderZoneController.TimeEnded == 0)
			{
				MurderzoneController.TheMurderZoneController.TimeEnded = Time.time;
			}
			timeAlive = Mathf.RoundToInt(MurderzoneController.TheMurderZoneController.TimeEnded-MurderzoneController.TheMurderZoneController.TimeStarted);
			// Splits the seconds into parts. For example, 3725 gives 1 hour, 2 minutes and 5
			// seconds, shown as 1:02:05. A value of 125 gives 02:05, with no hour part.
			int Hours = timeAlive/3600;
			int remaining = timeAlive - (Hours*3600);
			int Minutes = remaining/60;
			remaining = remaining - (Minutes*60);
			int Seconds = remaining;
			string TimeString = string.Empty;
			if(Hours > 0)
			{
				TimeString = TimeString+Hours+":";
			}
			TimeString = TimeString+Minutes.ToString("00")+":";
			TimeString = TimeString+Seconds.ToString("00");
			TimeStatText.text = TimeString;
		}
		else
		{
			TimeStatText.text = "00:00";
		}

		KillsStatText.text = StrafeStats.myEventHandler.TotalKills.Get().ToString();
		ScrapStatText.text = StrafeStats.myEventHandler.TotalScrap.Get().ToString();
		CreditsStatText.text = StrafeStats.myEventHandler.GetItemCount.Send("Credit").ToString();
		// On victory the forced name is shown instead of the killer; either text is upper-cased.
		KilledByStatText.text = ((ForcedKillName==string.Empty)?GetKillerText().ToUpper():ForcedKillName.ToUpper());
		BloodSpilledStatText.text = Blood+" "+SmartLocalization.LanguageManager.Instance.GetTextValue("0609");
		RoomNumber.text = RoomsCleared.ToString();
		// One localized key is used for exactly one room and another for every other count, zero
		// included.
		if(RoomsCleared == 1)
		{
			RoomsText.text = SmartLocalization.LanguageManager.Instance.GetTextValue ("0485");
		}
		else
		{
			RoomsText.text = SmartLocalization.LanguageManager.Instance.GetTextValue ("0484");
		}
	}

	string GetKillerText()
	{
		HealthHandler HY = StrafeMan_Controller.playerComponent.GetComponent<HealthHandler>();
		// Falls back to EXPLOSION when the health handler recorded no killer text.
		if(HY.StatsDescKiller != null)
		{
			return HY.StatsDescKiller;
		}
		else
		{
			return "EXPLOSION";
		}
	}

	public void OnBloodWipeComplete()
	{
		// Resetting progress makes the bars start from closed each time this runs.
		normReveal = 0f;
		StartCoroutine(BarsReveal());
	}

	public void OnFlickerOnComplete()
	{
		OnCompleteReveal();
	}

	public void OnCompleteReveal()
	{
		EventSystem.enabled = true;
	}

	IEnumerator BarsReveal()
	{
		TopRevealBar.gameObject.SetActive(true);
		BottomRevealBar.gameObject.SetActive(true);
		BaseWindow.SetActive(true);
		yield return new WaitForEndOfFrame();

		// Unscaled time keeps the bars moving while Time.timeScale is 0. Clamp01 lands the value
		// exactly on 1, which ends the loop; RevealSpeed 1 takes about one second, and 2 takes
		// about half that. Each bar moves outward by its own height times the progress, the top
		// one up and the bottom one down.
		while(normReveal != 1f)
		{
			normReveal = Mathf.Clamp01(normReveal + Time.unscaledDeltaTime * RevealSpeed);

			Vector2 topPos = TopRevealBar.anchoredPosition;
			topPos.y = normReveal*TopRevealBar.sizeDelta.y;
			TopRevealBar.anchoredPosition = topPos;

			Vector2 bottomPos = BottomRevealBar.anchoredPosition;
			bottomPos.y = -normReveal*BottomRevealBar.sizeDelta.y;
			BottomRevealBar.anchoredPosition = bottomPos;

			yield return new WaitForEndOfFrame();
		}

		OnCompleteReveal();
	}

	public void OnContinueConfirm()
	{
		// The music callbacks are detached first, so none of them is still attached when StopAll
		// runs.
		MusicController.TheMusicController.myAudioEnded = null;
		MusicController.TheMusicController.myAudioStop = null;
		MusicController.TheMusicController.myAudioSwitchedToLoop = null;
		MusicController.TheMusicController.myAudioLooped = null;
		MusicController.TheMusicController.StopAll();

		// The player goes back to its saved position and faces its saved yaw, with the camera's
		// initial rotation reset.
		StrafeMan_Controller.playerComponent.transform.position = StrafeMan_Controller.playerComponent.SavedPosition;
		StrafeMan_Controller.playerComponent.myCamera.resetInitialRotation();
		StrafeMan_Controller.playerComponent.myCamera.SetRotation(new Vector2(0f, StrafeMan_Controller.playerComponent.SavedRotation.eulerAngles.y), true, true);
		// The flag is true only for the duration of the OnDOSConfirm call, so code run inside that
		// call can tell the request came from this screen.
		SendingFromMurderzone = true;
		MainMenuController.TheMainMenuController.gameObject.SetActive(false);
		MainMenuController.TheMainMenuController.OnDOSConfirm();
		SendingFromMurderzone = false;

		// The Hub object's box collider bounds are registered before the unload, as the region
		// kept when the level is unloaded for teleport.
		LevelGenManager.ForceStayWhenUnloadingBounds = GameObject.Find("Hub").transform.GetComponent<BoxCollider>().bounds;
		LevelGenManager.TheLevelGenManager.UnloadLevelForTeleport(true);
		LevelGenManager.TheLevelGenManager.ResetPool();

		// Uses Blood and timeAlive as captured when the screen was filled; timeAlive here is the
		// whole run length in seconds.
		MurderZoneMenuController.Self.StartCoroutine(MurderZoneMenuController.Self.AddEXP(Blood));

		// ResetPlayer runs after every read of the player's round, kills and blood here.
		MurderZoneMenuController.Self.SaveStatsData(MurderzoneController.TheMurderZoneController.CurrentRound, StrafeMan_Controller.playerComponent.myEventHandler.TotalKills.Get(), timeAlive, StrafeMan_Controller.playerComponent.MurderzoneUIElements.actualBlood);
		StrafeMan_Controller.playerComponent.ResetPlayer();
	}
}
