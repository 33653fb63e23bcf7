/*
 * Builds and runs the end-of-run stats screen, from the numbers shown to what the player does
 * next. When the component is enabled, it works out the run's unlock XP from scrap, hides the
 * progress UI, fills the stat texts, builds a death blurb from those texts, and lights the zone
 * and upgrade pips. A blood-wipe callback then does one of four things: it spends a life on a
 * quick save reload, restarts the speed zone in place, plays the XP fill coroutine, or goes
 * straight to the bar reveal. The reveal re-enables the event system and saves settings. XPGained,
 * the cached save in sv, and normReveal are shared across these steps, so OnEnable must run before
 * UnlockablesSequence.
 */
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using DG.Tweening;

public class StatsScreenMenuController : BaseMenuController
{
    //Balance
    private const float UnlockableScrapMultiplier = 50f;

    //Unlocking related
    public float[] UnlockableXPGoals;
    public Image ProgressBar;
    public Image ProgressContainer;
    public Text ProgressText;
    public Text ProgressAmountText;
    public Image ProgressBarAnimation;
    public Image PerkIcon;
    public Text PerkText;
    public Text PerkUnlockedText;
    public Sprite[] PerkUnlockAnimation;
    public Sprite[] PerkIcons;
    /// <summary>
    /// XP from this run that has not yet gone into the bar. The fill loop takes from it, and
    /// whatever is left after a goal is reached carries into the next pass of UnlockablesSequence.
    /// </summary>
    private float XPGained;
    public AudioClip FillingSFX;
    public AudioClip EndFilling;
    public AudioClip CoinGained;
    /// <summary>
    /// Set from the cached save in OnEnable. The fill coroutine changes UnlockableXP,
    /// TotalCoinzAcquired and CurrentCoinz on this object in place, then saves it.
    /// </summary>
    private STRAFESave sv;

    [SerializeField] private GameObject BaseWindow;

    [SerializeField] private WipeMask WipeMaskUIEffect;
    [SerializeField] private FlickerTargets FlickerOnUIEffect;
    [SerializeField] private RectTransform TopRevealBar;
    [SerializeField] private RectTransform BottomRevealBar;
    [SerializeField] private float RevealSpeed = 1.0f;
	[SerializeField] private int PixelSnap;

    //-------------------------- CHECK STATS --------------------
    [SerializeField] private Text[] ZoneHeaderTexts;
    /// <summary>
    /// One group per zone index. Each group's children are level pips, and child 0 of each pip is
    /// the marker shown on the current level.
    /// </summary>
    [SerializeField] private Transform[] ZoneLevelPipGroups;
    [SerializeField] private Text TimeStatText;
    [SerializeField] private Text KillsStatText;
    [SerializeField] private Text ScrapStatText;
    [SerializeField] private Text CreditsStatText;
    [SerializeField] private Text KilledByStatText;
    [SerializeField] private Text BloodSpilledStatText;
    [SerializeField] private Text TotalDeathsStatText;
    [SerializeField] private Text LoopStatText;
    [SerializeField] private Transform FireRateBar;
    [SerializeField] private Transform AccuracyBar;
    [SerializeField] private Transform AmmoBar;
    [SerializeField] private Transform DamageBar;
    [SerializeField] private UIStatsItemsController ItemsController;
    [SerializeField] private Text AdlibbedDeathDescriptionText;

    //-------------------------- ADLIB --------------------------
    private string[] SuicideTexts = new string[] { "0303", "0308", "0314", "0320" };
    /// <summary>
    /// Four rows, one per zone index. Each holds localization keys passed to GetTextValue when the
    /// language is not English. The column is picked at random from the first LocDeathOpts[row]
    /// entries.
    /// </summary>
    private string[,] LocDeathTexts = new string[,]
    {
	    { "0298", "0299", "0300", "0301", "0302" },
	    { "0304", "0305", "0306", "0307", "9999" },
	    { "0309", "0310", "0311", "0312", "0313" },
	    { "0315", "0316", "0317", "0318", "0319" }
    };
    /// <summary>
    /// Random.Range with int arguments excludes its upper bound. So a value of 4 picks columns 0 to
    /// 3, and 3 picks columns 0 to 2.
    /// </summary>
    private int[] LocDeathOpts = new int[] { 4, 3, 4, 4 };

