/*
 * Drives the level stat screen. Start sets the starting values, the par-time text, the level
 * number and the per-language end-screen textures. Update then keeps the time, kill, secret, hit,
 * headshot and scrap fields current until the player dies or Locked is set. Setting Locked adds
 * level results to the save and can show notices, unlock the secrets achievement and grant items.
 * StopAndSubmit passes the run to the LeaderBoard_Controller on the same object. ParTimes is
 * indexed by zoneLevel - 1, so each level needs an integer seconds entry there.
 */
using RDG;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;

public class StatScreen : MonoBehaviour
{
    public LuftText Time_text;
    public LuftText Par_text;
    public LuftText Kills_text;
    public LuftText Secrets_text;
    public LuftText Hit_text;
    public LuftText Headshot_text;
    public LuftText Scrap_text;
    public LuftText Level_Num;
    public float StartTime;
    public int StartKills;
    public float StartSecrets;
    public float StartHit;
    public int StartHeadshot;
    public int StartScrap;
    /// <summary>
    /// Par times in whole seconds, parsed with int.Parse wherever they are used.
    /// </summary>
    public string[] ParTimes;
    public GameObject screen;
    protected bool _Locked;
    [HideInInspector]
    public float time;
    protected bool TimerOn = true;
    int kills;
    float Secrets;
    float hit;
    int Headshot;
    bool dead;
    HealthHandler health;

    public GameObject[] clearMaps;
    
    protected int _KillsThisLevel;
    protected int _HitPercentageThisLevel;
    protected int _ScrapThisLevel;
    protected int _HeadshotsThisLevel;
    protected int _SecretsThisLevel;
    public StringBuilder TimeBuilder;

    bool stop;
    float PauseTime;

    public GameObject ParReward;
    protected Rigidbody ParRewardRB;

    public bool Locked
    {
        get { return _Locked; }
        // Every assignment, whether true or false, runs the steps below. Lock is the setter's only
        // caller shown here.
        set
        {
            _Locked = value;
            if (!LevelGenManager.Easy)
            {
                // Adds this level's secrets to the saved total each time the property is set,
                // except in Easy.
                STRAFESave.GetCachedSave().SecretsFound += _SecretsThisLevel;
            }
            if (SecretsThisLevel > 0)
            {
                InstallingNotice.ThisNotice.ShowText(InstallingNotice.PacketTypes.Achievement,
                    InstallingNotice.AchievementType.Secrets);
            }
            if (STRAFESave.GetCachedSave().SecretsFound >= 100)
            {
                AchievementManager.UnlockAchievement(AchievementManager.AchievementId.SHHHHHH);
            }
            // The par notice shows when the level time is at or under the par seconds for this
            // level.
            if (LevelGenManager.TheLevelGenManager.MostRecentTime() <= int.Parse(ParTimes[LevelGenManager.zoneLevel - 1]))
            {
                InstallingNotice.ThisNotice.ShowText(InstallingNotice.PacketTypes.Par,
                    InstallingNotice.AchievementType.Barrels);
            }

            // A DuchessBlessings item is granted after level 3, or after level 2 in the short
            // game.
            if(LevelGenManager.zoneLevel == 3)
            {
                StrafeMan_Controller.playerComponent.myEventHandler.AddItem.Try("DuchessBlessings", 1);
            }

            if (LevelGenManager.CurrentMod == LevelGenManager.RunMod.ShortGame && LevelGenManager.zoneLevel == 2)
            {
                StrafeMan_Controller.playerComponent.myEventHandler.AddItem.Try("DuchessBlessings", 1);
            }
        }
    }

    public int CurrentLevelSeconds { get; protected set; } // Use this so we don't do weird setting all the time.
    public int TotalLevelSeconds { get; protected set; } // Use this so we don't do weird setting all the time.

    public int KillsThisLevel
    {
        get { return _KillsThisLevel; }
        protected set
        {
            // Each of these setters writes its text only when the value changes, which avoids
            // rebuilding strings every frame.
            if (_KillsThisLevel != value)
            {
                _KillsThisLevel = value;
                Kills_text.Text = value.ToString();
            }
        }
    }

    public int HitPercentageThisLevel
    {
        get { return _HitPercentageThisLevel; }
        protected set
        {
            if (_HitPercentageThisLevel != value)
            {
                _HitPercentageThisLevel = value;
                Hit_text.Text = value.ToString()+"%";
            }
        }
    }

