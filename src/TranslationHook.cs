/*
 * Keeps a UI Text or a renderer texture in step with SettingsController.Language. While enabled,
 * the component registers itself in EasyTranslation.Hooks, and it removes itself when disabled.
 * Refresh either swaps the font and line spacing and rebuilds the text from localization keys, or
 * puts the texture for the current language on the material. The Text's original font and spacing
 * are captured once and act as the baseline that each language change starts from.
 */
using UnityEngine;
using UnityEngine.UI;

public class TranslationHook : MonoBehaviour {
	
	
    [HideInInspector]
    public Text myText;
    [HideInInspector]
    public MeshRenderer myRend;

    [System.Serializable]
    public struct KeyStruct{
        public string Key;
        public string Suffix;
    }
    /// <summary>
    /// When true, Refresh stops after the font switch and leaves the text content alone.
    /// </summary>
    public bool JustUsedForFontChanges = false;
    public string Suffix;
    public string Prefix = string.Empty;
    public KeyStruct[] ExtraKeys;
    public string Key = string.Empty;
    public bool ReplaceTexture = false;
    public string TexturePropertyName = "_MainTex";
    /// <summary>
    /// LocalizedTextures is indexed directly by SettingsController.Language, so entries must follow
    /// this order.
    /// </summary>
    [Tooltip("0: ENGLISH\n1: FRRENCH\n2: PORTUGESE\n3: GERMAN\n4: SPANISH\n5: RUSSIAN")]
    public Texture[] LocalizedTextures;
    [Tooltip("0: ENGLISH\n1: FRRENCH\n2: PORTUGESE\n3: GERMAN\n4: SPANISH\n5: RUSSIAN")]
    public Texture[] LocalizedPS4Textures;
    public enum Lang {EN=0, FR=1, PT=2, DE=3, ES = 4, RU = 5 };

    float StoredLineSpacing = 1f;
    Font StoredEnglishFont = null;
    public bool ForceToUpperCase = false;
    // Use this for initialization
    protected virtual void OnEnable () {
	    if(myText == null)
	    {
	        myText = GetComponent<Text>();
	    }
	    if(myRend == null)
	    {
	    	myRend = GetComponent<MeshRenderer>();
	    }

        // Captured only once, so a font already swapped for another language is never mistaken for
        // the original.
        if(StoredEnglishFont == null && myText != null)
        {
            StoredEnglishFont = myText.font;
            StoredLineSpacing = myText.lineSpacing;
        }
		EasyTranslation.Hooks.Add(this);
		Refresh();
	}
	
	public void Refresh()
	{
        if (ReplaceTexture == false)
        {
            if (myText == null)
            {
                myText = GetComponent<Text>();
            }
            if (myText == null)
            {
                return;
            }

            if (StoredEnglishFont == null)
            {
                StoredEnglishFont = myText.font;
                StoredLineSpacing = myText.lineSpacing;
            }


            // Other languages start from the baseline font and spacing. Only fonts whose original
            // name contains one of these two names get a per-language replacement, indexed by
            // language; pixelmix also forces a line spacing of 1.2.
            if (SettingsController.Language != 0 && SettingsController.Language != 5)
            {
                myText.font = StoredEnglishFont;
                myText.lineSpacing = StoredLineSpacing;
                if (StoredEnglishFont.name.Contains("MotorolaScreentype"))
                {
                    myText.font = EasyTranslation.Self.MotorolaReplacements[SettingsController.Language];
                }
                else if (StoredEnglishFont.name.Contains("pixelmix_micro"))
                {
                    myText.font = EasyTranslation.Self.PixelmixReplacements[SettingsController.Language];
                    myText.lineSpacing = 1.2f;
                }
            }
            else if (SettingsController.Language == 5)
            {
                // Language 5 uses one fixed replacement font whatever the original was, with the
                // baseline spacing.
                myText.font = EasyTranslation.Self.RussianFontReplacement;
                myText.lineSpacing = StoredLineSpacing;
            }
            else if (myText.font != StoredEnglishFont)
            {
                myText.font = StoredEnglishFont;
                myText.lineSpacing = StoredLineSpacing;
            }
            if (JustUsedForFontChanges)
            {
                return;
            }

            if (Key != string.Empty)
            {
                // Example: Prefix "[", key text "Start", Suffix "]" and one extra key giving "Now"
                // with suffix "!" produce "[Start]Now!". ExtraKeys must not be null here.
                string Construct = Prefix + LocalizedStringManager.GetTextValue(Key) + Suffix;
                for (int i = 0; i < ExtraKeys.Length; i++)
                {
                    Construct += LocalizedStringManager.GetTextValue(ExtraKeys[i].Key) + ExtraKeys[i].Suffix;
                }
                myText.text = Construct;
                if (ForceToUpperCase)
                {
                    myText.text = myText.text.ToUpper();
                }
            }
            else
            {
                // An empty Key clears the text rather than leaving stale content.
                myText.text = string.Empty;
            }
        }
        else if (LocalizedTextures != null)
        {
            // When the array is shorter than the language index, it logs and keeps the current
            // texture. myRend must be set on this path; Renderer.material gives this renderer its
            // own material instance.
            if (LocalizedTextures.Length <= SettingsController.Language)
            {
                Debug.Log("No texture set for this language!");
            }
            else
            {
                myRend.material.SetTexture(TexturePropertyName, LocalizedTextures[SettingsController.Language]);
            }
        }
    }

	void OnDisable () {
		// Removes the hook only if it is present, so a disable without a matching registration
		// does nothing.
		if(EasyTranslation.Hooks.Contains(this))
		{
			EasyTranslation.Hooks.Remove(this);
		}
	}
}
