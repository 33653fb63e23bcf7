/*
 * Drives the pause menu's opening and closing animation on unscaled time. Opening, after SetUp,
 * runs in three states. State 0 plays the frames texture sequence forward on this Renderer. State
 * 1 grows the menu's Y scale to 0.75 while raising the Pixelize divisor to pixelizationLevel.
 * State 2 has no branch, so nothing changes. Closing, after ExitAnim, runs the other way: state 0
 * shrinks the menu and lowers pixelization toward 1, and state 1 rewinds the frames to 0 and sets
 * doneReversing. Each Update first picks the Pixelize on either the VHS effect camera or the
 * weapon camera, according to UseTutorialPixelization.
 */
using UnityEngine;

public class PauseAnimator : MonoBehaviour
{
	/// <summary>
	/// Set by Start, so it refers to the most recent instance to start.
	/// </summary>
	public static PauseAnimator This;

    private Pixelize pix;
    private Pixelize NormalPix;
    private Pixelize TutorialPix;
    public static bool UseTutorialPixelization = false;
	/// <summary>
	/// False while an opening or closing animation runs; set back to true when the animation
	/// reaches state 2.
	/// </summary>
	public static bool AllowHeaderKeys = true;
	
    [Range(1, 25)]
    public int pixelizationLevel = 8;
    public float pixelizationSpeed = 1;

    public float animationSpeed = 0.25f;
    public float menuScaleSpeed = 0.025f;

    public Texture2D[] frames;
    public int startFrame = 0;
    /// <summary>
    /// Fractional frame position, floored before it is shown.
    /// </summary>
    private float currentFrame = 0;
    /// <summary>
    /// Current menu Y scale: 0 when collapsed, 0.75 when fully open.
    /// </summary>
    private float scaling = 0;

    private bool reverse = false;
    [HideInInspector]
    public bool doneReversing = false;

    public GameObject pauseMenu;
    protected Renderer image;

    protected int animationState = 0;

	private void Start()
	{
		This = this;
		if (image == null)
        {
            this.image = GetComponent<Renderer>();
        }
        if (NormalPix == null)
        {
            NormalPix = GameObject.Find("WeaponCamera").GetComponent<Pixelize>();
        }
        if (pix == null)
        {
            pix = NormalPix;
        }

        SetFrame(startFrame);
        currentFrame = startFrame;
	}
	
	public void SetUp()
	{
        // Skipped entirely while MenuManager.inOptionsMenu is true, which leaves the current
        // animation state untouched.
        if (!MenuManager.inOptionsMenu)
        {
            // Repeats Start's lazy lookups, so SetUp still works if it runs before Start.
            if (image == null)
            {
                this.image = GetComponent<Renderer>();
            }
            if (NormalPix == null)
            {
                NormalPix = GameObject.Find("WeaponCamera").GetComponent<Pixelize>();
            }
            if (pix == null)
            {
                pix = NormalPix;
            }

            animationState = 0;

            SetFrame(startFrame);
            currentFrame = startFrame;
            reverse = false;
            doneReversing = false;

            // The menu starts collapsed on Y. A divisor of 1 means no pixelation, and Pixelize
            // switches itself off at 1 unless the player's lowerRes is set.
            pauseMenu.transform.localScale = new Vector3(.75f, 0, 1);
            scaling = 0;

            pix.resolution = 1;
            AllowHeaderKeys = false;
        }
	}
    /// <summary>
    /// Begins closing from state 0 without resetting scaling or currentFrame, so it continues from
    /// wherever the opening left them.
    /// </summary>
    public void ExitAnim(){
        reverse = true;
        animationState = 0;
        doneReversing = false;
        AllowHeaderKeys = false;
    }