    /// <summary>
    /// Rows are zone indexes. Column 6 is used only for suicides, and the other columns are picked
    /// at random in AdlibDeathDescription. Placeholders: {0} is the time text, {1} the killer, {2}
    /// the kill count and {3} the gallons of blood.
    /// </summary>
    private string[,] EnglishDeathTexts = new string[,]
    {
        {
            "You fought for your life for {0} before {1} did you a favor and ended it. You returned the favor to {2} of them, painting Icarus with {3} gallons of their blood.",
            "Outer space was bad news for your insides, spilling them all over Icarus alongside {3} gallons of your enemies’ blood. You mutilated {2} of them, but {1} blended your organs into a death smoothie just {0} into your journey.",
            "You spilled {3} gallons of blood at the start of your quest back home, but you were gutted in Icarus by {1} only {0} into your journey. At least you took {2} of those bastards down to hell with you.",
            "Your life was sacrificed to the darkness of deep space by {1}, but at least it was over in {0}. You killed {2} of those monsters along the way and spilled {3} gallons of their blood all over Icarus.",
            "Your weak skills failed you just {0} into your aborted shooting spree. {1} claimed your life inside Icarus, avenging his {2} dead friends and the {3} gallons of their blood you spilled.",
            "You survived a whopping {0} in Icarus before being quickly disposed of by {1}. You have {2} corpses and {3} gallons of blood to show for your lack of effort.",
            "You cut your hopeless run short by killing yourself inside Icarus after just {0}. You only spilled {3} gallons of blood and killed {2}, but at least you ended it on your terms."
        },
        { 
            "You showed real heart, until it ruptured into a million pieces {0} into your journey thanks to {1} in the Black Canyon. While your pulse pounded, you punished {2} heartless savages, pouring out {3} gallons of their blood.",
            "You blasted the Black Canyon with {3} gallons of enemy blood until being butchered by {1} after {0} off of your ship. At least you took down {2} demented creatures with you.",
            "You died a spectacularly average death in the Black Canyon thanks to {1}, {0} after you grabbed your gun.The {2} you killed and {3} gallons of blood you spilled were small feats considering the infinite immensity of deep space.",
            "You would have made it home, had you not died {0} into your journey after {1} ripped your face off in the Black Canyon. You killed {2} of those monsters along the way, spilling a modest {3} gallons of blood.",
            "You gave space carnage your best shot for {0}, but {1} shot holes through your soul inside the Black Canyon. You doomed {2} space vermin to aimlessly wander the afterlife with you, without {3} gallons of their precious blood.",
            "",
            "You chose to commit suicide after {0} rather than live in this nightmare filled with the darkest evil. You gave up in the Black Canyon after killing {2} and spilling {3} gallons of blood with no end in sight."
        },
        {
            "You died in the Burbs with some dignity after fighting {0} for your life. {1} got the last laugh, but at least you butchered {2} of his friends and bathed like a King in {3} gallons of their blood.",
            "You survived an impressive {0}, but {1} mercilessly slaughtered you in the Burbs. At least you massacred {2} of those bastards, spraying {3} gallons of blood all over.",
            "{3} gallons of spilled guts still wasn’t enough to stop {1} from spilling yours all over the Burbs. You survived for {0}, killing {2} in a thrilling mass murder adventure.",
            "Your healthy run of {0} had deadly consequences in the Burbs when {1} prescribed a fatal dose of death. At least your murder epidemic wiped out {2} of this diseased deep space population, filling the blood bank with {3} gallons of their life juice.",
            "You set an impressive standard for interstellar slaughter, gunning down {2} undiscovered critters in {0} as a modest scrapper. But spilling {3} gallons of blood still wasn’t enough, as {1} put you back in your place by killing you.",
            "",
            "You came so far after {0}, but decided to died in peace in the Burbs at your own hand rather than live with the gruesome memories of {2} mangled corpses and {3} gallons of blood flooding the floor."
        },
        {
            "You filled the void of deep space with {2} corpses and {3} gallons of their blood, and would have lived to brag about it had {1} not liquified your brain in Athena. It was the best {0} of your otherwise pointless existence.",
            "You almost made it home after soaking space in {3} gallons of blood for a grueling {0}, but {1} rained death on your parade in Athena. You racked up a monumental  {2} murders, but all you have to show for it is your own decaying carcass.",
            "You nearly exterminated an entire space race in {0}, killing {2} of them, but life found a way by killing you. {1} put an end to your holocaust inside Athena. {3} gallons of blood were spilled, but the last was yours.",
            "You wasted {0} of your life, suddenly choking right when it really counted in Athena. {2} sick kills, {3} gallons of blood spilled, all spoiled by {1} sucking away your soul and spitting it back out into the vacuum of space.",
            "You shot yourself in the foot by letting {1} shoot off your face. After {0}, you were almost home free, but now you’re home dead in Athena, left to rot among the {2} you eviscerated and {3} gallons of blood you spilled across space.",
            "",
            "You denied your bloodthirsty enemies their glorious revenge by killing yourself first inside Athena. In your {0} of genocidal rampage, you wiped out {2} freaks of nature, spilling {3} gallons of blood and giving them nothing in return."
        }
    };

    /// <summary>
    /// Upper bound for the random English column in each zone row. Row 0 can pick columns 0 to 4,
    /// and rows 1 to 3 can pick columns 0 to 3.
    /// </summary>
    private int[] EnglishDeathOpts  = new int[] { 5, 4, 4, 4 };

    /// <summary>
    /// Chosen ahead of the zone texts: index 0 by the time text check, index 1 by the blood or kill
    /// count check, and index 2 when the primary weapon is fists or the wrench. They use the same
    /// placeholders as EnglishDeathTexts.
    /// </summary>
    private string[] EnglishSpecialTexts = new string[]
    {
        "You were blazin’ through on a tight 4:20 run, getting dank kills, but it came to a blunt end when {1} ripped off your face like a total buzz killer. At least you mixed a dope gore and gibs salad with {2} dead and {3} gallons of blood.",
        "You were blazin’ through on a tight run, collecting {2} dank kills, but it came to a blunt end after {0} when {1} ripped off your face like a total buzz killer. But, dude, you spilled {3} gallons of blood. Nice!!!",
        "You died a legendary death of a true warrior, bludgeoning {2} down to little meaty bits and spilling {3} gallons of blood without firing a single shot over {0}. Badass. But also dead, thanks to {1}."
    };

    /// <summary>
    /// Indexed by zone and passed through GetTextValue in AdlibDeathDescription.
    /// </summary>
    [SerializeField]
    private string[] ZoneNamesForAdlib = new string[]
    {
        "<b>ICARUS</b>",
        "THE <b>BLACK CANYONS</b>",
        "THE <b>CAVES</b>",
        "THE <b>COMPLEX</b>"
    };

    /// <summary>
    /// Localization keys for the zone header texts. OnEnable fills headers from index 1 up to the
    /// current zone.
    /// </summary>
    [SerializeField]
    private string[] ZoneNamesForHeaders = new string[]
    {
        "0284",
        "0285",
        "0286",
        "0287"
    };

