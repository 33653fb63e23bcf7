/*
 * Keeps per-level and lifetime player statistics behind OnValue_ properties. Setting a per-level
 * counter adds any increase to its lifetime total, so callers raise only the level figure; totals
 * can also be set directly. Kill updates drive a counter that asks the player to swap guns after
 * every five increases.
 */
using UnityEngine;

public class StatTracking : vp_Component
{
    protected int TotalHeadshots = 0;
    protected int TotalKills = 0;
    protected int TotalScrap = 0;
    protected float GallonsOfBlood = 0;
    protected int CurrentLevelHeadshots = 0;
    protected int ScrapGottenThisLevel = 0;
    protected int KillsThisLevel = 0;
    protected float hitPercentage;
    protected float secretPercentage;

    protected int TotalBulletsShot =0;
    protected int TotalHits =0;
    protected int BulletsShotThisLevel=0;
    protected int HitsThisLevel=0;
    protected int GunGameKills=0;

    /// <summary>
    /// Number of increasing kill updates between gun swaps.
    /// </summary>
    private readonly int GunGameSwitchCount = 5;

    //
    // Getsers and Setters for stats
    //
	#region Stats
    protected virtual int OnValue_TotalHeadshots
    {
        get { return TotalHeadshots; }
        set
        {
            TotalHeadshots = value;
        }
    }
    protected virtual int OnValue_TotalKills
    {
        get { return TotalKills; }

        set
        {
            TotalKills = value;
        }
    }
    protected virtual int OnValue_TotalScrap
    {
        get { return TotalScrap; }
        set
        {
            TotalScrap = value;
        }
    }
    protected virtual float OnValue_GallonsOfBlood
    {
        get { return GallonsOfBlood; }
        set { GallonsOfBlood = value; }
    }
    protected virtual int OnValue_CurrentLevelHeadshots
    {
        get { return CurrentLevelHeadshots; }
        set
        {
            // Only the difference matters: going from 2 to 5 adds 3 to TotalHeadshots, while
            // resetting to 0 lowers only the level count.
            int incriment = value - CurrentLevelHeadshots;
            CurrentLevelHeadshots += incriment;

            if (incriment > 0)
            {
                TotalHeadshots += incriment;
            }
        }  
    }
    protected virtual int OnValue_ScrapGottenThisLevel
    {
        get { return ScrapGottenThisLevel; }
        set
        {
            int incriment = value - ScrapGottenThisLevel;
            ScrapGottenThisLevel += incriment;

            if (incriment > 0)
            {
                TotalScrap += incriment;
            }
        }
    }
    protected virtual int OnValue_KillsThisLevel
    {
        get { return KillsThisLevel; }
        set
        {
            // Example: going from 3 to 5 adds 2 to TotalKills but advances GunGameKills by one,
            // since it counts setter calls that raise the value, not kills.
            int incriment = value - KillsThisLevel;
            KillsThisLevel += incriment;

            if (incriment > 0)
            {
                TotalKills += incriment;
                GunGameKills++;
                // On the fifth counted update the counter resets and GunGameSwap is called on the
                // player component.
                if (GunGameKills == GunGameSwitchCount)
                {
                    GunGameKills = 0;
                    StrafeMan_Controller.playerComponent.GunGameSwap();
                }
            }
        }
    }

    protected virtual int OnValue_TotalBulletsShot
    {
        get { return TotalBulletsShot; }
        set
        {
            // A direct set overwrites the total without touching the level count.
            TotalBulletsShot = value;
        }
    }
    protected virtual int OnValue_TotalHits
    {
        get { return TotalHits; }
        set
        {
            TotalHits = value;
        }
    }
    protected virtual int OnValue_BulletsShotThisLevel
    {
        get { return BulletsShotThisLevel; }
        set
        {
            // Same delta rule as the other per-level counters: increases feed TotalBulletsShot and
            // decreases do not.
            int incriment = value - BulletsShotThisLevel;
            BulletsShotThisLevel += incriment;

            if (incriment > 0)
            {
                TotalBulletsShot += incriment;
            }
        }
    }
    protected virtual int OnValue_HitsThisLevel
    {
        get { return HitsThisLevel; }
        set
        {
            // Increases feed TotalHits; a reset to zero leaves the total as it was.
            int incriment = value - HitsThisLevel;
            HitsThisLevel += incriment;

            if (incriment > 0)
            {
                TotalHits += incriment;
            }
        }
    }

    /// <summary>
    /// Stored as given, with no calculation from shots and hits.
    /// </summary>
    protected virtual float OnValue_hitPercentage
    {
        get { return hitPercentage; }
        set { hitPercentage = value; }
    }
    protected virtual float OnValue_secretPercentage
    {
        get { return secretPercentage; }
        set { secretPercentage = value; }
    }
	#endregion
}
