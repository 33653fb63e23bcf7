/*
 * Shows leaderboard and personal-best data for a run, taking times from the StatScreen on the same
 * object. Start sets up the App42 scoreboard service and calls display after 3 seconds, before any
 * submit, to show the previous and best runs. submit posts the time to the board for the equipped
 * gun, shows the gain or loss against the saved best, and saves the run as PreviousRun. It then
 * calls display again, which now only looks up the player's rank. waitToDisplay shows that rank.
 */
using com.shephertz.app42.paas.sdk.csharp;
using com.shephertz.app42.paas.sdk.csharp.game;
using UnityEngine;

public class LeaderBoard_Controller : MonoBehaviour
{
	/// <summary>
	/// Static so that NameInput can write it before submit reads it.
	/// </summary>
	public static string User = "UserName";
    public TextMesh[] nameShotgun;
    public TextMesh[] timeShotgun;
    public TextMesh[] nameMachinegun;
    public TextMesh[] timeMachinegun;
    public TextMesh[] nameRailgun;
    public TextMesh[] timeRailgun;
    public TextMesh PersonalTime;
    public TextMesh PersonalRank;
    public TextMesh PreviousTime;
    public TextMesh BestTime;
    public TextMesh ImprovedTime;
    private StatScreen SS;
    private ScoreBoardService scoreBoardService;
    private GameService gameService;
    private bool submitted;
    public AudioClip MelloMike;
    public AudioClip BestInTheWorld;
    public AudioClip Killer;
    public AudioClip Money;
    public bool bestinworldflag;
    public float AirTime;

    private testApp43game t = new testApp43game();
    private testApp43game t2 = new testApp43game();
    private testApp43game t3 = new testApp43game();
    private testApp43game t4 = new testApp43game();

    // Use this for initialization
    void Start () {

        App42API.Initialize("YOUR_APP42_API_KEY", "YOUR_APP42_SECRET_KEY");
        gameService = App42API.BuildGameService();
        scoreBoardService = App42API.BuildScoreBoardService();
        SS = gameObject.GetComponent<StatScreen>();

        PersonalRank.text = "DNF";
        ImprovedTime.text = string.Empty;

        // submitted is still false here, so this first display refreshes the previous and best
        // times.
        Invoke("display", 3);
    }

    // Update is called once per frame
    void Update () {
        PersonalTime.text = secondsToMinDisplay(SS.time);
    }

    public float getTime()
    {
        return SS.time;
    }

    /// <summary>
    /// Whole seconds only. For example, 125.7 truncates to 125, giving "2" and "5", and the seconds
    /// are padded to "05", so the result is "2:05". Any input of -1 is shown as "0:00".
    /// </summary>
    public string secondsToMinDisplay(float t)
    {
        if (t == -1) { t = 0; }
       string minutes = ((int)t / 60).ToString();
       string seconds = ((int)t % 60).ToString();
        for (int i = 0; i < 2; i++)
        {
            if (seconds.Length < 2)
            {
                seconds = "0" + seconds;
            }
        }
       
       return minutes + ":" + seconds; 
    }

    public void submit()
    {
        vp_FPPlayerEventHandler player = FindObjectOfType<vp_FPPlayerEventHandler>();
        string gunname = player.CurrentWeaponName.Get();
        if (gunname == "StrafeShotgun")
        {
            // The time is stored negated, so a shorter run gives a larger value. Only the three
            // named guns post a score; any other weapon name posts nothing.
            scoreBoardService.SaveUserScore("ShotgunV2", User, (0 - SS.time), new testApp43callback());
        }
        if (gunname == "StrafeMachineGun")
        {
            scoreBoardService.SaveUserScore("MachinegunV2", User, (0 - SS.time), new testApp43callback());
        }
        if (gunname == "StrafeRailgun")
        {
            scoreBoardService.SaveUserScore("RailgunV2", User, (0 - SS.time), new testApp43callback());
        }
        
        // Runs longer than ten minutes (600 s) get the MelloMike clip.
        if (SS.time > 10 * 60)
        {
            Strafe_Utils.PlayAudioAt(MelloMike, transform.position);
        }
        if (MoneyZone.getMoney)
        {
            Strafe_Utils.PlayAudioAt(Money, transform.position);
        }

        // Has to run before PreviousRun is overwritten below, because it compares against the best
        // saved before this run.
        updateImproved();
        Invoke("display", 2);
        submitted = true;

        // The best time is not raised here. updateBest folds this run into PreviousBest on the
        // next pre-submit display.
        beenInRoom.PreviousSettings.PreviousRun = SS.time;

        STRAFESave.Save(beenInRoom.PreviousSettings, "/Save.STRAFE");
    }