    //--------------- WIPE MASK -------------------
    protected float normReveal;

    //-------------------------- UNLOCKABLE XP CODE ------------------------
    void OnEnable()
    {
        UnlockableXPGoals = Enumerable.Repeat(1e+6f, 85).ToArray();

        // The value is floored to a whole number of XP.
        XPGained = Mathf.FloorToInt((StrafeMan_Controller.playerComponent.myEventHandler.TotalScrap.Get()) * UnlockableScrapMultiplier);
        PerkIcon.color = new Color(1, 1, 1, 0);
        PerkText.color = new Color(1, 1, 1, 0);
        PerkUnlockedText.color = new Color(1, 1, 1, 0);
        // Speed zone rooms and the Murderzone earn no unlock XP, so the fill sequence skips them.
        if ((StrafeMan_Controller.SpeedzoneRoom != null) ||
            LevelGenManager.CurrentZone == LevelGenManager.eCurrentZone.Murderzone)
        {
            XPGained = 0f;
        }

        sv = STRAFESave.GetCachedSave();
		// The bar stays hidden when there is nothing to add or when every one of the 85 goals is
		// already reached. These are the same two conditions UnlockablesSequence checks before it
		// shows the bar.
		if (XPGained == 0 || sv.TotalCoinzAcquired >= UnlockableXPGoals.Length)
		{
			ProgressBar.color = new Color(1, 1, 1, 0);
			ProgressContainer.color = new Color(1, 1, 1, 0);
			ProgressText.color = new Color(1, 1, 1, 0);
			ProgressAmountText.color = new Color(1, 1, 1, 0);
			ProgressBarAnimation.color = new Color(1, 1, 1, 0);
		}
        // Runs each time the screen is enabled inside a STRAFE zone, so the zone EXP is added
        // again on each enable.
        if (LevelGenManager.isStrafeZone)
        {
            ApplySTRAFEZoneStats();
        }

        //--------------- BAR REVEAL ---------------
        if (EventSystem != null)
        {
            // Input stays off until OnCompleteReveal turns the event system back on.
            EventSystem.enabled = false;
        }
        BaseWindow.SetActive(false);
        TopRevealBar.gameObject.SetActive(false);
        BottomRevealBar.gameObject.SetActive(false);
        WipeMaskUIEffect.enabled = true;

        // In a speed zone room the stats, blurb and pips are left unfilled, because
        // OnBloodWipeComplete restarts the room instead of showing this screen.
        if (StrafeMan_Controller.SpeedzoneRoom != null)
        {
            return;
        }

        // Must run before AdlibDeathDescription, which reads the time, kills and killer from the
        // texts filled here.
        FillInInformation();
        AdlibDeathDescription();

        SettingsController.MostExposedZone = LevelGenManager.CurrentZone;
        for (int i = 1; i <= (int)SettingsController.MostExposedZone; i++)
        {
            // Index 0 is never written here, so the first header keeps whatever text it already
            // has.
            ZoneHeaderTexts[i].text = SmartLocalization.LanguageManager.Instance.GetTextValue(ZoneNamesForHeaders[i]);
        }

        // Zones before the current one get all their pips shown as completed: white, with the
        // current-level marker hidden.
        for (int i = 0; i < (int)LevelGenManager.CurrentZone; i++)
        {
            if (i >= ZoneLevelPipGroups.Length)
            {
                continue;
            }
            //Account for special levels by having them unlock for normal levels, but not show on stats.
            int amt = LevelGenManager.CurrentMod == LevelGenManager.RunMod.ShortGame ? 2 : 3;
            Transform past = ZoneLevelPipGroups[i];
            for (int j = 0; j < amt; j++)
            {
                Transform pip = past.GetChild(j);
				pip.gameObject.SetActive(true);
                if (amt == 2)
                {
                    RectTransform rt = pip.gameObject.GetComponent<RectTransform>();
					// A short game has two pips, and each is moved right by 17 + j*20: 17 units
					// for the first and 37 for the second. The shift is added to the current
					// position.
					rt.localPosition += Vector3.right * (17 + j * 20);
                }
                pip.GetChild(0).gameObject.SetActive(false);
                pip.GetComponent<Image>().color = Color.white;
            }
        }
        // This index has no bounds check, unlike the loop above, so a pip group must exist for the
        // current zone index.
        Transform current = ZoneLevelPipGroups[(int)LevelGenManager.CurrentZone];
        int correctLevel = LevelGenManager.zoneLevel;
        // Level 1 is shown as level 3 once CurrentLevel is above 11. For example, zoneLevel 1 with
        // CurrentLevel 12 lights three pips, and a short game clamps that to two.
        if (correctLevel == 1 && LevelGenManager.CurrentLevel > 11)
        {
            correctLevel = 3;
        }
        int pipAmt = LevelGenManager.CurrentMod == LevelGenManager.RunMod.ShortGame ? 2 : 3;
        if (correctLevel > pipAmt)
        {
            correctLevel = pipAmt; //This is the case for sub-zones, so display they have beat the whole zone.
        }
        for (int j = 0; j < correctLevel; j++)
        {
            Transform pip = current.GetChild(j);
			pip.gameObject.SetActive(true);
            if (pipAmt == 2)
            {
                RectTransform rt = pip.gameObject.GetComponent<RectTransform>();
				rt.localPosition += Vector3.right * (17 + j * 20);
            }
            // The last lit pip is the current level: its marker child is shown and its own image
            // is made transparent. Earlier pips show as plain white.
            if (j == correctLevel - 1)
            {
                pip.GetChild(0).gameObject.SetActive(true);
                pip.GetComponent<Image>().color = Color.clear;
            }
            else
            {
                pip.GetChild(0).gameObject.SetActive(false);
                pip.GetComponent<Image>().color = Color.white;
            }
        }
        // Pips past the current level are hidden, including any extra children beyond the pip
        // count.
        for (int j = correctLevel; j < current.childCount; j++)
        {
            Transform pip = current.GetChild(j);
            pip.gameObject.SetActive(false);
        }
		// Zones after the current one show no pips at all.
		for (int i = (int)LevelGenManager.CurrentZone + 1; i < ZoneLevelPipGroups.Length; i++)
		{
			Transform next = ZoneLevelPipGroups[i];
			for (int j = 0; j < next.childCount; j++)
			{
				Transform pip = next.GetChild(j);
				pip.gameObject.SetActive(false);
			}
		}

		vp_FPPlayerEventHandler playerEvents = StrafeMan_Controller.playerComponent.myEventHandler;
		SetupUpgradePips(FireRateBar, playerEvents.FireRateStat.Get());
		SetupUpgradePips(AccuracyBar, playerEvents.AccuracyStat.Get());
		SetupUpgradePips(AmmoBar, playerEvents.CapacityStat.Get());
		SetupUpgradePips(DamageBar, playerEvents.DamageStat.Get());
	}

