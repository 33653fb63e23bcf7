/*
 * Plays Images as a flipbook at FPS, using unscaled time so it keeps running while timeScale is 0.
 * Each frame goes to either the renderer's material or a RawImage.
 */
using UnityEngine;
using UnityEngine.UI;

public class NickAnimator : MonoBehaviour {
    public Texture2D[] Images;
	protected Renderer myRenderer;
    protected RawImage rawUI;
    protected float _FrameLength;
    protected float _Time;
    public int CurrentFrame;
    public int totalFrames;
    public bool Finished;
    public int FPS = 1;
    public bool Loop = true;
    public bool useRawUI = false;

    private void Start()
    {
        if (myRenderer == null)
            myRenderer = GetComponent<Renderer>();
        if (useRawUI && rawUI == null)
            rawUI = GetComponent<RawImage>();
        SetFrame(CurrentFrame);
    }

    public void Reset()
    {
        if (myRenderer == null)
            myRenderer = GetComponent<Renderer>();
        CurrentFrame = 0;
        totalFrames = 0;
        _Time = 0;
        Finished = false;
        SetFrame(CurrentFrame);
    }

    private void Update()
    {
        // Leftover time is carried over: at FPS 4 (0.25 s per frame) with 0.6 s gathered, it
        // advances 2 frames and keeps 0.1 s.
        _FrameLength = 1f / FPS;
        _Time += Time.unscaledDeltaTime;
        int FramesToMove = (int)(_Time / _FrameLength);

        if (FramesToMove > 0)
        {
            _Time = _Time % _FrameLength;
            CurrentFrame += FramesToMove;
            totalFrames += FramesToMove;
            // Wraps the frame index around the image count.
            CurrentFrame = CurrentFrame % Images.Length;

            // Without Loop, it stops once totalFrames reaches Images.Length and leaves the last
            // shown frame on screen. With 3 images, it shows frames 1 and 2, and at the third step
            // sets Finished while image 2 stays visible.
            if (Loop || totalFrames < Images.Length)
            {
                SetFrame(CurrentFrame);
            }
            else
            {
                Finished = true;
            }
        }
    }

    private void SetFrame(int i)
    {
        // The RawImage is used only if it was found, and it is only looked up when useRawUI is
        // set.
        if (!rawUI)
            myRenderer.material.mainTexture = Images[i];
        else
            rawUI.texture = Images[i];
    }

    public void SetFPS(int fps)
    {
        FPS = fps;
    }
}
