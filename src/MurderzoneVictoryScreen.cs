/*
 * Restarts the animator on enable and, when it finishes, hides it and opens the stats screen once;
 * UseThis blocks repeats until the next enable.
 */
using UnityEngine;

public class MurderzoneVictoryScreen : BaseMenuController
{
    public NickAnimator MyAnimator;
    bool UseThis = true;

    private void OnEnable()
    {
        MyAnimator.gameObject.SetActive(true);
        MyAnimator.Reset();
        UseThis = true;
    }

    private void Update()
    {
        if(UseThis && MyAnimator.Finished)
        {
            MyAnimator.gameObject.SetActive(false);
            MenuManager.Instance.EnterStatsScreenMenu();
            UseThis = false;
        }
    }
}
