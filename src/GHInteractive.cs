/*
 * A pressable object that works only after DelayBeforeUsable seconds and only while
 * RestrictionObject is unset. It fades its localized floating name in near the player and out away
 * from them. When the player has it selected, presses Interact and the camera is within
 * MaxInteractDistance, it fires onPressed and OnPressedEvent, hides the name and removes this
 * component, so it triggers only once.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class GHInteractive : MonoBehaviour 
{
	private Text MyText;
	private float TextAlpha;

	public string FloatingNameKey;
	bool selected;
	public UnityEngine.Events.UnityEvent OnPressedEvent;
	public GameObject RestrictionObject;
	public float DelayBeforeUsable;
	float timer;
	public delegate void Pressed();
	public event Pressed onPressed;

	public float MaxInteractDistance= 1.5f, NameRadius = 6;
	float FadeSpeed = 2;

	// Use this for initialization
	protected virtual void Start () 
	{
		if (FloatingNameKey != "")
		{
			MyText = GetComponentInChildren <Text>();
			MyText.text = SmartLocalization.LanguageManager.Instance.GetTextValue(FloatingNameKey);
			MyText.color = new Color (255, 255, 255, 0);
		}
	}
	
	// Update is called once per frame
	protected virtual void Update () 
	{
        // While RestrictionObject is set, even the delay timer does not advance.
        if (RestrictionObject != null  )
            return;

        if (timer < DelayBeforeUsable) {
			timer += Time.deltaTime;
			return;
		}
		if (FloatingNameKey != "")
		{
			//Change Alphas
			if (Vector3.Distance(transform.position, StrafeMan_Controller.playerComponent.transform.position) < NameRadius)
			{
				TextAlpha += FadeSpeed * Time.deltaTime;
			}
			else
			{
				TextAlpha -= FadeSpeed * Time.deltaTime;
			}
			// Alpha rises or falls at FadeSpeed per second, so a full fade takes half a second.
			TextAlpha = Mathf.Clamp (TextAlpha, 0f, 1f);
			MyText.color = new Color (255, 255, 255, TextAlpha );
		}

		if (StrafeMan_Controller.playerComponent.selectedButton == gameObject && Input.GetButtonDown("Interact") && Vector3.Distance(StrafeMan_Controller.playerComponent.myCamera.transform.position, transform.position) <= MaxInteractDistance)
		{
			if (onPressed != null)onPressed ();
			OnPressedEvent.Invoke ();
			if (MyText != null)MyText.color = new Color(255, 255, 255, 0);
			Destroy (this);
		}
		
	}
}