	void SetupUpgradePips(Transform bar, int upgradePoints)
	{

        // Shows the first upgradePoints children, up to childCount, and hides the rest. For
        // example, 2 points on a 5-child bar lights children 0 and 1 and hides 2 to 4.
        for (int i = 0; i < upgradePoints && i < bar.childCount; i++)
        {
            bar.GetChild(i).gameObject.SetActive(true);
        }
        for (int i = upgradePoints; i < bar.childCount; i++)
        {
            bar.GetChild(i).gameObject.SetActive(false);
        }
    }

    void FillInInformation()
    {
		// Listed in screen order with LoopStatText last, so the raise loop below skips the loop
		// row.
		Text[] stats = new Text[] { TimeStatText, KillsStatText , ScrapStatText , CreditsStatText , KilledByStatText , BloodSpilledStatText , TotalDeathsStatText, LoopStatText };
        if (LevelGenManager.TheLevelGenManager.loops > 0)
        {
            LoopStatText.enabled = true;
            LoopStatText.text = LevelGenManager.TheLevelGenManager.loops.ToString();
            // Looked up by GameObject name, so the scene must contain an object called LoopTitle.
            GameObject.Find("LoopTitle").GetComponent<Text>().enabled = true;

			// Each stat row i moves up by i*10 (0, 10 and so on up to 60), which makes room for
			// the loop row. Its title is found by swapping Stat for Title in the object name and
			// is given the same y.
			for (int i = 0; i < stats.Length - 1; i++)
			{
				Vector3 raise = stats[i].rectTransform.localPosition;
				raise.y += i * 10;
				stats[i].rectTransform.localPosition = raise;

				GameObject go = GameObject.Find(stats[i].gameObject.name.Replace("Stat", "Title"));
				Text title = go.GetComponent<Text>();
				Vector3 titleRaise = title.rectTransform.localPosition;
				titleRaise.y = raise.y;
				title.rectTransform.localPosition = titleRaise;
            }
        }
        StrafeMan_Controller controller = StrafeMan_Controller.playerComponent;
        HealthHandler health = controller.GetComponent<HealthHandler>();

        int singleSeconds = 0;

        if (LevelGenManager.TheLevelGenManager != null)
        {
            singleSeconds = Mathf.RoundToInt(LevelGenManager.TheLevelGenManager.TotalPlayTime());
        }

        //Record Time Survived
        if (controller.StartedPlaying >= 0 || singleSeconds != 0)
        {
			int hours = singleSeconds / 3600;
			singleSeconds -= hours * 3600;

			int minutes = singleSeconds / 60;
			singleSeconds -= minutes * 60;
            
			int seconds = singleSeconds;
			string timeText = string.Empty;
			if (hours > 0)
			{
				timeText = timeText + hours + ":";
			}
			timeText = timeText + minutes.ToString("00") + ":";
			timeText += seconds.ToString("00");
			TimeStatText.text = timeText;
		}
        else
        {
            TimeStatText.text = "00:00";
        }

		//Total Kills
		KillsStatText.text = controller.myEventHandler.TotalKills.Get().ToString();
        //Scrap Found
        ScrapStatText.text = controller.myEventHandler.TotalScrap.Get().ToString();
        //Credits Found
        CreditsStatText.text = controller.myEventHandler.GetItemCount.Send("Credit").ToString();
        //Killed By
        KilledByStatText.text = GetKillerText().ToUpper();
        //Blood Spilled
        BloodSpilledStatText.text = BloodMapUtil.GallonsOfBloodSpilled.ToString("n0", SettingsController.NumberFormatting) + " " + SmartLocalization.LanguageManager.Instance.GetTextValue("0609");
        //Deaths
        TotalDeathsStatText.text = SettingsController.TotalDeaths.ToString();
    }

