/*
 * Plays a sprite sheet of rows times columns frames on this renderer by changing the texture
 * offset and scale of _MainTex, and optionally _Illum. OnEnable hides the renderer, applies any
 * random rotation and rewinds the clock. Update advances the clock, unless manualPlay holds it
 * until Play, then skips listed frames, wraps or stops at the end, and applies forcedFrame and
 * resetFrame. It rewrites texture coordinates only when the frame index changes. After a
 * non-looping run finishes, later Update calls destroy or deactivate the object or its parent as
 * configured, and audio fires once on arriving at a listed frame.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public class textureAnimator : MonoBehaviour {
    public int columns = 1;
    public int rows = 1;
    public bool loop = true;
    public bool manualPlay; // don't automatically start playing
    public bool manualPlayGo; // tell it to play
    public float xOffset;
    public float yOffset;
    public int fps;
    [SerializeField]
    private int StartingFrame;
    public int[] framesToPlayAudio; // the frames when the audio clip should be triggered. note that no more than one trigger will happen at a time, even if there are multiple trigger frames on the same frame
    public List<int> framesToSkip;
    public AudioSource audioToPlay; // the source to playthe audio on
    public bool DestroyOnFinish; // should the game object and parent be destroyed when the animation finishs?
    public bool CanDestroyParent;
    public bool DisableOnFinish; // should the game object be disabled when the animation finishs?
    public bool DisableParentOnFinish; // should the parent be disabled when the animation finishs?
    public bool resetOnEnable;
    private int triggerIndex = -1; // the frame on which the audio clip was last triggered

	private Renderer myRenderer;
	private float startTime;
	private bool played; // if its been playing the audio clip
    public bool finished;

    /// <summary>
    /// The renderer starts hidden; Update shows it only when ForcesON is set, so with ForcesON off
    /// it stays invisible.
    /// </summary>
    private void Awake() {
        if (myRenderer == null) {
            myRenderer = gameObject.GetComponent<Renderer>();
        }
        myRenderer.enabled = false;
    }

    private void OnEnable() {
        Destroying = false;
        this.finished = false;
        if (myRenderer == null) {
            myRenderer = gameObject.GetComponent<Renderer>();
        }
        myRenderer.enabled = false;
        int rand_x = 0;
        int rand_y = 0;
        int rand_z = 0;
        if (this.randomXRot) {
            rand_x = 1;
        }
        if (this.randomYRot) {
            rand_y = 1;
        }
        if (this.randomZRot) {
            rand_z = 1;
        }
        Vector3 sphererand = UnityEngine.Random.insideUnitSphere;
        // Each flagged axis gets a sphere component times 360, which is within -360 to 360
        // degrees, added to the current rotation; unflagged axes are multiplied by 0 and keep
        // their angle.
        this.transform.rotation = Quaternion.Euler(this.transform.rotation.eulerAngles + new Vector3(sphererand.x * rand_x * 360.0f, sphererand.y * rand_y * 360.0f, sphererand.z * rand_z * 360.0f));
        startTime = 0;
        // -1 marks the value as unset and becomes 0 here, so the -1 branches in Update apply only
        // if something sets it back to -1 after enabling.
        if (this.NumberOfFramesToCullFromEnd == -1) {
            this.NumberOfFramesToCullFromEnd = 0;
        }
    }

    protected void OnDisable()
    {
        // Update sets Destroying just before its own destroy, so this catches only disables that
        // did not come from finishing, such as a deactivated parent.
        if (DestroyOnFinish && !Destroying)
        {
            vp_Utility.Destroy(this.gameObject);
        }
    }

    void OnDestroy() {
        if(myRenderer != null) {
            // Renderer.materials returns this renderer's own material instances, so they are
            // destroyed along with the object.
            foreach (Material _material in myRenderer.materials) {
                UnityEngine.Object.Destroy(_material);
            }
        }

    }

    public float getProgressPercent() {
        // Fraction of the sheet played, e.g. 16 frames at 10 fps after 0.75 s: 7.5 / 15 = 0.5.
        // startTime runs on across loops, so completed loops are already in it.
        var progress = startTime * fps;
        return progress / (rows * columns - 1);
    }

    public bool ForcesON = true;
    /// <summary>
    /// Number of frames dropped from the end of the sheet; with loop on, the index wraps at
    /// rows*columns minus this count.
    /// </summary>
    public int NumberOfFramesToCullFromEnd = -1;
    void Update() {
        if (finished) {
            if (DestroyOnFinish) {
                Destroying = true;
                vp_Utility.Destroy(this.gameObject);
                if (CanDestroyParent)
                {
                    vp_Utility.Destroy(this.gameObject.transform.parent.gameObject);
                }
            }

            if (DisableOnFinish) {
                this.gameObject.SetActive(false);
            }
            if (DisableParentOnFinish) {
                this.transform.parent.gameObject.SetActive(false);
            }

            // Returning early keeps a finished animation on the last frame it wrote.
            return;
        }
        // UPDATES THE TIME IF ISN'T A MANUAL PLAY
        if (!manualPlay || (manualPlay && manualPlayGo)) {
            startTime += Time.deltaTime;
        }

        // Frame from elapsed time: StartingFrame 2 after 0.35 s at 20 fps gives 2 + 7 = 9. Abs
        // makes negative fps advance too, and the loop branch handles direction.
        int index = this.StartingFrame + (int)(startTime * Mathf.Abs(fps));

        // skip empty frames
        if (framesToSkip != null && framesToSkip.Count > 0)
        {
            // Each skipped frame also moves startTime forward one frame period, so later Updates
            // compute past it instead of landing on it again; with fps 0 only the index moves.
            while (framesToSkip.Contains(index % (rows * columns)))
            {
                ++index;
                if (fps != 0)
                {
                    startTime += 1f / Mathf.Abs(fps);
                }
            }
        }

        // ENABLING THE RENDERER IF NEEDED
        if (ForcesON) {
            if (!myRenderer.enabled) {
                myRenderer.enabled = true;
            }
        }

        // ANIMATION LOOPING & OFFSETTIG
        if (loop) {
            if (NumberOfFramesToCullFromEnd != -1) {
                // On a 4x4 sheet with 2 culled frames, the index wraps over 0 to 13.
                index %= (rows * columns) - NumberOfFramesToCullFromEnd;
            } else {
                index %= (rows * columns);
            }
            // Negative fps counts down from the end of the sheet: on a 4x4 sheet, index 3 becomes
            // 13.
            if (fps < 0) index = (rows * columns) - index;
        }
        else {
            // Once the elapsed frames pass the usable count, the index is set to the last usable
            // frame and the run is marked finished: 16 frames with 2 culled stops on 13.
            if (startTime * Mathf.Abs(fps) > (rows * columns) - NumberOfFramesToCullFromEnd) {
                if (NumberOfFramesToCullFromEnd != -1) {
                    index = (rows * columns) - NumberOfFramesToCullFromEnd;
                } else {
                    index = (rows * columns);
                }
                index--;
                finished = true;
            }
        }

        // forcedFrame overrides every Update until setFrame(-1), skipping the wrap above;
        // resetFrame applies to one Update and then clears itself.
        if (forcedFrame != -1) {
            index = forcedFrame;
        }

        if (resetFrame != -1) {
            index = resetFrame;
            resetFrame = -1;
        }

        // Skips the material writes while the frame is unchanged; the initial lastFrame of -1
        // makes the first frame always write.
        if (lastFrame == index) { return; }

        // Each cell spans 1/columns by 1/rows of UV space, widened by xOffset and yOffset; 4
        // columns with xOffset 0 gives 0.25.
        Vector2 ScaleAmount = new Vector2((float)((1.0d + xOffset) / (float)columns), (float)((1.0d + yOffset) / (float)rows));

        int _x = index % columns;
        int _y = index / columns;
        // Sheet rows count from the top while UV v counts from the bottom: on a 4x4 sheet, index 5
        // is column 1, row 1, giving offset (0.25, 0.5).
        Vector2 framePos = new Vector2(_x * ScaleAmount.x, 1.0f - ScaleAmount.y - (_y * ScaleAmount.y));

        // Without MatIndexToEffect only the main material changes, and _Illum is written only if
        // the material has it; listed material indices get _Illum whenever UseIllum is set.
        if (MatIndexToEffect == null || MatIndexToEffect.Length == 0) {
            myRenderer.material.SetTextureOffset("_MainTex", framePos);
            if (!DontEffectScale) {
                myRenderer.material.SetTextureScale("_MainTex", ScaleAmount);
            }
            if (UseIllum && myRenderer.material.HasProperty("_Illum")) {
                myRenderer.material.SetTextureOffset("_Illum", framePos);
                if (!DontEffectScale) {
                    myRenderer.material.SetTextureScale("_Illum", ScaleAmount);
                }
            }
        }
        else {

            for(int en = 0; en < MatIndexToEffect.Length; en++) {
                int matIndex = MatIndexToEffect[en];
                myRenderer.materials[matIndex].SetTextureOffset("_MainTex", framePos);
                if (!DontEffectScale) {
                    myRenderer.materials[matIndex].SetTextureScale("_MainTex", ScaleAmount);
                }
                if (UseIllum) {
                    myRenderer.materials[matIndex].SetTextureOffset("_Illum", framePos);
                    if (!DontEffectScale) {
                        myRenderer.materials[matIndex].SetTextureScale("_Illum", ScaleAmount);
                    }
                }
            }
        }

        // played resets whenever the index differs from the frame that last fired, so each arrival
        // at a listed frame plays once, including on later loops.
        if (triggerIndex != index) {
            played = false;
        }
        for (int i = 0; i < framesToPlayAudio.Length; i++) {
            if (index == framesToPlayAudio[i] && audioToPlay != null && !played) { // will player the sound
                audioToPlay.Play();
                played = true;
                triggerIndex = index;
            }
        }
        lastFrame = index;
    }

    // OFFSETS
    public int forcedFrame = -1;
    /// <summary>
    /// Passing -1 releases the forced frame and returns to time-driven playback.
    /// </summary>
    public void setFrame(int f) {
        forcedFrame = f;
    }
    /// <summary>
    /// Set to a frame index to show that frame for one Update, which then resets it to -1.
    /// </summary>
    public int resetFrame = -1;


    // RANDOM ROTS
    public bool randomXRot;
    public bool randomYRot;
    public bool randomZRot;
    public bool DontEffectScale;
    public bool UseIllum;
    public int[] MatIndexToEffect;

    protected int lastFrame = -1;
    /// <summary>
    /// Only has an effect when manualPlay is set, and nothing here clears manualPlayGo afterwards.
    /// </summary>
    public void Play() {
        manualPlayGo = true;
    }

    protected bool Destroying;

	/// <summary>
	/// Writes a frame directly, ignoring xOffset, yOffset, _Illum, MatIndexToEffect and lastFrame;
	/// f 5 on a 4x4 sheet gives offset (0.25, 0.5).
	/// </summary>
	public void ShowFrame(int f) {
		
		Vector2 ScaleAmount = new Vector2(1.0f / columns, 1.0f / rows);

		int _x = f % columns;
		int _y = f / columns;
		Vector2 framePos = new Vector2(_x * ScaleAmount.x, 1.0f - ScaleAmount.y - (_y * ScaleAmount.y));

		myRenderer.material.SetTextureOffset ("_MainTex", framePos);
		if(!DontEffectScale) {
			myRenderer.material.SetTextureScale ("_MainTex", ScaleAmount);
		}
	}
}
