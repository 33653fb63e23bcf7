/*
 * Keeps one scene-wide achievement component and lets any code query or unlock achievements
 * through static calls, which forward to a platform-specific Implementation created in Awake. The
 * first component to wake claims Instance and later ones remove themselves. Instance is cleared
 * only when the component holding it is destroyed. Each frame the holder passes Update on to the
 * implementation.
 */
using UnityEngine;

/// <summary>
/// Static entry points for achievements; they forward to the platform implementation, and answer
/// false or do nothing while no manager is awake.
/// </summary>
public class AchievementManager : MonoBehaviour
{
    public static AchievementManager Instance { get; private set; }

    private Implementation m_implementation;

    /// <summary>
    /// Implementations may key achievements by these member names, as the Steam one does through
    /// ToString, so renaming a member changes its key.
    /// </summary>
    public enum AchievementId
    {
        WALKIN_ON_THE_SUN,
        CANT_GET_ENOUGH_OF_YOU_BABY,
        HOME,
        WHY_CANT_WE_BE_FRIENDS,
        HANDYMAN,
        MR_FIX_IT,
        ENGINEER,
        STRADDICTED,
        ALL_STAR,
        SPEED_RUNNER,
        BIG_TROUBLE_LITTLE_HANDS,
        PUNCH_DRUNK,
        UNTOUCHABLE,
        COMMITTED,
        PLUMP_QUADS,
        BRRRAT_A_TAT_TAT_TAT_TAT,
        SCHKLIKT_KLIKT_VOOMP,
        VMMMM_PHT,
        SHHHHHH,
        ART_CRITIC,
        BAD_PARENT,
        COWABUNGA,
        BACK_AT_YA,
        MIND_BLOWING,
        THAT_WAS_REALLY_DUMB,
        FEAR_OF_FLYING,
        HANGTIME,
        EXTERMINATED,
        KILLED_THE_PAST,
        MINE_CRAFTED,
        LIFES_A_BEACH,
        DIRTY_HANDS,
        HUNGRY_FOR_BLOOD,
        HALF_WAY_THERE,
        TYRANT,
        BLOOD_BANK_FULL,
        MAKE_IT_COUNT,
        HOT_SAUCE,
        SPICE_KING,
        SPEED_DEMON,
        BLAZE_AND_BLAST,
        HIT_AND_RUN,
        SHOOT_AND_SCOOT,
        SUB_5,
        SUB_3
    }

    public static bool HasUnlockedAchievement(AchievementId id)
    {
        return Instance != null && Instance.m_implementation.HasUnlockedAchievement(id);
    }

    public static void UnlockAchievement(AchievementId id)
    {
        if (Instance != null)
            Instance.m_implementation.UnlockAchievement(id);
    }

    void Awake()
    {
        if (Instance != null)
        {
            // Only this component is destroyed, not its GameObject, so other components on a
            // duplicate object stay alive.
            Destroy(this);
            return;
        }
        Instance = this;
        m_implementation = new SteamAchievmentManager();
    }

    void OnDestroy()
    {
        // A destroyed duplicate never became Instance, so this check keeps it from clearing the
        // live one.
        if (Instance == this)
            Instance = null;
    }

    private void Update()
    {
        m_implementation.Update();
    }

    public interface Implementation
    {
        bool HasUnlockedAchievement(AchievementId id);
        void UnlockAchievement(AchievementId id);
        void Update();
    }
}
