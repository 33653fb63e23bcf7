/*
 * Watches this object's NickAnimator, and once its frame counter reaches the end of the image
 * list, asks the DOS screen menu controller on the grandparent to switch to the zone chosen by
 * transitionTo. Initialize rewinds every child animator so the check can start over.
 */
using UnityEngine;
using GUI_Objects;

public class SpeedZoneAnimController : SubFullOptionsMenuController
{
    public enum Trans
    {
        SpeedZone,
        StrafeZone
    }

    public Trans transitionTo;
    private DOSScreenMenuController controller;
    private NickAnimator animator;

    public void Initialize()
    {
        NickAnimator[] animators = GetComponentsInChildren<NickAnimator>();
        for (int i = 0; i < animators.Length; i++)
        {
            animators[i].totalFrames = 0;
            animators[i].CurrentFrame = 0;
        }
    }

    protected override void Start()
    {
        // Start needs at least two parent levels above this object, and the grandparent must carry
        // the DOSScreenMenuController.
        controller = transform.parent.parent.GetComponent<DOSScreenMenuController>();
        animator = GetComponent<NickAnimator>();
    }

    private void Update()
    {
        // With 8 images the threshold is 7.75. The check runs every frame, so the menu call
        // repeats until the counter is reset.
        if (animator != null && animator.totalFrames >= animator.Images.Length - 0.25f)
        {
            switch (transitionTo)
            {
                case Trans.SpeedZone:
                    controller.GoToSpeedZone();
                    break;
                case Trans.StrafeZone:
                    controller.GoToStrafeZone();
                    break;
            }
        }
    }
}
