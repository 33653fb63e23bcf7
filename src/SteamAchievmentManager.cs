/*
 * Backs achievements with Steam user stats, keyed by the enum member's name. While Steam is not
 * initialized, queries answer false and unlocks are dropped; each unlock stores stats right after
 * setting.
 */
using Steamworks;
using UnityEngine;

public class SteamAchievmentManager : AchievementManager.Implementation
{
    public bool HasUnlockedAchievement(AchievementManager.AchievementId id)
    {
        if (SteamManager.Initialized)
        {
            bool ret = false;
            SteamUserStats.GetAchievement(id.ToString(), out ret);
            return ret;
        }

        return false;
    }

    public void UnlockAchievement(AchievementManager.AchievementId id)
    {
        if (SteamManager.Initialized)
        {
            SteamUserStats.SetAchievement(id.ToString());
            SteamUserStats.StoreStats();
        }
    }

    public void Update()
    {

    }
}
