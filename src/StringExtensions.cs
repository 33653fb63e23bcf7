using UnityEngine;
using SmartLocalization;

public static class StringExtensions
{
	/// <summary>
	/// Returns the string Localized text from SmartLocalizer according to the slkey of the string
	/// </summary>
	public static string Localize(this string key)
	{
		return LanguageManager.Instance.GetTextValue(key);
	}
}
