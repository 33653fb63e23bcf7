/*
 * Implements a slider drawn as text: a row of SliderPips characters with one marker placed by a
 * value clamped to 0..1, which is reported through OnSliderChange. Start spawns a MouseScroller
 * prefab beside the slider and adds a ScrollingSliders component, links both to this slider and
 * its child Header, and finds the canvas camera. While the pointer is held, Update turns the
 * mouse's horizontal distance from the marked pip into whole pip steps and snaps the value to a
 * pip center.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.UI;
using Object = UnityEngine.Object;
using System.Text;

public class LoFiSlider : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
{

    [SerializeField]
    protected int SliderPips = 10;

    [SerializeField]
    protected char SliderMarker = '*';

    [SerializeField]
    protected char SliderEmpty ='-';

    [SerializeField]
    protected Text PositiveButton;

    [SerializeField]
    protected Image PositiveBackground;

    [SerializeField]
    protected Text NegativeButton;

    [SerializeField]
    protected Image NegativeBackground;
    [SerializeField]
    protected Text SliderBar;

    public float SliderValue
    {
        get { return m_sliderValue; }
        set {
            // Clamps and redraws, always informing listeners.
            m_sliderValue = Mathf.Clamp01(value);
            UpdateBar(m_sliderValue);
        }
    }

    private float m_sliderValue;
    private StringBuilder m_sliderBuilder;
    /// <summary>
    /// Built on first use as SliderPips empty characters. Later changes to SliderPips do not resize
    /// it.
    /// </summary>
    private StringBuilder SliderTextBuilder {
        get {
            if(m_sliderBuilder == null) {
                m_sliderBuilder = new StringBuilder(string.Empty);
                for(int i = 0; i < SliderPips; i++) {
                    m_sliderBuilder.Append (SliderEmpty);
                }
            }
            return m_sliderBuilder;
        }
    }
    /// <summary>
    /// Holds 1 / SliderPips, set in Start. UpdateBar divides by it, so no value may be set before
    /// Start.
    /// </summary>
    private float perPipValue;
    private int previousPipMarkerPos;

	[SerializeField]
	public float DefaultValue = 0.05f;

	void Start() {
		this.negHdr = this.gameObject.GetComponentInChildren<Header> ();
		GameObject scrollers = Instantiate(Resources.Load ("MouseScroller")) as GameObject;
		RectTransform scrollerRT = scrollers.GetComponent<RectTransform> ();
		ScrollingSliders scrollerSL = scrollers.GetComponent<ScrollingSliders> ();
		scrollerSL.negHdr = this.negHdr;
        scrollerRT.parent = this.transform.parent;
        scrollerRT.localPosition = Vector3.zero;
        // Under the pause menu the scroller gets a fixed 210x65 size and the canvas is three
        // parents up; elsewhere the canvas is five parents up.
        if (this.transform.parent.parent.name == "PauseMenuBase") {
            scrollerRT.sizeDelta = new Vector2(210, 65); //if it's children of pausemenu slider use dimensions
        }
        scrollerRT.localScale = Vector3.one;
        scrollerSL.slider = this;
        // Inserting the scroller at the slider's index pushes the slider after it, so the slider
        // renders on top.
        scrollerRT.SetSiblingIndex(this.transform.GetSiblingIndex());
		ScrollingSliders sliderHoverController = this.gameObject.AddComponent<ScrollingSliders>();
		sliderHoverController.negHdr = this.negHdr;
        sliderHoverController.slider = this;
        if (this.transform.parent.parent.name == "PauseMenuBase")
        {
            this.cam = this.transform.parent.parent.parent.GetComponent<Canvas>().worldCamera;
        }
        else
        {
            this.cam = this.transform.parent.parent.parent.parent.parent.GetComponent<Canvas>().worldCamera;
        }
        this.perPipValue = 1.0f / (float)this.SliderPips;
        // Starts at DefaultValue without firing OnSliderChange. With 10 pips, 0.05 lands on pip 0.
        this.UpdateSliderValue(this.DefaultValue, false);

        this.re = SliderBar.rectTransform;
        // Left edge of the bar's rect in its local space, at the rect's vertical center.
        this.rectStart = re.rect.center - new Vector2(re.rect.width / 2, 0);
    }

    private bool clicked;
    private Camera cam;
    private RectTransform re;
    private Vector3 rectStart;
    private Header negHdr;
    public void OnPointerDown(PointerEventData data)
    {
        this.clicked = true;
    }

    public void OnPointerUp(PointerEventData data)
    {
        this.clicked = false;
    }

    void Update() {
        if (this.clicked) {
            if (this.negHdr == null || this.negHdr.Controllable) {
                // The screen x of the marked pip's left edge and the screen width of one step
                // give, after rounding, how many pips to move. For example, a 20 px step with the
                // mouse 45 px right of that edge gives 2. A mouse within half a step of the edge
                // gives 0, which only re-snaps.
                Vector2 sliderLeftPos = new Vector3(this.rectStart.x + this.previousPipMarkerPos / 9f * this.re.rect.width, 0, 0);
                Vector2 sliderRightPos = new Vector3(this.rectStart.x + (this.previousPipMarkerPos + 1) / 9f * this.re.rect.width, 0, 0);
                Vector2 sliderLeft = new Vector3(this.rectStart.x + (this.previousPipMarkerPos - 1) / 9f * this.re.rect.width, 0, 0);
                float leftSize = this.cam.WorldToScreenPoint (this.re.TransformPoint (sliderLeftPos)).x;
                float rightSize = this.cam.WorldToScreenPoint (this.re.TransformPoint (sliderRightPos)).x - leftSize;
                float point = Input.mousePosition.x - leftSize;
                int mult = Mathf.RoundToInt (point / rightSize);
                this.Increment (mult, true);
            }
        }
    }

    public void UpdateSliderValue(float value, bool informListeners = true) {
        this.m_sliderValue = Mathf.Clamp01(value);
        this.UpdateBar(this.m_sliderValue, informListeners);
    }
    private void UpdateBar(float value, bool informListeners = true) {
        // Integer division picks the pip, clamped so that 1.0 still maps to the last one. With 10
        // pips, 0.45 gives 4 and 1.0 gives 9.
        int pipMarkerPos = Mathf.Clamp((int)(value / this.perPipValue), 0, SliderPips - 1);
       
        // Clearing the old marker before drawing the new one keeps exactly one marker in the text.
        this.SliderTextBuilder[this.previousPipMarkerPos] = this.SliderEmpty;
        this.SliderTextBuilder[pipMarkerPos] = this.SliderMarker;
        this.SliderBar.text = this.SliderTextBuilder.ToString();
        this.previousPipMarkerPos = pipMarkerPos;
        if(informListeners && this.OnSliderChange != null) {
            this.OnSliderChange.Invoke(this.SliderValue);
        }
    }

    public void Increment() {
        this.Increment(1, true);
    }
    public void Increment(int inc, bool snap) {
        if(snap) {
            // Snap mode steps whole pips from the current pip and lands on a pip center. With 10
            // pips, 0.35 plus one step gives pip 4 and value 0.45. Results are clamped to
            // 0.05..0.95.
            int sliderPipValue = Mathf.Clamp(Mathf.FloorToInt(this.SliderValue * this.SliderPips), 0, this.SliderPips);
            sliderPipValue += inc;
            float offset = this.perPipValue * 0.5f;
            this.SliderValue = Mathf.Clamp(sliderPipValue * this.perPipValue + offset, offset, 1f - offset);
        } else {
            // Otherwise the value moves by whole pip widths, and the setter clamps it to 0..1.
            this.SliderValue += this.perPipValue * inc;
        }
    }

    public void Decrement() {
        this.Decrement(1, true);
    }
    public void Decrement(int dec, bool snap) {
        // Negates the count and reuses Increment.
        this.Increment(-dec, snap);
    }

    [SerializeField]
    private SliderChangeEvent OnSliderChange;

    [Serializable]
    public class SliderChangeEvent : UnityEvent<float> { }
}
