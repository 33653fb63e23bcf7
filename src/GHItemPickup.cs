/*
 * A world item that waits until the GoingHome intro is over, then fades its localized name in
 * within NameRadius of the player and out beyond it. When the player is within four units, has it
 * selected and presses Interact, the item name is added to the GoingHome inventory and the label
 * is hidden. Unless KeepModelAfterUse is set, ObjectToDestroyOnUse (this object by default) is
 * destroyed.
 */
using UnityEngine;
using UnityEngine.UI;

public class GHItemPickup : MonoBehaviour 
{
	private Text MyText;
	private float TextAlpha;
	public bool KeepModelAfterUse;
	public GameObject ObjectToDestroyOnUse;
	public string ItemName,FloatingNameKey;
	bool ShowText;
	float pickUpRadius = 4f;

	public float NameRadius = 6;
	float FadeSpeed = 2;
	// Use this for initialization
	void Start () 
	{
		if (ObjectToDestroyOnUse == null) ObjectToDestroyOnUse = gameObject;
		MyText = GetComponentInChildren <Text>();
		MyText.text = SmartLocalization.LanguageManager.Instance.GetTextValue(FloatingNameKey);
		MyText.color = new Color (255, 255, 255, 0);
	}
	
	// Update is called once per frame
	void Update () 
	{
		if (GoingHome.TheGoingHome == null || !GoingHome.TheGoingHome.OutOfIntro) return;
		//Change Alphas
		if (Vector3.Distance(transform.position, StrafeMan_Controller.playerComponent.transform.position) < NameRadius)
		{
			TextAlpha += FadeSpeed * Time.deltaTime;
		}
		else
		{
			TextAlpha -= FadeSpeed * Time.deltaTime;
		}
		TextAlpha = Mathf.Clamp (TextAlpha, 0f, 1f);
		MyText.color = new Color (255, 255, 255, TextAlpha );

		if (Vector3.Distance(transform.position, StrafeMan_Controller.playerComponent.transform.position) < pickUpRadius && StrafeMan_Controller.playerComponent.selectedButton == gameObject && Input.GetButtonDown("Interact"))
		{
			GoingHome.TheGoingHome.AddItem (ItemName);
			MyText.color = new Color(255, 255, 255, 0);
			if (!KeepModelAfterUse)Destroy (ObjectToDestroyOnUse);
			// Removing the component stops further pickups even when the model is kept.
			Destroy (this);
		}
	}
}