    void AdlibDeathDescription()
    {
        StrafeMan_Controller controller = StrafeMan_Controller.playerComponent;
        HealthHandler health = controller.GetComponent<HealthHandler>();
        // The killer text is already upper case, so PrependArticle's upper-case vowel check works.
        // For example, OGRE becomes AN OGRE. With no killer recorded, the fallback EXPLOSION gets
        // no article.
        string killedBy = health.StatsDescKiller != null ? PrependArticle(KilledByStatText.text) : KilledByStatText.text;
        killedBy = killedBy.ToUpper();
        // Acid replaces the killer phrase with a bare word instead of a prefixed name.
        if (health.StatsDescKiller == "Acid")
        {
            killedBy = "ACID";
        }
        int zoneIndex = (int)LevelGenManager.CurrentZone;
        string zone = SmartLocalization.LanguageManager.Instance.GetTextValue(ZoneNamesForAdlib[zoneIndex]);
        string condition = GetDeathCauseText(); //Get cause of death
        
        // The cases are checked in order and the first match wins. Non-English languages get a
        // fixed localized text with no stats filled in, while English fills the four placeholders
        // from the stat texts.
        if (TimeStatText.text == "4:20")
        {
            if (SettingsController.LanguageString == "en")
            {
                AdlibbedDeathDescriptionText.text = string.Format(EnglishSpecialTexts[0], TimeStatText.text, killedBy, KillsStatText.text, BloodMapUtil.GallonsOfBloodSpilled.ToString());
            }
            else
            {
                AdlibbedDeathDescriptionText.text = SmartLocalization.LanguageManager.Instance.GetTextValue("0321");
            }
        }
        else if (BloodMapUtil.GallonsOfBloodSpilled.ToString() == "420" || StrafeMan_Controller.playerComponent.myEventHandler.TotalKills.Get() == 420)
        {
            if (SettingsController.LanguageString == "en")
            {
                AdlibbedDeathDescriptionText.text = string.Format(EnglishSpecialTexts[1], TimeStatText.text, killedBy, KillsStatText.text, BloodMapUtil.GallonsOfBloodSpilled.ToString());
            }
            else
            {
                AdlibbedDeathDescriptionText.text = SmartLocalization.LanguageManager.Instance.GetTextValue("0322");
            }
        }
        else if (health.StatsDescKiller == "Suicide")
        {
            if (SettingsController.LanguageString == "en")
            {
                AdlibbedDeathDescriptionText.text = string.Format(EnglishDeathTexts[zoneIndex, 6], TimeStatText.text, killedBy, KillsStatText.text, BloodMapUtil.GallonsOfBloodSpilled.ToString());
            }
            else
            {
                AdlibbedDeathDescriptionText.text = SmartLocalization.LanguageManager.Instance.GetTextValue(SuicideTexts[zoneIndex]);
            }
        }
        else if (StrafeMan_Controller.playerComponent.PrimaryWeapon == StrafeMan_Controller.primaryGun.Fists || StrafeMan_Controller.playerComponent.PrimaryWeapon == StrafeMan_Controller.primaryGun.Wrench)
        {
            if (SettingsController.LanguageString == "en")
            {
                AdlibbedDeathDescriptionText.text = string.Format(EnglishSpecialTexts[2], TimeStatText.text, killedBy, KillsStatText.text, BloodMapUtil.GallonsOfBloodSpilled.ToString());
            }
            else
            {
                AdlibbedDeathDescriptionText.text = SmartLocalization.LanguageManager.Instance.GetTextValue("0323");
            }
        }
        else if (SettingsController.LanguageString != "en")
        {
            // The zone index selects the row, and a random column is taken from the first
            // LocDeathOpts[zoneIndex] keys.
            AdlibbedDeathDescriptionText.text = SmartLocalization.LanguageManager.Instance.GetTextValue(LocDeathTexts[zoneIndex, UnityEngine.Random.Range(0, LocDeathOpts[zoneIndex])]);
        }
        else
        {
            string format = EnglishDeathTexts[zoneIndex, UnityEngine.Random.Range(0, EnglishDeathOpts[zoneIndex])];
            AdlibbedDeathDescriptionText.text = string.Format(format, TimeStatText.text, killedBy, KillsStatText.text, BloodMapUtil.GallonsOfBloodSpilled.ToString());
        }
    }

    /// <summary>
    /// Uses A or AN based only on whether the first character is an upper-case vowel, so callers
    /// pass upper-case text.
    /// </summary>
    string PrependArticle(string str)
    {
        char firstLetterUp = str[0];

        if (firstLetterUp == 'A' || firstLetterUp == 'E' || firstLetterUp == 'I' || firstLetterUp == 'O' || firstLetterUp == 'U')
        {
            return "AN " + str;
        }
        else
        {
            return "A " + str;
        }
    }

    /// <summary>
    /// Falls back to EXPLOSION when the health handler has no killer recorded.
    /// </summary>
    string GetKillerText()
	{
		StrafeMan_Controller controller = StrafeMan_Controller.playerComponent;
		HealthHandler health = controller.GetComponent<HealthHandler>();
		if (health.StatsDescKiller != null)
		{
			return health.StatsDescKiller;
		}
		return "EXPLOSION";
	}

	string GetDeathCauseText()
	{
		HealthHandler health = StrafeMan_Controller.playerComponent.GetComponent<HealthHandler>();
		if (health.StatsDescCauseOfDeath != null)
		{
			return health.StatsDescCauseOfDeath;
		}
		return "KILLED"; //Everyone else died more typically, presumably.
	}

