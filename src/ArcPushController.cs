/*
 * Shows the first one or two arc objects only while the animator's SecondaryPercent is exactly 1
 * and hides them otherwise; element 0's active state decides whether anything is switched, so
 * element 1 simply follows it.
 */
using UnityEngine;

public class ArcPushController : MonoBehaviour {

    public RailSideAnimator sideAnimator;
    public GameObject[] ArcsToControl;

	// Update is called once per frame
	void Update () {
        if (sideAnimator != null)
        {
            // This is an exact float comparison, so any value just below 1 hides the arcs.
            if (sideAnimator.SecondaryPercent == 1f)
            {
                if (!ArcsToControl[0].activeSelf)
                {
                    ArcsToControl[0].SetActive(true);

                    // Elements past index 1 are never touched.
                    if (ArcsToControl.Length > 1)
                    {
                        ArcsToControl[1].SetActive(true);
                    }
                }
            }
            else
            {
                if (ArcsToControl[0].activeSelf)
                {
                    ArcsToControl[0].SetActive(false);
                    if (ArcsToControl.Length > 1)
                    {
                        ArcsToControl[1].SetActive(false);
                    }
                }
            }
        }
    }
}
