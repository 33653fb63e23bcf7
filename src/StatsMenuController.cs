/*
 * Fills the lifetime and last-run stats screen from the cached save and online data each time the
 * menu is enabled. While the menu is open, the bloom on the full-options UI camera is lowered to
 * 0.5, and OnDisable sets it back to 0.8. Localization key 0469 is the fallback text wherever a
 * value is missing.
 */
using UnityEngine;
using UnityEngine.UI;
using SmartLocalization;
using GUI_Objects;

public class StatsMenuController : SubFullOptionsMenuController {

	public Text LivesTakenText;
	public Text PlaysText;
	public Text DeathsText;
	public Text WinsText;
	public Text TotalScrapText;

	public Text EnemiesKilledText;
	public Text BloodSpilledText;
	public Text HeadshotsText;
	public Text SecretsFoundText;

	public Text FavoriteGunText;

	public Text LastLevelText;
	public Text LastTimeText;
	public Text LastWeaponText;
	public Text LastCreditsText;
	public Text LastScrapText;
	public Text LastKilledByText;

	public Text HighestLoopText;
	public Text HighestLoopAmount;

	public Image[] Items;

	private UnityStandardAssets.ImageEffects.Bloom cameraBloom;

	void OnEnable()
	{
		GameObject Camera = GameObject.Find("FullOptionsUICamera(Clone)");

		// The bloom component is looked up by camera name once and then cached. If the camera is
		// not found, the bloom step is skipped.
		if(cameraBloom == null && Camera != null)
		{
			cameraBloom = Camera.GetComponent<UnityStandardAssets.ImageEffects.Bloom>();
		}

		if(cameraBloom != null)
		{
			cameraBloom.bloomIntensity = 0.5f;
		}


		STRAFESave Save = STRAFESave.GetCachedSave();

		// These texts are shown only once a loop has been reached. When the value is 0, their
		// enabled state is left as it was.
		if(Save.highestLoop > 0)
		{
			HighestLoopText.enabled = true;
			HighestLoopAmount.enabled = true;
			HighestLoopAmount.text = Save.highestLoop.ToString();
		}
		
		long KillCount = OnlineData.data.TotalPlayersKilled();

		// -666 is a sentinel returned in place of a count, and it is shown as a fixed label.
		if ( KillCount == -666 ) //The Unworthy Cheevo
		{
			LivesTakenText.text = "THE UNWORTHY";
		}
		else
		{
			LivesTakenText.text = KillCount.ToString("n0", SettingsController.NumberFormatting);
		}

		PlaysText.text = Save.TotalPlays.ToString("n0", SettingsController.NumberFormatting);
		DeathsText.text = Save.totalDeaths.ToString("n0", SettingsController.NumberFormatting);
		WinsText.text = Save.TotalWins.ToString("n0", SettingsController.NumberFormatting);
		TotalScrapText.text = Save.TotalScrap.ToString("n0", SettingsController.NumberFormatting);

		EnemiesKilledText.text = Save.EnemiesKilled.ToString("n0", SettingsController.NumberFormatting);
		BloodSpilledText.text = Save.BloodSpilled.ToString("n0", SettingsController.NumberFormatting) + " " + LanguageManager.Instance.GetTextValue("0609");
		HeadshotsText.text = Save.TotalHeadshots.ToString("n0", SettingsController.NumberFormatting);
		SecretsFoundText.text = Save.SecretsFound.ToString("n0", SettingsController.NumberFormatting);

		// Ties go to the lower index. The keys match the last-weapon branch below: index 0 shares
		// 0150 with MACHINEGUN, index 1 shares 0149 with SHOTGUN, and any other index gets 0151. A
		// maximum of zero means no gun usage is recorded.
		float mostUsed = Mathf.Max(Save.GunUsage);

		if(mostUsed == 0f)
		{
			FavoriteGunText.text = LanguageManager.Instance.GetTextValue("0469");
		}
		else if(mostUsed == Save.GunUsage[0])
		{
			FavoriteGunText.text = LanguageManager.Instance.GetTextValue("0150");
		}
		else if(mostUsed == Save.GunUsage[1])
		{
			FavoriteGunText.text = LanguageManager.Instance.GetTextValue("0149");
		}
		else
		{
			FavoriteGunText.text = LanguageManager.Instance.GetTextValue("0151");
		}

		if(Save.LastLevel != string.Empty)	{LastLevelText.text = Save.LastLevel;}
		else								{LastLevelText.text = LanguageManager.Instance.GetTextValue("0469");}
		
		LastTimeText.text = Save.LastTime.GetMinutes(false, -1f, true);

		// The saved name is compared in upper case, so any casing of it matches.
		if(Save.LastWeapon.ToUpper() == "MACHINEGUN")
		{
			LastWeaponText.text = LanguageManager.Instance.GetTextValue("0150");
		}
		else if(Save.LastWeapon.ToUpper() == "SHOTGUN")
		{
			LastWeaponText.text = LanguageManager.Instance.GetTextValue("0149");
		}
		else if(Save.LastWeapon.ToUpper() == "RAILGUN")
		{
			LastWeaponText.text = LanguageManager.Instance.GetTextValue("0151");
		}
		else
		{
			LastWeaponText.text = LanguageManager.Instance.GetTextValue("0469");
		}

		LastCreditsText.text = Save.LastCredits.ToString("n0", SettingsController.NumberFormatting);
		LastScrapText.text = Save.LastScrap.ToString("n0", SettingsController.NumberFormatting);

		if(Save.LastKilledBy != string.Empty)	{LastKilledByText.text = Save.LastKilledBy.ToUpper();}
		else									{LastKilledByText.text = LanguageManager.Instance.GetTextValue("0469");}

		// Every slot is hidden first, then one slot is shown per last-run item, so Items needs at
		// least as many slots as LastRunItems has entries.
		for(int x = 0; x < Items.Length; x++)
		{
			Items[x].gameObject.SetActive(false);
		}

		for(int x = 0; x < Save.LastRunItems.Count; x++)
		{
			Items[x].gameObject.SetActive(true);

			// Each item id indexes the shared icon table to get its stats-screen sprite.
			Items[x].sprite = StrafeMan_Controller.icons.items[Save.LastRunItems[x]].statsScreenSprite;
		}
	}

	void OnDisable()
	{
		if(cameraBloom != null)
		{
			// Restores the intensity lowered in OnEnable.
			cameraBloom.bloomIntensity = 0.8f;
		}
	}
}
