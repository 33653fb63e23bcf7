/*
 * Keeps translation hooks in step with the active language. Start subscribes SetText to the
 * language manager's change event before applying the saved language, so that first change also
 * reaches SetText; later changes refresh each hook in the shared static list.
 */
using SmartLocalization;
using System.Collections.Generic;
using UnityEngine;

public class EasyTranslation : MonoBehaviour
{
	public static EasyTranslation Self;

	public static List<TranslationHook> Hooks = new List<TranslationHook>();

	public Font RussianFontReplacement;

	public Font[] PixelmixReplacements = new Font[6];

	public Font[] MotorolaReplacements = new Font[6];

	private void OnEnable()
	{
		EasyTranslation.Self = this;
	}

	private void Start()
	{
		LanguageManager.Instance.OnChangeLanguage += new ChangeLanguageEventHandler(SetText);
		LanguageManager.Instance.ChangeLanguage(SettingsController.LanguageString);
	}

	private void OnDestroy()
	{
		if (LanguageManager.HasInstance)
		{
			LanguageManager.Instance.OnChangeLanguage -= new ChangeLanguageEventHandler(SetText);
		}
	}

	public void SetText(LanguageManager thisLan)
	{
		for (int i = 0; i < EasyTranslation.Hooks.Count; i++)
		{
			if (EasyTranslation.Hooks[i] != null)
			{
				EasyTranslation.Hooks[i].Refresh();
			}
			else
			{
				// Removing shifts the next hook into slot i, so i steps back to revisit it: with
				// [A, null, B], B is still refreshed. Destroyed hook components also compare equal
				// to null here.
				EasyTranslation.Hooks.RemoveAt(i);
				i--;
			}
		}
	}
}