    /// <summary>
    /// Runs when the blood wipe ends. In a standard FPS run with lives left and a quick save
    /// present, it spends a life and reloads that save. In any other mode, or with no lives, it
    /// sets lives to -1 and, outside special zones and only for the original player, deletes the
    /// quick save.
    /// </summary>
    public void OnBloodWipeComplete()
    {
        // A standard run with lives but no quick save matches neither branch, so lives stay
        // unchanged and the code continues to the screen logic below.
        if(LevelGenManager.CurrentMod == LevelGenManager.RunMod.StandardFPS && LivesCounter.Lives > 0)
        {
            if(STRAFESave.GetCachedSave().quickSave != null)
            {
                LivesCounter.Lives--;
                LivesCounter.LiveLost = true;

                MainMenuController.PerformQuickSaveLoad();
                return;
            }
        }
        else
		{
			LivesCounter.Lives = -1;
			
			if (!LevelGenManager.isStrafeZone && StrafeMan_Controller.MurderzoneRoom == null && StrafeMan_Controller.playerComponent == StrafeMan_Controller.OriginalStrafeman)
			{
				STRAFESave.GetCachedSave().quickSave = null;
				STRAFESave.SaveCachedSave();
			}
        }

		// A speed zone restarts in place instead of showing stats. The player is reset and moved
		// to the start placeholder, and wipe is hooked to DoneGenerating so input comes back once
		// generation finishes.
		if (StrafeMan_Controller.SpeedzoneRoom != null)
        {
            TempSpeedZone zone = StrafeMan_Controller.SpeedzoneRoom.GetComponent<TempSpeedZone>();
            GameObject startPlaceholder = zone.StartingPositionPlaceholder;

            //Keep old speed zone but with restart
            StrafeMan_Controller.playerComponent.ResetPlayer();
            // -1 is written to the zone's Gun field as part of the reset.
            zone.Gun = -1;
            StrafeMan_Controller.playerComponent.transform.position = startPlaceholder.transform.position;
            StrafeMan_Controller.playerComponent.myCamera.resetInitialRotation();
            GameObject go = Instantiate(Resources.Load("QuickRestart")) as GameObject;
            StrafeMan_Controller.playerComponent.DoomWipe.gameObject.GetComponent<MeshRenderer>().enabled = true;
            StrafeMan_Controller.playerComponent.DoomWipe.DirectionToFace = new Vector2(0, startPlaceholder.transform.rotation.eulerAngles.y);
            LevelGenManager.TheLevelGenManager.DoneGenerating += wipe;
            // Restores normal time so the restarted room is not paused or slowed.
            Time.timeScale = 1;

            zone.EndRun(false); //end run with false flag (clears speedzone time but doesn't end the room)

            MenuManager.Instance.Reset();
            return;
        }

        // Reset here so that any later BarsReveal starts with the bars closed.
        normReveal = 0;
        // These zones skip the unlock XP fill (their XP was zeroed in OnEnable) and go straight to
        // the reveal.
        if(LevelGenManager.CurrentZone == LevelGenManager.eCurrentZone.SpeedZone || LevelGenManager.CurrentZone == LevelGenManager.eCurrentZone.Murderzone || LevelGenManager.isStrafeZone)
		{

			StartCoroutine(BarsReveal());
			return;
		}

        StartCoroutine(UnlockablesSequence());
    }

    /// <summary>
    /// Activating the object runs OnEnable when it was inactive, which sets XPGained and sv before
    /// the coroutine reads them.
    /// </summary>
    public void BeatTheGameXPGain()
    {
        gameObject.SetActive(true);
        MenuManager.Instance.statsCamera.gameObject.SetActive(true);
        StartCoroutine(UnlockablesSequence(true));
    }

