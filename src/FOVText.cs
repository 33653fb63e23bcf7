/*
 * Shows a translated label followed by the player camera's current rendering field of view, and
 * rebuilds the text whenever that value changes.
 */
using UnityEngine;
using UnityEngine.UI;
using SmartLocalization;

public class FOVText : TranslationHook {

	float prevFOV;
	// Update is called once per frame
	void Update () {	
		// Compares against the last shown value, so the text is only rebuilt on a change; this
		// rebuild leaves out the ExtraKeys that OnEnable appends.
		if (StrafeMan_Controller.playerComponent.myCamera.RenderingFieldOfView != prevFOV)
		{
			prevFOV = StrafeMan_Controller.playerComponent.myCamera.RenderingFieldOfView;
			myText.text = Prefix+ LanguageManager.Instance.GetTextValue(Key)+Suffix + " " + StrafeMan_Controller.playerComponent.myCamera.RenderingFieldOfView;
		}
	}

	protected override void OnEnable()
	{
		// With no key set, the component logs a message and removes itself.
		if (Key == string.Empty)
		{
			Debug.Log("No key is set for this text.",this);
			Destroy(this);
		}
		else
		{
			myText = GetComponent<Text>();
			
			if (Key != string.Empty)
			{
				// Registers with EasyTranslation and records the current field of view, so the
				// next Update does not rebuild the text straight away.
				EasyTranslation.Hooks.Add(this);
				prevFOV = StrafeMan_Controller.playerComponent.myCamera.RenderingFieldOfView;
				
				string txt = Prefix+ LanguageManager.Instance.GetTextValue(Key)+Suffix +" "+StrafeMan_Controller.playerComponent.myCamera.RenderingFieldOfView;
				for (int i = 0; i < ExtraKeys.Length; i++)
				{
					txt += LanguageManager.Instance.GetTextValue(ExtraKeys[i].Key) + ExtraKeys[i].Suffix;
				}
				myText.text = txt;			
			}
		}
	}
}
