/*
 * Plays a sprite sequence on a UI Image at FPS frames per second using unscaled time, so it keeps
 * running while the game is paused. Frame events fire when the whole-number frame changes. At the
 * end it either holds the last frame, optionally destroying its parent, or restarts after a delay
 * and stops if Loop is off.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class ImageAnimator : MonoBehaviour
{
    public float FPS = 10;
    public bool Loop = true;
    public bool Play = true;
    public Sprite[] Frames;
    private Image MyImage;
    /// <summary>
    /// Fractional frame position; its floor picks the sprite shown.
    /// </summary>
    private float CurrentFrame = 0;
    private int LastFrame;
    public float DelayBetweenLoops;
    private float DelayTimer;
    public bool NoLoop;
    public bool DestroyParentOnFinish;

    public FrameEvent[] FrameEvents;
    [System.Serializable]
    public struct FrameEvent
    {
        public int frame;
        public UnityEngine.Events.UnityEvent Event;
    }
    

    // Use this for initialization
    void Start()
    {
        MyImage = GetComponent<Image>();
        // Removes only this component when there is no Image or no frames, so Update never runs
        // without them.
        if (MyImage == null)
        {
            Debug.Log("No Image Component Attached");
            Destroy(this);
        }
        else if (Frames != null && Frames.Length > 0)
        {
            MyImage.sprite = Frames[Mathf.FloorToInt(CurrentFrame)];
            LastFrame = Mathf.FloorToInt(CurrentFrame);

        }
        else
        {
            Debug.Log("No frames attached.");
            Destroy(this);
        }
    }

    // Update is called once per frame
    void Update()
    {
        if (Play)
        {
            if (DelayTimer <= 0)
            {
                // With FPS 10 and a 0.05 second frame this moves 0.5, so the sprite changes about
                // every other frame.
                CurrentFrame += FPS * Time.unscaledDeltaTime;
                int Index = Mathf.FloorToInt(CurrentFrame);



                // Events match the new floor index only, so with a large time step the events of
                // any skipped frames do not fire.
                if (FrameEvents != null && Index != LastFrame)
                {
                    for (int i = 0; i < FrameEvents.Length; i++)
                    {
                        FrameEvent FE = FrameEvents[i];
                        if (FE.frame == Index)
                        {
                            if (FE.Event != null)
                                FE.Event.Invoke();
                        }
                    }
                }

                if (Index > LastFrame)
                {
                    // Past the last sprite, NoLoop holds the final frame and returns without
                    // moving LastFrame. Otherwise the position resets to 0, the first sprite is
                    // shown, and the loop delay starts.
                    if (Index >= Frames.Length)
                    {
                        if (NoLoop)
                        {
                            if (DestroyParentOnFinish)
                            {
                                Destroy(transform.parent.gameObject);
                            }
                            MyImage.sprite = Frames[Frames.Length - 1];
                            return;
                        }
                        else
                        {
                            CurrentFrame = 0;
                            Index = 0;
                            DelayTimer = DelayBetweenLoops;
                            if (!(Loop))
                            {
                                Play = false;
                            }
                        }
                    }
                    MyImage.sprite = Frames[Index];
                    LastFrame = Index;
                }




            }
            else
            {
                DelayTimer -= Time.unscaledDeltaTime;
            }
        }
    }
}
