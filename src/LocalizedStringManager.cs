/*
 * Forwards localized text lookups by key to the SmartLocalization LanguageManager singleton.
 */
using UnityEngine;
using SmartLocalization;

public static class LocalizedStringManager {
    public static string GetTextValue(string key) {
        return LanguageManager.Instance.GetTextValue(key);
    }


}