    IEnumerator UnlockablesSequence(bool beatTheGame = false)
    {
        //On beat the game, we disable some UI elements for performance.
        //And wait a moment to give time for the black void behind the menu to load.
        if (beatTheGame)
        {
            // Shows the first child, hides the blurb's parent, and turns off the wipe mask and
            // moves it far below the view, so only the XP panel is visible.
            transform.GetChild(0).gameObject.SetActive(true);
            AdlibbedDeathDescriptionText.transform.parent.gameObject.SetActive(false);
            WipeMaskUIEffect.enabled = false;
            WipeMaskUIEffect.GetComponent<RawImage>().enabled = false;
            RectTransform rect = WipeMaskUIEffect.transform as RectTransform;
            rect.anchoredPosition = new Vector3(0, -3840, 0);
        }
        // Each pass fills at most one goal. Leftover XP restarts this coroutine after a key press.
        if (XPGained > 0 && sv.TotalCoinzAcquired < UnlockableXPGoals.Length)
        {
            ProgressBar.color = new Color(1, 1, 1, 1);
            ProgressText.color = new Color(1, 1, 1, 1);
            ProgressAmountText.color = new Color(1, 1, 1, 1);
            ProgressContainer.color = new Color(1, 1, 1, 1);
            ProgressBarAnimation.sprite = PerkUnlockAnimation[0];
            ProgressBarAnimation.color = new Color(1, 1, 1, 0);

            // Shows the saved progress before filling. For example, 250000 saved XP against a 1e6
            // goal displays 250,000/1,000,000 with the bar a quarter full.
            ProgressAmountText.text = Mathf.RoundToInt(sv.UnlockableXP).ToString("n0", SettingsController.NumberFormatting) + "/" + Mathf.RoundToInt(UnlockableXPGoals[sv.TotalCoinzAcquired]).ToString("n0", SettingsController.NumberFormatting);
            ProgressBar.fillAmount = (sv.UnlockableXP / (UnlockableXPGoals[sv.TotalCoinzAcquired]));
            PerkIcon.color = new Color(1, 1, 1, 0);
            PerkText.color = new Color(1, 1, 1, 0);
            PerkUnlockedText.color = new Color(1, 1, 1, 0);

            // A half-second pause in unscaled time, or about 0.17 seconds while Jump is held,
            // before the fill starts.
            float timePassed = 0f;
            while (timePassed < (0.5f / speedMod()))
            {
                yield return new WaitForEndOfFrame();
                timePassed += Time.unscaledDeltaTime;
            }

            AudioSource filling = Strafe_Utils.PlayAudioAt(FillingSFX, transform.position, 1f, 10000f, 0f, StrafeMan_Controller.playerComponent.sounds.MainMenuMixer, false, 1.0f, 1.01f);
            filling.loop = true;
            filling.spatialBlend = 0f;

            bool PerkGained = false;
            float amount;
            float XPTotal = XPGained;
            while (XPGained > 0 && !PerkGained)
            {
                amount = (UnlockableXPGoals[sv.TotalCoinzAcquired] / 4) * Time.unscaledDeltaTime * speedMod(); //It takes 1/4th of the required XP per second
                // The step is capped twice: by the XP left and by the gap to the goal. For
                // example, at 60 fps with a 1e6 goal, the step is about 4167, and 600 remaining XP
                // is used up in one frame.
                if (amount > XPGained) //This is the last bit of your XP to fill
                {
                    amount = XPGained;
                }
                if ((sv.UnlockableXP + amount) > UnlockableXPGoals[sv.TotalCoinzAcquired])
                {
                    amount = UnlockableXPGoals[sv.TotalCoinzAcquired] - sv.UnlockableXP;
                }

                XPGained -= amount;
                sv.UnlockableXP += amount;

                ProgressAmountText.text = Mathf.RoundToInt(sv.UnlockableXP).ToString() + "/" + Mathf.RoundToInt(UnlockableXPGoals[sv.TotalCoinzAcquired]).ToString();
                ProgressBar.fillAmount = sv.UnlockableXP / (UnlockableXPGoals[sv.TotalCoinzAcquired]);

                // Reaching the goal awards one coin to both counters and empties the bar. Any
                // XPGained left over is kept for the next pass.
                if (sv.UnlockableXP >= UnlockableXPGoals[sv.TotalCoinzAcquired])
                {
                    sv.TotalCoinzAcquired++;
                    sv.CurrentCoinz++;
                    sv.UnlockableXP = 0f;
                    PerkGained = true;
                }
                yield return new WaitForEndOfFrame();
            }

            Destroy(filling);
            AudioSource endFill = Strafe_Utils.PlayAudioAt(EndFilling, transform.position, 1f, 10000f, 0f, StrafeMan_Controller.playerComponent.sounds.MainMenuMixer, true, 1.0f, 1.01f);
            endFill.spatialBlend = 0f;
            // Progress is saved before the perk animation, so it is kept even if the sequence
            // stops early.
            STRAFESave.SaveCachedSave();

			float frame = 0f;

            if (PerkGained)
            {
				// Fades in the animation image while fading out the progress texts. Holding Jump
				// speeds this up.
				while (ProgressBarAnimation.color.a < 1f)
                {
                    ProgressBarAnimation.color = new Color(1, 1, 1, ProgressBarAnimation.color.a + Time.unscaledDeltaTime) * speedMod();
                    ProgressText.color = new Color(1, 1, 1, ProgressText.color.a - (Time.unscaledDeltaTime) * speedMod());
                    ProgressAmountText.color = new Color(1, 1, 1, ProgressAmountText.color.a - (Time.unscaledDeltaTime) * speedMod());

                    yield return new WaitForEndOfFrame();
                }
				// Hides the whole bar once the flipbook starts, leaving only the animation image.
				ProgressBar.color = new Color(1, 1, 1, 0);
				ProgressContainer.color = new Color(1, 1, 1, 0);
				ProgressText.color = new Color(1, 1, 1, 0);
				ProgressAmountText.color = new Color(1, 1, 1, 0);
                AudioSource coinGained = Strafe_Utils.PlayAudioAt(CoinGained, transform.position, 1.0f, 10000f, 0f, StrafeMan_Controller.playerComponent.sounds.MainMenuMixer, true, 1.0f, 1.01f);
                coinGained.spatialBlend = 0f;

                while (true)
                {
					frame += Time.unscaledDeltaTime * 15f * speedMod();
					// The flipbook plays at 15 frames per second and stops on the last sprite. The
					// index is clamped to the last sprite, so a long step never reads past the
					// end of the array.
					ProgressBarAnimation.sprite = PerkUnlockAnimation[Mathf.Min(Mathf.FloorToInt(frame), PerkUnlockAnimation.Length - 1)];
					if (frame >= PerkUnlockAnimation.Length - 1)
					{
						break;
					}
					yield return new WaitForEndOfFrame();
                }
                PerkIcon.enabled = false;
                PerkText.enabled = false;

                // The loop ends when PerkIcon reaches full alpha. The perk texts fade in at the
                // same rate.
                while (PerkIcon.color.a < 1f)
                {
                    PerkText.color = new Color(1, 1, 1, PerkText.color.a + (Time.unscaledDeltaTime) * speedMod());
                    PerkIcon.color = new Color(1, 1, 1, PerkIcon.color.a + (Time.unscaledDeltaTime) * speedMod());
                    PerkUnlockedText.color = new Color(1, 1, 1, PerkUnlockedText.color.a + (Time.unscaledDeltaTime) * speedMod());

                    yield return new WaitForEndOfFrame();
                }
            }

            // Waits for any key or the GamepadCheck button before going on, so the player can see
            // the result.
            while (!Input.anyKey && !Input.GetButton("GamepadCheck"))
            {
                yield return new WaitForEndOfFrame();
            }

            // If XP and goals remain, a new coroutine instance runs the next goal and this one
            // ends. So each goal needs its own key press.
            if (XPGained > 0 && sv.TotalCoinzAcquired < UnlockableXPGoals.Length)
            {
                StartCoroutine(UnlockablesSequence(beatTheGame));
                yield break;
            }
            ProgressBar.color = new Color(1, 1, 1, 0);
            ProgressContainer.color = new Color(1, 1, 1, 0);
            ProgressText.color = new Color(1, 1, 1, 0);
            ProgressAmountText.color = new Color(1, 1, 1, 0);
            ProgressBarAnimation.color = new Color(1, 1, 1, 0);

            PerkIcon.color = new Color(1, 1, 1, 0);
            PerkText.color = new Color(1, 1, 1, 0);
            PerkUnlockedText.color = new Color(1, 1, 1, 0);
        }
        // After the end of the game, the title scene is loaded and the reveal is skipped.
        if (beatTheGame)
        {
            SceneManager.LoadScene(0, LoadSceneMode.Single);
            yield break;
        }

        StartCoroutine(BarsReveal());
        
    }
    /// <summary>
    /// Returns 3 while Jump is held, otherwise 1. It is read every frame, so holding or releasing
    /// Jump changes speed partway through an animation.
    /// </summary>
    float speedMod()
    {
        if (Input.GetButton("Jump"))
        {
            return 3f;
        }
        return 1f;
    }

