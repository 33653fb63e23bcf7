/*
 * Drives one menu header: it switches its text, image, outline and background between a toggled
 * and an untoggled look, plays a navigation sound, and invokes OnSubmit when clicked while
 * selected. Start registers Select, Deselect, Move and Cancel handlers on an EventTrigger and a
 * click handler on any Button. The menu controller's EventSystem decides which header counts as
 * selected. Toggle flips the state, so callers first set Toggled to the opposite of what they
 * want. The extension class finds or creates the EventTrigger entry for an event type, so each
 * type keeps a single entry.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using System;
using Rewired;
using UnityEngine.EventSystems;
using UnityEngine.Audio;

public class Header : MonoBehaviour
{
	[SerializeField]
	private Color UntoggledColorForeground;
	[SerializeField]
	private Color UntoggledColorBackground;
	[SerializeField]
	private Color ToggledColorForeground;
	[SerializeField]
	private Color ToggledColorBackground;

    /// <summary>
    /// Seconds left before another submit is accepted. Update counts it down on unscaled time, so
    /// it keeps running while Time.timeScale is zero, and it goes below zero when idle.
    /// </summary>
    float HeaderClickCooldown = 0;

	[SerializeField]
    private Text ForegroundElement;
    [SerializeField]
    private Image ForegroundImage;

    [SerializeField]
    private Text[] SecondaryTextElement;

    [SerializeField]
    private Image BackgroundElement;

	[SerializeField]
	private bool ToggleBackgroundElementActiveState = false;

	[SerializeField]
	private bool AllowResizeOfBackground;
	[SerializeField]
	private bool AllowResizeOfEverything;
	[SerializeField]
	private Vector2 ResizePad;
	[SerializeField]
	private Vector2 ResizeOffset;
	[SerializeField]
	private bool fullBarLength = false;
	[SerializeField]
	private float fullBarLengthWidth = 1695;
	[SerializeField]
	private bool dontResizeBackground = false;

	/// <summary>
	/// Stays zero until the first Toggle in full-bar mode, which sets it to (fullBarLengthWidth,
	/// 0). A resize before that gives the full-bar background zero width.
	/// </summary>
	private Vector2 fullBarLengthOffset = Vector2.zero;

	[HideInInspector]
	public bool usedAsTab = false;

	[SerializeField]
	public bool Controllable = true;

	/// <summary>
	/// Shared by every header. The first selected header whose Update sees it set untoggles itself
	/// and clears it.
	/// </summary>
	public static bool DeselectCurrent = false;

	[SerializeField]
	public KeyCode HotKey = KeyCode.None;

	[SerializeField]
	public UnityEvent OnSubmit;
	[SerializeField]
	private OnToggledEvent OnToggled;

	[SerializeField]
	private AudioMixerGroup group = null;

    public bool StayDisabled = false;

	private bool Selected = false;

	private Outline textOutline;

	/// <summary>
	/// Supplies the EventSystem used for selection checks. It must be assigned before any select,
	/// deselect or submit event reaches this header, and before Start when a joystick is connected.
	/// </summary>
	public BaseMenuController CurrentMenuController
	{
		protected get;
		set;
	}

	public string HeaderText
	{
		get { return this.ForegroundElement.text; }
		// Changing the text re-runs the enabled resize, so the background follows the new
		// preferred width.
		set
		{
			this.ForegroundElement.text = value;
			if (this.AllowResizeOfEverything)
				this.ResizeEverything();
			else if (this.AllowResizeOfBackground)
				this.ResizeBackgroundToText();
		}
	}

	[HideInInspector]
	public bool Toggled = false;

	public bool IsToggled
	{
		get { return this.Toggled; }
	}

    private AudioSource _audioSource;
    /// <summary>
    /// Reuses an AudioSource already on the object or adds one. It then configures it once to play
    /// the options navigation clip as a quiet, centered 2D sound.
    /// </summary>
    private AudioSource audioSource {
        get
        {
            if (this._audioSource == null)
            {
                this._audioSource = this.gameObject.GetComponent<AudioSource>();
                if (this._audioSource == null)
                    this._audioSource = this.gameObject.AddComponent<AudioSource>();
                this._audioSource.clip = Resources.Load("SFX/MainMenu/Options/OptionsMenu_Nav_A") as AudioClip;
                this._audioSource.spatialBlend = 0;
                this._audioSource.volume = 0.1f;
                this._audioSource.panStereo = 0.0f;
            }
            return this._audioSource;
        }
    }

	void Start()
	{
		// Reuses an existing EventTrigger, so listeners added elsewhere stay. AddListenerForEvent
		// appends to the trigger's entry for each type.
		EventTrigger trigger = this.gameObject.GetComponent<EventTrigger> ();
		if (trigger == null) {
			trigger = this.gameObject.AddComponent<EventTrigger>();
		}
		Button button = this.gameObject.GetComponent<Button> ();
		trigger.AddListenerForEvent (EventTriggerType.Select, SelfSelect);
		trigger.AddListenerForEvent (EventTriggerType.Deselect, SelfDeselect);
		trigger.AddListenerForEvent (EventTriggerType.Move, SelectToggle);
		trigger.AddListenerForEvent (EventTriggerType.Cancel, DeselectToggle);
		if (button != null) {
			// add listener for click/tap event here
			button.onClick.AddListener (SubmitClick);
		}

		// get outline for color matching
		this.textOutline = this.ForegroundElement.GetComponent<Outline> ();

		// With a controller connected, a header that already holds selection when the menu opens
		// gets its highlight at once.
		if (ReInput.controllers.joystickCount > 0 && this.CurrentMenuController.EventSystem.currentSelectedGameObject == this.gameObject)
			SelectToggle ();
	}

	/// <summary>
	/// Presetting Toggled to false makes Toggle's flip always end in the toggled look. It is
	/// ignored while header keys are disallowed or the header is not controllable.
	/// </summary>
	public void SelectToggle(BaseEventData eventData = null)
	{
		if (!PauseAnimator.AllowHeaderKeys || !this.Controllable)
			return;
		this.Selected = true;
		this.Toggled = false;
		this.Toggle (eventData);
    }

	/// <summary>
	/// Presetting true makes Toggle end in the untoggled look. Unlike SelectToggle, it also runs
	/// for an uncontrollable header, which Update relies on.
	/// </summary>
	public void DeselectToggle(BaseEventData eventData = null)
	{
		this.Selected = false;
		this.Toggled = true;
		this.Toggle (eventData);
	}

    /// <summary>
    /// Presetting the inverse makes the final state equal toggleState. For example,
    /// ForceToggle(true) sets Toggled to false and Toggle flips it to true.
    /// </summary>
    public void ForceToggle(bool toggleState)
    {
        if (!this.Controllable)
            return;

        this.Toggled = !toggleState;
        this.Selected = toggleState;
        this.Toggle();
    }

	/// <summary>
	/// A tab header always ends toggled, so for it Toggle only refreshes colors and size.
	/// </summary>
	public void Toggle(BaseEventData eventData = null)
	{
		if (this.fullBarLength)
			this.fullBarLengthOffset = new Vector2 (this.fullBarLengthWidth, 0);
		this.Toggled = !this.Toggled;
		if (this.usedAsTab)
			this.Toggled = true;
		if (this.Toggled)
		{
			this.ForegroundElement.color = this.ToggledColorForeground;
			if (this.ForegroundImage != null)
				this.ForegroundImage.color = this.ToggledColorForeground;
			// Secondary texts follow the foreground color only in full-bar mode.
			if (this.SecondaryTextElement.Length > 0 && this.fullBarLength) {
				for (int i = 0; i < this.SecondaryTextElement.Length; i++) {
					this.SecondaryTextElement[i].color = this.ToggledColorForeground;
				}
			}
			this.BackgroundElement.color = this.ToggledColorBackground;
			// The outline takes the background color with alpha forced to 1, so a translucent
			// background still gives an opaque outline.
			if (this.textOutline != null) {
				Color ccc = this.ToggledColorBackground;
				ccc.a = 1.0f;
				this.textOutline.effectColor = ccc;
			}

			// In this mode the background is visible only while toggled, and the navigation sound
			// plays on each switch to toggled.
			if(this.ToggleBackgroundElementActiveState)
			{
				this.BackgroundElement.enabled = true;
	            if (this.audioSource)
	            {
	                this.audioSource.Play();
					this.audioSource.outputAudioMixerGroup = this.group;
	            }
			}
		}
		else
		{
			this.ForegroundElement.color = this.UntoggledColorForeground;
			if (this.ForegroundImage != null)
				this.ForegroundImage.color = this.UntoggledColorForeground;

			if (this.SecondaryTextElement.Length > 0 && this.fullBarLength) {
				for (int i = 0; i < this.SecondaryTextElement.Length; i++) {
					this.SecondaryTextElement[i].color = this.UntoggledColorForeground;
				}
			}

			this.BackgroundElement.color = this.UntoggledColorBackground;
			if (this.textOutline != null) {
				Color ccc = this.UntoggledColorBackground;
				ccc.a = 1.0f;
				this.textOutline.effectColor = ccc;
			}

			if(this.ToggleBackgroundElementActiveState)
				this.BackgroundElement.enabled = false;
		}
		if (this.AllowResizeOfEverything)
			this.ResizeEverything();
		else if (this.AllowResizeOfBackground)
			this.ResizeBackgroundToText();
	}

	/// <summary>
	/// Claims the EventSystem selection for this header but leaves its colors alone. It is ignored
	/// while ControlsSubMenuController.keybindTime is set.
	/// </summary>
	private void SelfSelect(BaseEventData eventData = null)
	{
		if (!PauseAnimator.AllowHeaderKeys || !this.Controllable || ControlsSubMenuController.keybindTime)
			return;
		this.CurrentMenuController.EventSystem.SetSelectedGameObject(this.gameObject);
		Selected = true;
	}

	/// <summary>
	/// Acts only if this header is still the EventSystem's current selection, so a late Deselect
	/// event cannot clear another header's selection.
	/// </summary>
	public void SelfDeselect(BaseEventData eventData = null)
	{
		if (this.CurrentMenuController.EventSystem.currentSelectedGameObject == this.gameObject) {
			this.CurrentMenuController.Deselect ();
			Selected = false;
		}
	}

	void Update()
	{
        this.HeaderClickCooldown -= Time.unscaledDeltaTime;
		// A selected header untoggles itself when DeselectCurrent is raised or it stops being
		// controllable. It then drops Selected so this happens once.
		if (this.Selected) {
			if (DeselectCurrent || !this.Controllable) {
				DeselectToggle ();
				this.Selected = false;
				DeselectCurrent = false;
			}
		}
	}

	private void SubmitClick()
	{
		this.Submit ();
	}

	/// <summary>
	/// Accepts a submit only after the 0.2 s cooldown, only for the header the EventSystem has
	/// selected, and only while ControlsSubMenuController.keybindTimeLast is at or below zero.
	/// </summary>
	private void Submit(BaseEventData eventData = null)
	{
        if (this.HeaderClickCooldown > 0 || !PauseAnimator.AllowHeaderKeys || !this.Controllable)
            return;

		if (this.CurrentMenuController.EventSystem.currentSelectedGameObject == this.gameObject && this.OnSubmit != null && ControlsSubMenuController.keybindTimeLast <= 0)
        {
			this.OnSubmit.Invoke();
            if (this.audioSource)
            {
                this.audioSource.Play();
				this.audioSource.outputAudioMixerGroup = this.group;

            }
            this.HeaderClickCooldown = 0.2f;
        }
	}

	/// <summary>
	/// Sets this header's width to the text's preferred width. The text rect gets that width too,
	/// except in full-bar mode. The background is then sized by mode: full bar uses
	/// fullBarLengthOffset.x (for example 1695), dontResizeBackground keeps its size, and otherwise
	/// it matches the text width. Finally the text is anchored at zero and the background at
	/// ResizeOffset.
	/// </summary>
	public void ResizeEverything()
	{
		RectTransform rt = this.GetComponent<RectTransform> ();
		float startX = rt.anchoredPosition.x - rt.sizeDelta.x * 0.5f * rt.localScale.x;
		Vector2 textSize = new Vector2 (this.ForegroundElement.preferredWidth, this.ForegroundElement.preferredHeight);
		rt.sizeDelta = new Vector2 (this.ForegroundElement.preferredWidth, rt.sizeDelta.y);
		if (!this.fullBarLength)
			this.ForegroundElement.rectTransform.sizeDelta = new Vector2 (this.ForegroundElement.preferredWidth, this.ForegroundElement.rectTransform.sizeDelta.y);
		if (this.fullBarLength)
			this.BackgroundElement.rectTransform.sizeDelta = new Vector2 (0, this.BackgroundElement.rectTransform.sizeDelta.y) + this.fullBarLengthOffset;
		else if (this.dontResizeBackground)
			this.BackgroundElement.rectTransform.sizeDelta = new Vector2 (this.BackgroundElement.rectTransform.sizeDelta.x, this.BackgroundElement.rectTransform.sizeDelta.y);
        else
            this.BackgroundElement.rectTransform.sizeDelta = new Vector2 (this.ForegroundElement.preferredWidth, this.BackgroundElement.rectTransform.sizeDelta.y);

		this.ForegroundElement.rectTransform.anchoredPosition = Vector2.zero;

		if (!this.dontResizeBackground)
			this.BackgroundElement.rectTransform.anchoredPosition = Vector2.zero + this.ResizeOffset;
	}

	/// <summary>
	/// Sizes the background like ResizeEverything, except that a full bar takes the text's
	/// preferred height and the default case adds ResizePad.x to the width.
	/// </summary>
	public void ResizeBackgroundToText()
	{
		Vector2 textSize = new Vector2 (this.ForegroundElement.preferredWidth, this.ForegroundElement.preferredHeight);
		Vector2 totalSize = textSize + this.ResizePad;

		if (this.fullBarLength)
			this.BackgroundElement.rectTransform.sizeDelta = new Vector2 (0, this.ForegroundElement.preferredHeight) + this.fullBarLengthOffset;
		else if (this.dontResizeBackground)
			this.BackgroundElement.rectTransform.sizeDelta = new Vector2 (this.BackgroundElement.rectTransform.sizeDelta.x, this.BackgroundElement.rectTransform.sizeDelta.y);
        else
            this.BackgroundElement.rectTransform.sizeDelta = new Vector2 (this.ForegroundElement.preferredWidth + ResizePad.x, this.BackgroundElement.rectTransform.sizeDelta.y);

		RectTransform parentRect = this.ForegroundElement.rectTransform.parent.GetComponent<RectTransform>();
		Vector2 parentOffset = new Vector2 (parentRect.sizeDelta.x * this.ForegroundElement.rectTransform.anchorMin.x, parentRect.sizeDelta.y * this.ForegroundElement.rectTransform.anchorMin.y);
		Vector3 foregroundObjectCenter = this.ForegroundElement.rectTransform.TransformPoint (this.ForegroundElement.rectTransform.rect.center);
		Vector3 parentObjectCenter = parentRect.TransformPoint (parentRect.rect.center);
		// The text's center relative to its parent's center, converted from world to parent-local
		// units by dividing every axis by the parent's x scale.
		Vector3 Offset = (foregroundObjectCenter - parentObjectCenter)/parentRect.lossyScale.x;
		Vector3 newPosition = Offset;
		// Shifts the background left by the padded width times the text's left anchor. For
		// example, 100 wide text with pad 20 and anchorMin.x 0.5 gives -60.
		Vector2 newAnchorPosition = new Vector2 (totalSize.x * -this.ForegroundElement.rectTransform.anchorMin.x, 0);
		if (!this.dontResizeBackground)
			this.BackgroundElement.rectTransform.anchoredPosition = newAnchorPosition + (Vector2)Offset + this.ResizeOffset;

	}

	// Events
	[Serializable]
	public class OnToggledEvent : UnityEvent<bool> {}
}

public static class EventSystemExtensionsForHeader
{
	/// <summary>
	/// Returns the first entry with the given event type, or null if there is none.
	/// </summary>
	public static EventTrigger.Entry GetEntryForEvent(this EventTrigger eventTrigger, EventTriggerType eventTriggerType)
	{
		// Find existing entry for event type (if one exists)
		var triggerList = eventTrigger.triggers;
		for (int i = 0; i < triggerList.Count; i++)
		{
			var trigger = triggerList[i];
			if (trigger.eventID == eventTriggerType)
			{
				return trigger;
			}
		}

		return null;
	}

	/// <summary>
	/// Creates the entry and its callback only when missing, so repeated calls stack listeners on
	/// one entry per event type.
	/// </summary>
	public static void AddListenerForEvent(this EventTrigger eventTrigger, EventTriggerType eventTriggerType, UnityEngine.Events.UnityAction<BaseEventData> eventListener)
	{
		// find or create entry
		var entry = eventTrigger.GetEntryForEvent(eventTriggerType);
		if (entry == null)
		{
			// Create new entry
			entry = new EventTrigger.Entry();
			entry.eventID = eventTriggerType;

			// Add trigger entry to trigger list
			eventTrigger.triggers.Add(entry);
		}

		// add event listener
		EventTrigger.TriggerEvent trigger = entry.callback;
		if (trigger == null)
		{
			trigger = new EventTrigger.TriggerEvent();
			entry.callback = trigger;
		}
		trigger.AddListener(eventListener);
	}
}