    public int ScrapThisLevel
    {
        get { return _ScrapThisLevel; }
        protected set
        {
            if (_ScrapThisLevel != value)
            {
                _ScrapThisLevel = value;
                Scrap_text.Text = value.ToString();
            }
        }
    }

    public int HeadshotsThisLevel
    {
        get { return _HeadshotsThisLevel; }
        protected set
        {
            if (_HeadshotsThisLevel != value)
            {
                _HeadshotsThisLevel = value;
                Headshot_text.Text = value.ToString() + "%";
            }
        }
    }

    public int SecretsThisLevel
    {
        get { return _SecretsThisLevel; }
        protected set
        {
            if (_SecretsThisLevel != value)
            {
                _SecretsThisLevel = value;
                if (LevelGenManager.TheLevelGenManager.SecretsInThisLevel != 0)
                {
                    // Rounds up. For example, 1 of 3 secrets is 33.3, which shows as "34%". A
                    // level with no secrets shows "0%".
                    Secrets_text.Text = Mathf.CeilToInt((float)value / (float)LevelGenManager.TheLevelGenManager.SecretsInThisLevel * 100f).ToString() + "%";
                }
                else
                {
                    Secrets_text.Text = "0%";
                }
            }
        }
    }

    protected static int _LastZone = -1;
    /// <summary>
    /// Static, so the six textures are shared by all instances and reloaded only when a slot is
    /// empty or the zone has changed.
    /// </summary>
    protected static Texture[] _LocalizedTextures;
    public Texture[] LocalizedTextures
    {
        get
        {
            if (_LocalizedTextures == null)
            {
                _LocalizedTextures = new Texture[6];
            }

            for (var i = 0; i < _LocalizedTextures.Length; i++)
            {
                if (_LocalizedTextures[i] == null || (int)LevelGenManager.CurrentZone != _LastZone)
                {
                    var zoneIdx = (int)LevelGenManager.CurrentZone;
                    // Slot i is loaded from a folder named for the zone, under the name of the
                    // TranslationHook.Lang value that i casts to.
                    var fileName = "LocalizedTexture/EndScreen/Zone" + zoneIdx + "/" + (TranslationHook.Lang)i;
                    _LocalizedTextures[i] = Resources.Load<Texture>(fileName);
                }
            }

            _LastZone = (int)LevelGenManager.CurrentZone;
            return _LocalizedTextures;
        }
    }

    // Use this for initialization
    void Start()
    {
        health = GetComponentInChildren<HealthHandler>();
        time = StartTime;
        kills = StartKills;
        Secrets = StartSecrets;
        hit = StartHit;
        Headshot = StartHeadshot;
        TimeBuilder = new StringBuilder(10);
        BuildParString();
        if (Level_Num != null && Level_Num.Text != null)
        {
            Level_Num.Text = (LevelGenManager.ZoneNumber() + 1).ToString() + " " + LevelGenManager.zoneLevel;
        }
        Secrets_text.Text = "0%";
        Scrap_text.Text = "0";
        Hit_text.Text = "0%";

        // The localized textures are attached to the first child of screen through a
        // TranslationHook added at run time.
        var go = screen.transform.GetChild(0).gameObject;
        var translationHook = go.AddComponent < TranslationHook > ();
        translationHook.LocalizedTextures = LocalizedTextures;
        translationHook.ReplaceTexture = true;
        translationHook.Refresh();

        if (ParReward != null) { ParRewardRB = ParReward.GetComponentInChildren<Rigidbody>(); }
    }

    public void Lock()
    {
        Locked = true;
    }

    void BuildParString()
    {
        // Splits par seconds into parts joined with '!'. Example: 754 gives "12!34", and 3725
        // gives "1!02!05" because hours appear only when nonzero.
        int parTime = int.Parse(ParTimes[LevelGenManager.zoneLevel - 1]);
        var hours = (parTime / 3600);
        parTime -= hours * 3600;
        var minutes = parTime / 60;
        parTime -= minutes * 60;
        var secs = parTime;
        string ParText = string.Empty;
        if (hours > 0)
        {
            ParText = ParText + hours + "!";
        }
        ParText = ParText + minutes.ToString("00") + "!";
        ParText += secs.ToString("00");
        Par_text.Text = ParText;
    }

