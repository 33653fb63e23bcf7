/*
 * Every frame, reads the cached save and applies the hub reward for each completed mode, plus a
 * final reward once all eight are complete. debugAllOn forces every reward, and debugAllOff stops
 * the checks entirely.
 */
using UnityEngine;
using UnityEngine.Events;

public class HubRewardController : MonoBehaviour
{
    [System.Serializable]
    public struct HubReward
    {
        public GameObject[] turnOn;
        public GameObject[] turnOff;
        public UnityEngine.Events.UnityEvent performEvent;
        /// <summary>
        /// Set after the first Reward call so later frames skip it. Reward is called on the struct
        /// fields directly, so the flag sticks to each field.
        /// </summary>
        public bool rewarded;
        public void Reward()
        {
            if (rewarded)
                return;
            for (int i = 0; i < turnOn.Length; i++)
            {
                turnOn[i].SetActive(true);
            }
            for (int i = 0; i < turnOff.Length; i++)
            {
                turnOff[i].SetActive(false);
            }
            // Objects are toggled before the event fires, so listeners see the new state.
            if (performEvent != null)
                performEvent.Invoke();
            rewarded = true;
        }
    }

    public HubReward joby;
    public HubReward luft;
    public HubReward jump;
    public HubReward trappy;
    public HubReward rats;
    public HubReward gungeon;
    public HubReward goingHome;
    public HubReward weltelix;
    public HubReward All;

    public bool debugAllOn = false;
    public bool debugAllOff = false;

    public void Update()
    {
        if (debugAllOff)
            return;
        STRAFESave SS = STRAFESave.GetCachedSave();
        // Counts completed modes this frame. All needs all eight flags set, so seven completions
        // leave it unrewarded.
        int numComp = 0;
        if (SS.jobyWin || debugAllOn)
        {
            joby.Reward();
            numComp++;
        }
        if (SS.luftCompleted || debugAllOn)
        {
            luft.Reward();
            numComp++;
        }
        if (SS.jumpMapCompleted || debugAllOn)
        {
            jump.Reward();
            numComp++;
        }
        if (SS.trappyCompleted || debugAllOn)
        {
            trappy.Reward();
            numComp++;
        }
        if (SS.ratsCompleted || debugAllOn)
        {
            rats.Reward();
            numComp++;
        }
        if (SS.gungeonCompleted || debugAllOn)
        {
            gungeon.Reward();
            numComp++;
        }
        if (SS.goingHomeCompleted || debugAllOn)
        {
            goingHome.Reward();
            numComp++;
        }
        if (SS.weltelixCompleted || debugAllOn)
        {
            weltelix.Reward();
            numComp++;
        }
        if (numComp == 8 || debugAllOn)//all modes completed
        {
            // Like the others, this does nothing after its first call.
            All.Reward();
        }
    }
}
