/*
 * Shows the speedzone results screen: the player's own times, attempt count, global rank and three
 * five-row leaderboards. FinishRun records a finished run into the per-gun stats and the save
 * data. It then refreshes the screen twice: at once with SetUIElements, and again when the
 * UpdateLeaderboard coroutine has downloaded fresh scores. UpdateLeaderboard fills
 * SpeedZoneMenuController.BoardInfoSets with one list per entry in TypesToRequest, and
 * SetUIElements reads those lists, so the rows keep their earlier content until the download ends.
 * GunUsedInRunData selects which gun's stats, rank board and sprite are used.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using Steamworks;
using SmartLocalization;
using System.Linq;
using static STRAFE_Leaderboard;
using System;


public class SpeedzoneLeaderboardController : MonoBehaviour {

	private bool HasRunYet;
	
	/// <summary>
	/// Uploads the players times, changes HasRunYet to true, and increases the lifetime attempt number.
	/// </summary>
	/// <param name="uploadToScoreboard">Whether the run's time is saved and uploaded.</param>
	public void FinishRun(bool uploadToScoreboard)
	{
		AchievementManager.UnlockAchievement(AchievementManager.AchievementId.SPEED_DEMON);
		
		// Stats are chosen by GunUsedInRunData, not by the player's PrimaryWeapon, which the
		// counters below use.
		Stats = OnlineData.data.GetCurretSpeedzoneStats(GunUsedInRunData);

		// Counted for every finished run, whether or not it is uploaded.
		Stats.attempts++;

		if(uploadToScoreboard)
		{
			// The previous run's time moves to lastTime before currentRunTime takes this run's
			// timer, so SetUIElements can show the difference between the two.
			Stats.lastTime = Stats.currentRunTime;

			Stats.currentRunTime = TempSpeedZone.SpeedzoneControl.PlayTimer;
		}

		// These thresholds apply only when uploadToScoreboard has stored this run's timer in
		// currentRunTime.
		if (uploadToScoreboard && Stats.currentRunTime < 300)
		{
			AchievementManager.UnlockAchievement(AchievementManager.AchievementId.SUB_5);
		}

		if(uploadToScoreboard && Stats.currentRunTime < 180)
		{
			AchievementManager.UnlockAchievement(AchievementManager.AchievementId.SUB_3);
		}

		if(uploadToScoreboard)
			OnlineData.data.SaveRunData(Stats, GunUsedInRunData);
		
		// The coroutine yields before doing any leaderboard work, so the SetUIElements call below
		// still uses the old board lists. The coroutine refreshes the screen again once its
		// downloads finish. Its default argument clears the local leaderboard data first.
		StartCoroutine(UpdateLeaderboard());

		if(uploadToScoreboard)
			SpeedTimeData = TempSpeedZone.SpeedzoneControl.PlayTimer;

		HasRunYet = true;
		
		SetUIElements();

        // Each weapon counter that reaches 5 unlocks its achievement, and the unlock call is
        // repeated on every later run with that weapon.
        if(StrafeMan_Controller.playerComponent.PrimaryWeapon == StrafeMan_Controller.primaryGun.Shotgun)
        {
            STRAFESave.GetCachedSave().SpeedzoneRunsShotgun += 1;
            
            if(STRAFESave.GetCachedSave().SpeedzoneRunsShotgun >= 5)
            {
                AchievementManager.UnlockAchievement(AchievementManager.AchievementId.BLAZE_AND_BLAST);
            }
        }

        if(StrafeMan_Controller.playerComponent.PrimaryWeapon == StrafeMan_Controller.primaryGun.Machinegun)
        {
            STRAFESave.GetCachedSave().SpeedzoneRunsMachinegun += 1;
            
            if(STRAFESave.GetCachedSave().SpeedzoneRunsMachinegun >= 5)
            {
                AchievementManager.UnlockAchievement(AchievementManager.AchievementId.HIT_AND_RUN);
            }
        }

        if(StrafeMan_Controller.playerComponent.PrimaryWeapon == StrafeMan_Controller.primaryGun.Railgun)
        {
            STRAFESave.GetCachedSave().SpeedzoneRunsRailgun += 1;
            
            if(STRAFESave.GetCachedSave().SpeedzoneRunsRailgun >= 5)
            {
                AchievementManager.UnlockAchievement(AchievementManager.AchievementId.SHOOT_AND_SCOOT);
            }
        }
        
        // A single save is written after all three counters are updated.
        STRAFESave.SaveCachedSave();
	}
	
	public void ResetGameplayStats()
	{
		StrafeMan_Controller.playerComponent.myEventHandler.KillsThisLevel.Set(0);
		StrafeMan_Controller.playerComponent.myEventHandler.CurrentLevelHeadshots.Set(0);
		StrafeMan_Controller.playerComponent.myEventHandler.HitsThisLevel.Set(0);
		StrafeMan_Controller.playerComponent.myEventHandler.BulletsShotThisLevel.Set(0);
		BloodMapUtil._GallonsOfBloodSpilled = 0;
	}
	
	/// <summary>
	/// Updates the next to player names, your time, your attempt number, and whatever stats get selected.
	/// </summary>
	public void SetUIElements()
	{
		// Read again on every call, so the refresh at the end of UpdateLeaderboard shows the stats
		// saved by FinishRun.
		Stats = OnlineData.data.GetCurretSpeedzoneStats(GunUsedInRunData);
		
		AttemptsData = Stats.attempts;

		// Key 0469 is the fallback text used across this screen. With fewer than two attempts
		// there is no earlier run to compare against.
		PreviousTime.text = (Stats.attempts < 2) ? LanguageManager.Instance.GetTextValue("0469") : Stats.lastTime.GetMinutes();
		BestTime.text = Stats.bestTime.GetMinutes();
		// Current minus last, so a faster run gives a negative value: 170 s after 185 s gives -15.
		ImprovedTime.text = (Stats.attempts < 2) ? LanguageManager.Instance.GetTextValue("0469") : (Stats.currentRunTime - Stats.lastTime).GetMinutes();
		// -1, set in Start, and 0 both count as no recorded time.
		Speed.text = ((SpeedTimeData == -1) || (SpeedTimeData == 0f)) ? LanguageManager.Instance.GetTextValue("0469") : SpeedTimeData.GetMinutes();
		GunImage.sprite = GunSprites[GunUsedInRunData];

        // Each gun index has its own rank board. An index that matches none of the three leaves
        // Rank.text as it was.
        if(GunUsedInRunData == (int)StrafeMan_Controller.primaryGun.Shotgun)
        {
            Rank.text = STRAFE_Leaderboard.TheLeaderboardController.GetPlayerGlobalRank(
                                                                                        int.Parse(OnlineData.data.WeeklySeed(0)),
                                                                                        STRAFE_Leaderboard.LeaderboardTypes.SPEEDZONEShOTGUN
                                                                                       ).ToString("n0",
																									 SettingsController.NumberFormatting
                                                                                                 );
        }
        
        if(GunUsedInRunData == (int)StrafeMan_Controller.primaryGun.Machinegun)
        {
            Rank.text = STRAFE_Leaderboard.TheLeaderboardController.GetPlayerGlobalRank(
                                                                                           int.Parse(OnlineData.data.WeeklySeed(0)),
                                                                                           STRAFE_Leaderboard.LeaderboardTypes.SPEEDZONEMACHINEGUN
                                                                                       ).ToString("n0",
																									 SettingsController.NumberFormatting
                                                                                                 );
        }
        
        if(GunUsedInRunData == (int)StrafeMan_Controller.primaryGun.Railgun)
        {
            Rank.text = STRAFE_Leaderboard.TheLeaderboardController.GetPlayerGlobalRank(
                                                                                        int.Parse(OnlineData.data.WeeklySeed(0)),
                                                                                        STRAFE_Leaderboard.LeaderboardTypes.SPEEDZONERAILGUN
                                                                                       ).ToString("n0",
																									 SettingsController.NumberFormatting
                                                                                                 );
        }

		// A formatted rank of "-1" is treated as no rank and replaced by the fallback text.
		if(Rank.text == "-1")
		{
			Rank.text = LanguageManager.Instance.GetTextValue("0469");
		}
		
		// BoardInfoSets[i] fills rows 5*i to 5*i+4 of the name and time texts, so both arrays need
		// 15 entries. A set with fewer than five entries blanks only the current row and stops.
		// UpdateLeaderboard pads every set it fills to five entries, so this affects only sets it
		// has not yet filled.
		for(int p1 = 0; p1 < 5; p1++)
        {
	        if(SpeedZoneMenuController.BoardInfoSets[0].Count < 5)
	        {
	            boardNamesTexts[p1].text = string.Empty;
	            boardTimesTexts[p1].text = string.Empty;
	                
	            break;
	        }
	            
	        boardNamesTexts[p1].text = SpeedZoneMenuController.BoardInfoSets[0][p1].name.ToUpper();
	            
	        // Padding entries have time 0, so their time text is left empty.
	        if(SpeedZoneMenuController.BoardInfoSets[0][p1].time == 0){boardTimesTexts[p1].text = string.Empty;}
	        else
	        boardTimesTexts[p1].text = SpeedZoneMenuController.BoardInfoSets[0][p1].time.GetMinutes();
        }
        
        for(int p2 = 5; p2 < 10; p2++)
        {
	        if(SpeedZoneMenuController.BoardInfoSets[1].Count < 5)
	        {
	            boardNamesTexts[p2].text = string.Empty;
	            boardTimesTexts[p2].text = string.Empty;
	                
	            break;
	        }
	        
	        boardNamesTexts[p2].text = SpeedZoneMenuController.BoardInfoSets[1][p2 - 5].name.ToUpper();
	            
	        if(SpeedZoneMenuController.BoardInfoSets[1][p2 - 5].time == 0){boardTimesTexts[p2].text = string.Empty;}
	        else
	        boardTimesTexts[p2].text = SpeedZoneMenuController.BoardInfoSets[1][p2 -5].time.GetMinutes();
        }
        
        for(int p3 = 10; p3 < 15; p3++)
        {
			if(SpeedZoneMenuController.BoardInfoSets[2].Count < 5)
	        {
	            boardNamesTexts[p3].text = string.Empty;
	            boardTimesTexts[p3].text = string.Empty;
	                
	            break;
	        }
	        
	        boardNamesTexts[p3].text = SpeedZoneMenuController.BoardInfoSets[2][p3 - 10].name.ToUpper();
	            
	        if(SpeedZoneMenuController.BoardInfoSets[2][p3 - 10].time == 0){boardTimesTexts[p3].text = string.Empty;}
	        else
	        boardTimesTexts[p3].text = SpeedZoneMenuController.BoardInfoSets[2][p3 -10].time.GetMinutes();
        }
      
      	AttemptsText.text = AttemptsData.ToString();
      	
      	// The Attempts object is itself the first tally mark. It is hidden when there are no
      	// attempts, and the clones below add the rest.
      	Image attemptsImage = Attempts.GetComponent<Image>();
      	
      	if(AttemptsData > 0)
      	{
      		attemptsImage.enabled = true;
      	}
      	else
      	{
      		attemptsImage.enabled = false;
      	}
      	
      	float currentGap = 0f;
      	float currentBigGap = 0f;
      	
      	// Old clones are destroyed first, because this method runs again after each leaderboard
      	// download.
      	for(int x = 0; x < AttemptsTallys.Count; x++)
      	{
      		Destroy(AttemptsTallys[x]);
      	}
      	
      	AttemptsTallys.Clear();
      	
      	// Starting at 1 counts the template as a mark, so min(AttemptsData, 80) marks appear in
      	// total. For example, 12 attempts give the template plus 11 clones.
      	for(int x = 1; x < Mathf.Min(AttemptsData, 80); x++)
      	{
      		GameObject tally = Instantiate(Attempts, Vector3.zero, Quaternion.identity) as GameObject;
      		
      		AttemptsTallys.Add(tally);
      		
      		// Marks stack along local y in columns of 40. Each mark adds AttemptsGap, but every
      		// tenth mark adds AttemptsBigGap instead. Every fortieth mark returns y to the
      		// template's row and shifts x by AttemptsVertGap. For x = 10 the y offset is 9 *
      		// AttemptsGap + AttemptsBigGap.
      		if(x != 0 && (x % 40 == 0))
      		{
      			currentGap = 0f;
      			currentBigGap += AttemptsVertGap;
      		}
      		else if(x != 0 && (x % 10 == 0))
      		{
      			currentGap += AttemptsBigGap;
      		}
      		else
      		{
      			currentGap += AttemptsGap;
      		}
      		
      		// The clone shares the template's parent, so the offsets can be added to the
      		// template's local position.
      		tally.transform.parent = Attempts.transform.parent;
      		tally.transform.localPosition = new Vector3(Attempts.transform.localPosition.x + currentBigGap, Attempts.transform.localPosition.y + currentGap, Attempts.transform.localPosition.z);
      		tally.transform.localRotation = Attempts.transform.localRotation;
      		tally.transform.localScale = Attempts.transform.localScale;
      	}
      	
      	#region Selecting Top Player
      	// Only rows that received a name are candidates. When every row is blank, the top-player
      	// text and quote keep their previous content.
      	List<Text> textValid = boardNamesTexts.Where(n => n.text.Length > 0).ToList();
      	
      	if(textValid != null && textValid.Count > 0)
      	{
      		TopPlayer.text = textValid.GetSeededRandom(UnityEngine.Random.value).text;
	      	
	      	List<string> textTags = new List<string>();
	      	
	      	// Builds the 24 keys 0535 to 0558, and one of them is picked at random for the quote.
	      	for(int x = 35; x < 59; x++)
	      	{
	      		textTags.Add("05" + x);
	      	}
	      	
	      	TopPlayerQuote.text = LanguageManager.Instance.GetTextValue(textTags.RandomObject());
	      	
	      	// A name narrower than 280 pulls the quote left by the unused width: a 200-wide name
	      	// moves it 80 left of its starting position. Names 280 or wider cause no shift.
	      	float negOffset = 280f - Mathf.Min(TopPlayer.preferredWidth, 280f);
	      	
	      	TopPlayerQuote.transform.localPosition = new Vector3(initialQuoteOffset.x - negOffset, initialQuoteOffset.y, initialQuoteOffset.z);
	    }
      	#endregion
	}
	
	public Text PreviousTime;
	public Text BestTime;
	public Text ImprovedTime;
	public Text Speed;
	public Image GunImage;
	public Sprite[] GunSprites;
	public Text Rank;
	
	public Text[] boardNamesTexts;
	public Text[] boardTimesTexts;
	
	public GameObject Attempts;
	public List<GameObject> AttemptsTallys = new List<GameObject>();
	public float AttemptsGap;
	public float AttemptsBigGap;
	public float AttemptsVertGap;
	
	public GameObject AttemptsBackground;
	public Text AttemptsText;
	
	public Text TopPlayer;
	public Text TopPlayerQuote;
	/// <summary>
	/// Captured in Start, so every call places the quote from the same origin instead of adding
	/// shifts on top of one another.
	/// </summary>
	protected Vector3 initialQuoteOffset;
	
	/// <summary>
	/// Start sets this to -1, meaning no run time yet. FinishRun sets it to the run timer when it
	/// uploads.
	/// </summary>
	public float SpeedTimeData;
	/// <summary>
	/// Index into GunSprites and the per-gun stats. It is also compared with the primaryGun values
	/// to pick the rank board.
	/// </summary>
	public int GunUsedInRunData;
	public int AttemptsData;
	
	OnlineData.SpeedzoneLeaderboard Leaderboard;
	OnlineData.SpeedzoneStats Stats;
	
	/// <summary>
	/// Downloads global and personal scores for each of the three TypesToRequest boards, copies the
	/// global entries into BoardInfoSets[i], and refreshes the UI once at the end.
	/// </summary>
	private IEnumerator UpdateLeaderboard(bool DeleteLeaderBoard = true)
	{
		int oldGun = GunUsedInRunData;
		
		yield return new WaitForFixedUpdate();
		
		int Seed = int.Parse(OnlineData.data.WeeklySeed(0));
		
		if(DeleteLeaderBoard)
		{
			TheLeaderboardController.ClearLocalLeaderboardData();
		}
		for(int i = 0; i < 3; i++)
		{
			FoundLeaderboardData LB = TheLeaderboardController.GetLeaderboardObject(Seed, SpeedZoneMenuController.TypesToRequest[i]);

			// Requests are held back while a score upload is in progress, so they are sent only
			// after it ends.
			while(TheLeaderboardController.ScoreUploading)
			{
				yield return new WaitForEndOfFrame();
			}
			
			TheLeaderboardController.StartRequestingLeaderboard(Seed, SpeedZoneMenuController.TypesToRequest[i], leaderboardRequestType.GLOBAL);
			TheLeaderboardController.StartRequestingLeaderboard(Seed, SpeedZoneMenuController.TypesToRequest[i], leaderboardRequestType.PERSONAL);

			// Both loops poll once per frame until the handle is non-zero. They fetch the object
			// again on each pass so they see it once the download fills it in.
			while(LB.DownloadedScoresGlobal.m_hSteamLeaderboard.m_SteamLeaderboard == 0)
			{
				LB = TheLeaderboardController.GetLeaderboardObject(Seed, SpeedZoneMenuController.TypesToRequest[i]);
				yield return new WaitForEndOfFrame();
			}
			while(LB.DownloadedScoresPersonal.m_hSteamLeaderboard.m_SteamLeaderboard == 0)
			{
				LB = TheLeaderboardController.GetLeaderboardObject(Seed, SpeedZoneMenuController.TypesToRequest[i]);
				yield return new WaitForEndOfFrame();
			}

			SpeedZoneMenuController.BoardInfoSets[i].Clear();

			for(int j = 0; j < LB.DownloadedScoresGlobal.m_cEntryCount; j++)
			{
				LeaderboardEntry_t SpeedscoreEntry;
				// No detail values are requested, so an empty array and a count of 0 are passed.
				int[] test = new int[0];
				SteamUserStats.GetDownloadedLeaderboardEntry(LB.DownloadedScoresGlobal.m_hSteamLeaderboardEntries, j, out SpeedscoreEntry, test, 0);

				// Entries with a zero Steam ID are skipped. Names come from FoundUsers, keyed by
				// that ID.
				if(SpeedscoreEntry.m_steamIDUser.m_SteamID != 0)
				{
					OnlineData.BoardInfo Info = new OnlineData.BoardInfo();
					Info.name = TheLeaderboardController.FoundUsers[SpeedscoreEntry.m_steamIDUser.m_SteamID];
					// Scores are stored in milliseconds; dividing by 1000f keeps the fraction,
					// so 65432 becomes 65.432 s.
					Info.time = SpeedscoreEntry.m_nScore/1000f;

					SpeedZoneMenuController.BoardInfoSets[i].Add(Info);
				}
			}
			
			// Pads the set to five rows with a blank name and time 0, which SetUIElements shows as
			// empty rows.
			while(SpeedZoneMenuController.BoardInfoSets[i].Count < 5)
			{
				SpeedZoneMenuController.BoardInfoSets[i].Add(new OnlineData.BoardInfo(string.Empty, 0f));
			}
		}
		
		SetUIElements();
	}

	// Use this for initialization
	void Start ()
	{
		// Passing false keeps the local leaderboard data, unlike the call in FinishRun. The
		// coroutine runs here only up to its first yield, so the lines below finish before it can
		// call SetUIElements.
		StartCoroutine(UpdateLeaderboard(false));

		initialQuoteOffset = TopPlayerQuote.transform.localPosition;

		SpeedTimeData = -1f;
	}
}