	void Update () {
        if (UseTutorialPixelization)
        {
            // Swaps pix only when it differs from the wanted camera's effect. Find runs only while
            // that reference is still null.
            if (pix == null || TutorialPix == null || pix != TutorialPix)
            {
                if (TutorialPix == null)
                {
                    TutorialPix = GameObject.Find("VHSEffectCamera").GetComponent<Pixelize>();
                }
                if (TutorialPix != null)
                {
                    pix = TutorialPix;
                }
            }
        }
        if (!UseTutorialPixelization)
        {
            if (pix == null || NormalPix == null || pix != NormalPix)
            {
                if (NormalPix == null)
                {
                    NormalPix = GameObject.Find("WeaponCamera").GetComponent<Pixelize>();
                }
                if (NormalPix != null)
                {
                    pix = NormalPix;
                }
            }
        }

        if (animationState == 0)
        {
            if (!reverse)
            {
                // At 60 fps with animationSpeed 0.25, the frame advances 0.25 × (1/60) × 200 ≈
                // 0.83 per frame. Unscaled time keeps it running while Time.timeScale is 0.
                currentFrame += animationSpeed * Time.unscaledDeltaTime * 200f;
                if (currentFrame >= frames.Length - 1)
                {
                    currentFrame = frames.Length - 1;
                    animationState = 1;
                }
                SetFrame(Mathf.FloorToInt(currentFrame));
            }
            else
            {
                // The menu shrinks and pixelization falls at the same time. The divisor is pinned
                // to 1 once it drops below.
                scaling -= menuScaleSpeed * Time.unscaledDeltaTime * 200f;
                if (pix.resolution > 1)
                {
                    pix.resolution -= pixelizationSpeed * Time.unscaledDeltaTime * 200f;
                }
                else
                {
                    pix.resolution = 1;
                }

                // Stops one step before zero and snaps to exactly 0, so the scale never goes
                // negative.
                if (scaling < menuScaleSpeed)
                {
                    animationState = 1;
                    pauseMenu.transform.localScale = new Vector3(.75f, 0, 1);
                }
                else
                {
                    pauseMenu.transform.localScale = new Vector3(.75f, scaling, 1);
                }
            }
        }
        //second animation state
        if (animationState == 1)
        {
            // A switch to state 1 above falls through into this block in the same frame, because
            // the state checks are separate ifs.
            if (!reverse)
            {
                // The effect must be enabled here, because Pixelize disables itself in Start and
                // whenever it sits at divisor 1.
                pix.enabled = true;
                scaling += menuScaleSpeed * Time.unscaledDeltaTime * 200f;
                if (pix.resolution < pixelizationLevel)
                {
                    pix.resolution += pixelizationSpeed * Time.unscaledDeltaTime * 200f;
                }
                else
                {
                    pix.resolution = pixelizationLevel;
                }

                // Stops one step short of 0.75 and snaps to it. With menuScaleSpeed 0.025 at 60
                // fps, each step adds about 0.083.
                if (scaling > 0.75f - menuScaleSpeed)
                {
                    animationState = 2;
					AllowHeaderKeys = true;
                    pauseMenu.transform.localScale = new Vector3(.75f, 0.75f, 1);
                }
                else
                {
                    pauseMenu.transform.localScale = new Vector3(.75f, scaling, 1);
                }
            }
            else
            {
                currentFrame -= animationSpeed * Time.unscaledDeltaTime * 200f;
                // End of closing: the frame is clamped to 0, pixelization is reset to 1, and
                // doneReversing signals completion.
                if (currentFrame <= 0)
                {
                    currentFrame = 0;
                    animationState = 2;
                    AllowHeaderKeys = true;
                    doneReversing = true;
                    pix.resolution = 1;
                }
                SetFrame(Mathf.FloorToInt(currentFrame));
            }
        }
	}

    /// <summary>
    /// i must be a valid index into frames. Callers pass the floor of a currentFrame kept within 0
    /// to Length-1.
    /// </summary>
    private void SetFrame(int i)
    {
        image.material.mainTexture = frames[i];
    }
}