    // Update is called once per frame
    void Update()
    {

        if (ParReward != null && ParReward.activeSelf)
        {
            // Physics on the reward is switched on while it is shown. The reward is hidden once
            // the running timer passes par.
            if(ParRewardRB.isKinematic)
            {
                ParRewardRB.isKinematic = false;
            }
            if (LevelGenManager.TheLevelGenManager.TimerStarted && LevelGenManager.TheLevelGenManager.MostRecentTime() > int.Parse(ParTimes[LevelGenManager.zoneLevel - 1]))
            {
                ParReward.SetActive(false);
            }
        }
        if (Locked) { return; }

        if (TimerOn) { PauseTime = Time.time; }

        // die runs once, and stats stop updating after death.
        if (!dead && health.health <= 0)
        {
            die();
            dead = true;
        }
        if (dead) { return; }

        UpdateTimeString();
        if (Locked)
            return;

        KillsThisLevel = StrafeMan_Controller.playerComponent.myEventHandler.KillsThisLevel.Get();
        SecretsThisLevel = LevelGenManager.TheLevelGenManager.SecretsFoundThisLevel;
        int shotsFired = StrafeMan_Controller.playerComponent.myEventHandler.BulletsShotThisLevel.Get();
        if (shotsFired != 0)
        {
            // Truncated. For example, 45 hits from 60 shots gives 75. With no shots, it shows 0.
            HitPercentageThisLevel = (int)((((float)StrafeMan_Controller.playerComponent.myEventHandler.HitsThisLevel.Get()) / ((float)shotsFired)) * 100.0f);
        }
        else
        {
            HitPercentageThisLevel = 0;
        }
        // Written directly each frame as the raw headshot count.
        Headshot_text.Text = StrafeMan_Controller.playerComponent.myEventHandler.CurrentLevelHeadshots.Get().ToString();
        ScrapThisLevel = StrafeMan_Controller.playerComponent.myEventHandler.ScrapGottenThisLevel.Get();
    }

    public void StopLevelTimer()
    {
        LevelGenManager.TheLevelGenManager.StopLevelTimer();
    }

    public void StopTimer()
    {
        TimerOn = false;
    }

    void UpdateTimeString()
    {
        bool somethingChanged = false;
        int val = (int)LevelGenManager.TheLevelGenManager.MostRecentTime();
        int val2 = (int)LevelGenManager.TheLevelGenManager.TotalPlayTime();
        // Rebuilds the text only when a whole-second value changes.
        if (CurrentLevelSeconds != val)
        {
            somethingChanged = true;
            CurrentLevelSeconds = val;
        }
        if (TotalLevelSeconds != val2)
        {
            somethingChanged = true;
            TotalLevelSeconds = val2;
        }
        if (!somethingChanged)
            return;

        // Example: 125 level seconds and 610 total seconds build "02!05/10!10".
        var hours = (val / 3600);
        val -= hours * 3600;
        var minutes = val / 60;
        val -= minutes * 60;
        var secs = val;
        // Clears the shared builder before refilling it.
        TimeBuilder.Remove(0, TimeBuilder.Length);

        TimeBuilder.Append(minutes.ToString("00"));
        TimeBuilder.Append("!");
        TimeBuilder.Append(secs.ToString("00"));

        int securedSeconds = (int)LevelGenManager.TheLevelGenManager.TotalPlayTime();
        var hours2 = (val2 / 3600);
        val2 -= hours2 * 3600;
        var minutes2 = val2 / 60;
        val2 -= minutes2 * 60;
        var secs2 = val2;

        TimeBuilder.Append("/");
        TimeBuilder.Append(minutes2.ToString("00"));
        TimeBuilder.Append("!");
        TimeBuilder.Append(secs2.ToString("00"));
        Time_text.Text = TimeBuilder.ToString();
    }

    public void StopAndSubmit()
    {
        stop = true;
        // Requires a LeaderBoard_Controller on the same object.
        gameObject.GetComponent<LeaderBoard_Controller>().submit();
    }

    void die()
    {
        Time_text.gameObject.SetActive(false);
        Kills_text.gameObject.SetActive(false);
        Secrets_text.gameObject.SetActive(false);
        Hit_text.gameObject.SetActive(false);
        Headshot_text.gameObject.SetActive(false);
        screen.gameObject.SetActive(false);
        Scrap_text.gameObject.SetActive(false);

        // Only each object and its direct children are changed; deeper descendants are left as
        // they are.
        foreach (GameObject g in clearMaps)
        {
            foreach (Transform go in g.transform)
            {
                var Mr = go.gameObject.GetComponent<Renderer>();
                if (Mr != null)
                {
                    Mr.lightmapIndex = 255;
                }
            }

            var Mr2 = g.GetComponent<Renderer>();

            if (Mr2 != null)
            {
                Mr2.lightmapIndex = 255;
            }
        }
    }
}
