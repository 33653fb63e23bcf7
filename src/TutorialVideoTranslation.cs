/*
 * Hides all child Images and Texts, inactive ones included, while SettingsController.Language is 0
 * and shows them otherwise. Only the alpha is changed, keeping each colour's RGB.
 */
using UnityEngine;
using UnityEngine.UI;

public class TutorialVideoTranslation : MonoBehaviour {

	Image[] MyImages;
	Text[] MyTexts;
	
	/// <summary>
	/// Whether the overlay is currently shown; alphas are rewritten only when the language setting
	/// disagrees with it.
	/// </summary>
	bool used = true;

	// Use this for initialization
	void Start () {
		MyImages = GetComponentsInChildren<Image>(true);
		MyTexts = GetComponentsInChildren<Text>(true);

	}
	
	// Update is called once per frame
	void Update () {
		if (used && SettingsController.Language == 0)
		{
			for (int i = 0; i < MyImages.Length; i++)
			{
				MyImages[i].color = new Color(MyImages[i].color.r, MyImages[i].color.g, MyImages[i].color.b, 0);
			}
			for (int i = 0; i < MyTexts.Length; i++)
			{
				MyTexts[i].color = new Color(MyTexts[i].color.r, MyTexts[i].color.g, MyTexts[i].color.b, 0);
			}
			used = false;
		}
		
		if (!used && SettingsController.Language != 0)
		{
			for (int i = 0; i < MyImages.Length; i++)
			{
				MyImages[i].color = new Color(MyImages[i].color.r, MyImages[i].color.g, MyImages[i].color.b, 1);
			}
			for (int i = 0; i < MyTexts.Length; i++)
			{
				MyTexts[i].color = new Color(MyTexts[i].color.r, MyTexts[i].color.g, MyTexts[i].color.b, 1);
			}
			used = true;
		}
	}
}