    public void wipe()
    {
        // Unsubscribes first so it runs only once per DoneGenerating hook added in
        // OnBloodWipeComplete.
        LevelGenManager.TheLevelGenManager.DoneGenerating -= wipe;
        StrafeMan_Controller.playerComponent.DoomWipe.DoIt(-1);
        // Gives control back after the speed zone restart: movement, gameplay input, a locked
        // hidden cursor, and menu events.
        StrafeMan_Controller.playerComponent.CharacterController.enabled = true;
        StrafeMan_Controller.playerComponent.myInput.AllowGameplayInput = true;
        Cursor.lockState = CursorLockMode.Locked;
        Cursor.visible = false;
        MenuManager.MenuManagerEventSystem.enabled = true;
    }

    /// <summary>
    /// Called at the end of the win/lose UI wipe.
    /// </summary>
    public void OnFlickerOnComplete()
    {
        OnCompleteReveal();
    }

    /// <summary>
    /// Called when the reveal panels have fully opened up.
    /// </summary>
    public void OnCompleteReveal()
    {
        // Turns back on the event system that OnEnable disabled, so menu buttons only respond once
        // the reveal is done.
        EventSystem.enabled = true;

        SettingsController.SaveSettings(false);
    }

    /// <summary>
    /// Shows the window and both bars, waits one frame, then moves the top bar up and the bottom
    /// bar down by normReveal times each bar's own height.
    /// </summary>
    IEnumerator BarsReveal()
    {
        TopRevealBar.gameObject.SetActive(true);
        BottomRevealBar.gameObject.SetActive(true);
        BaseWindow.SetActive(true);
        yield return new WaitForEndOfFrame();
        // Clamp01 makes normReveal land on exactly 1, so this comparison ends the loop. At
        // RevealSpeed 1 it takes one second, or a third of that while Jump is held.
        while (normReveal != 1f)
        {
            normReveal = Mathf.Clamp01(normReveal + (Time.unscaledDeltaTime * RevealSpeed) * speedMod());
            Vector2 topPos = TopRevealBar.anchoredPosition;
            topPos.y = normReveal * TopRevealBar.sizeDelta.y;
            TopRevealBar.anchoredPosition = topPos;
            Vector2 bottomPos = BottomRevealBar.anchoredPosition;
            bottomPos.y = -normReveal * BottomRevealBar.sizeDelta.y;
            BottomRevealBar.anchoredPosition = bottomPos;
            yield return new WaitForEndOfFrame();
        }
        OnCompleteReveal();
    }

    /// <summary>
    /// Saves game, continues to main menu. If running Bolt, it calls a respawn to the same scene
    /// </summary>
    public void OnContinueConfirm()
    {
        SettingsController.SaveSettings(false);

        if (StrafeMan_Controller.playerComponent == null)
        {
            Debug.LogWarning("This scene has no player; doing nothing.");
            return;
        }

        // In a networked session the player is respawned and this object is destroyed through
        // Bolt. Otherwise scene 0 is loaded and pools and unused assets are cleared.
        if (BoltNetwork.isRunning == true)
        {
			MPTestCallbacks.RespawnPlayer();
			BoltNetwork.Destroy(gameObject);
        }
        else
        {
			SceneManager.LoadScene(0);
			Strafe_Pooling.resetPools();
			Resources.UnloadUnusedAssets();
        }
    }

    /// <summary>
    /// Restarts the run.
    /// </summary>
    public void OnRestartConfirm()
    {
        // The restart flag and the chosen weapon are stored in static fields on LevelGenManager,
        // so they survive the load of scene 0. The listener is muted before the load starts.
        LevelGenManager.QuickRestart = true;
        AudioListener.volume = 0f;
        Instantiate(Resources.Load("QuickRestart"));
        LevelGenManager.QuickWeapon = StrafeMan_Controller.playerComponent.PrimaryWeapon;
        SceneManager.LoadScene(0, LoadSceneMode.Single);
    }

    protected void ApplySTRAFEZoneStats () {
		// Give an achievement for making it to the strafe zone.
		AchievementManager.UnlockAchievement(AchievementManager.AchievementId.MAKE_IT_COUNT);

		// Give players EXP for the STRAFE Zone.
		int trialRuns = 1; 
		// Adds 1 plus the zone index to the saved STRAFE zone EXP. For example, zone index 2 adds
		// 3, and the save is written right away.
		trialRuns += (int) LevelGenManager.CurrentZone; 
		STRAFESave.GetCachedSave().StrafezoneEXP += trialRuns; 
		STRAFESave.SaveCachedSave();
	}
}