    /// <summary>
    /// The fresh result holders are handed to the requests below. waitToDisplay reads t4 after
    /// fixed delays.
    /// </summary>
    public void display()
    {
        t = new testApp43game();
        t2 = new testApp43game();
        t3 = new testApp43game();

        // Before a submit, shows saved times. After a submit, asks only for the rank on the
        // current gun's board.
        if(!submitted)
        {
            updatePrevious();
            updateBest();
        }
        if (submitted)
        {
            t4 = new testApp43game();
            vp_FPPlayerEventHandler player = FindObjectOfType<vp_FPPlayerEventHandler>();
            string gunname = player.CurrentWeaponName.Get();
            if (gunname == "StrafeShotgun")
            {
                scoreBoardService.GetUserRanking("ShotgunV2", User, t4);
            }
            if (gunname == "StrafeMachineGun")
            {
                scoreBoardService.GetUserRanking("MachinegunV2", User, t4);
            }
            if (gunname == "StrafeRailgun")
            {
                scoreBoardService.GetUserRanking("RailgunV2", User, t4);
            }
        }

        scoreBoardService.GetTopNRankings("ShotgunV2", 5, t);
        scoreBoardService.GetTopNRankings("RailgunV2", 5, t2);
        scoreBoardService.GetTopNRankings("MachinegunV2", 5, t3);

        // Reads t4.desc at 1, 3 and 10 seconds, so the shown rank reflects whatever t4 holds by
        // each of those times.
        Invoke("waitToDisplay", 1);
        Invoke("waitToDisplay", 3);
        Invoke("waitToDisplay", 10);
    }

    public void waitToDisplay()
    {
        if (submitted)
        {
            PersonalRank.text = t4.desc;
            // bestinworldflag keeps the clip from repeating on the later reads.
            if (PersonalRank.text == "1" && !bestinworldflag )
            {
                Strafe_Utils.PlayAudioAt(BestInTheWorld, transform.position, 1f, 1f);
                bestinworldflag = true;
            }
            Debug.Log(t4.desc + "   rank rank rank");
        }
    }

    void updatePrevious()
    {
        PreviousTime.text = secondsToMinDisplay(beenInRoom.PreviousSettings.PreviousRun);
    }

    /// <summary>
    /// blah holds the best saved before any change here. Example: best 80 and run 75 give a best of
    /// 75, shown as "1:15". Best 0 and run 95 skip the first branch, show "DNF", and then the last
    /// branch sets and shows "1:35".
    /// </summary>
    void updateBest()
    {
        float blah = beenInRoom.PreviousSettings.PreviousBest;
        if (beenInRoom.PreviousSettings.PreviousRun < blah && blah != 0)
        {
            beenInRoom.PreviousSettings.PreviousBest = beenInRoom.PreviousSettings.PreviousRun;
            STRAFESave.Save(beenInRoom.PreviousSettings, "/Save.STRAFE");
        }
        BestTime.text = secondsToMinDisplay(beenInRoom.PreviousSettings.PreviousBest);
        if (blah == 0)
        {
            BestTime.text = "DNF";
        }

        if(blah == 0 && (beenInRoom.PreviousSettings.PreviousRun!= 0))
        {
            beenInRoom.PreviousSettings.PreviousBest = beenInRoom.PreviousSettings.PreviousRun;
            STRAFESave.Save(beenInRoom.PreviousSettings, "/Save.STRAFE");
            BestTime.text = secondsToMinDisplay(beenInRoom.PreviousSettings.PreviousBest);
        }
    }

    void updateImproved()
    {
        if (beenInRoom.PreviousSettings.PreviousBest == 0) { return; }
        // Negative means faster than the best. Example: time 70 and best 80 give -10, which plays
        // Killer and shows "-0:10". Time 95 gives "+0:15".
        float diff = SS.time - beenInRoom.PreviousSettings.PreviousBest;
        string displaytext = string.Empty;
        if (diff < 0)
        {
            Strafe_Utils.PlayAudioAt(Killer, transform.position);
            displaytext = "-" + secondsToMinDisplay(Mathf.Abs(diff));
            if(diff == -1)
            { displaytext = "-0:01"; }
        }
        else
        {
            displaytext = "+"+ secondsToMinDisplay(diff);
        }
        ImprovedTime.text = displaytext;
    }
}
