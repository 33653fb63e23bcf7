/*
 * Shows one localized prompt at a time on a world-space panel and fades it in and out. ShowText
 * resolves a key, strips "~~~" markers, swaps bracketed action words for bound key names and
 * scales the panel to fit the text. Update then moves the renderer material alpha and the MyText
 * alpha toward their targets every frame. StopShowingMyText and WipeText only clear the flag, so
 * the fade-out itself happens in Update.
 */
using System;
using UnityEngine.UI;
using UnityEngine.Networking;
using UnityEngine;
using Pathfinding;
using App42.Storage.Attachments;
using ProBuilder2.Common;
using com.gallardo.billing;
using DG.Tweening;
using App42.Social;
using OnScreenDebug;
using Strafe_CSThrowing;
using Rewired;
using PathologicalGames;
using bolt;
using DG.Tweening.Core;
using UI;


public class DescriptionTextController : MonoBehaviour {

	public float FadeTime = 0.3f;
	public Text MyText;

	/// <summary>
	/// Holds the key from the last ShowText call; StopShowingMyText compares against it, so a
	/// caller can only hide text it asked for.
	/// </summary>
	string CurrentText = string.Empty;

	/// <summary>
	/// Full-visibility alphas captured on first enable: index 0 for the renderer material, index 1
	/// for MyText. Update never fades past these.
	/// </summary>
	float[] targetAlpha = new float[2];

    Material textMat;

    protected bool _ShowingText;
    protected bool _FullAlpha;
    protected bool _NoAlpha;

	public bool ShowingText { get { return _ShowingText; } }

    public bool m_initialized;

    void OnEnable()
    {
        // The guard makes the alphas get captured only once. A later re-enable would otherwise
        // read the zero alpha left by InstantOff as the target.
        if (!m_initialized) { 
            m_initialized = true;
            textMat = GetComponent<Renderer>().material;
            targetAlpha[0] = textMat.color.a;
		    targetAlpha[1] = MyText.color.a;
            InstantOff();
            WipeText();
        }
    }
    
    /// <summary>
    /// Per-language bracket words, indexed by SettingsController.Language. Every table has six
    /// entries, so that value must be 0 to 5.
    /// </summary>
    string[] ActionSearch = new string[]
	{

		"ACTION",
		"ACTION",
		"AÇÃO",
		"AKTION",
		"ACCIÓN",
		"ДЕЙСТВИЕ",
	};
	

	string[] JumpSearch = new string[]
	{
	
		"JUMP",
		"SAUTER",
		"SALTAR",
		"SPRUNG",
		"SALTO",
		"ПРЫЖОК",
	};
	

	string[] ShootSearch = new string[]
	{
	
		"SHOOT",
		"TIRER",
		"DISPARAR",
		"FEUER",
		"DISPARO",
		"ВЫСТРЕЛ",
	};
	

	string[] AltSearch = new string[]
	{
	
		"ALT FIRE",
		"TIR SECONDAIRE",
		"FOGO ALT",
		"ALT FEUER",
		"DISPARO SECUN.",
		"АЛЬТ. ОГОНЬ",
	};
	

	string[] ReloadSearch = new string[]
	{
	
		"RELOAD",
		"RECHARGER",
		"RECARREGAR",
		"RELOAD",
		"RECARGA",
		"ПЕРЕЗАРЯДКА",
	};
	
	
	string[] MurderTimeSearch = new string[]
	{
		"MURDER TIME",
		"MURDER TIME",
		"MURDER TIME",
		"MURDER TIME",
		"MURDER TIME",
		"MURDER TIME",
	};


	void Update()
	{
		// While InstallingNotice is up, the prompt is hidden at once and the flag dropped, so it
		// stays hidden after the notice closes until ShowText runs again.
		if(InstallingNotice.CurrentlyShowing && _ShowingText)
		{
			InstantOff();
			_ShowingText = false;
		}
		
		float alpha = textMat.color.a;
		if(ShowingText)
		{
			// Alpha moves by 1/FadeTime per second. With FadeTime 0.3, a full 0-to-1 fade takes
			// 0.3 s, and less when the captured target is below 1.
			alpha += Time.deltaTime / FadeTime;
		}
		else
		{
			alpha -= Time.deltaTime / FadeTime;
		}
		alpha = Mathf.Clamp( alpha, 0, targetAlpha[0] );
		textMat.color = new Color (textMat.color.r, textMat.color.g, textMat.color.b, alpha);

		
		alpha = MyText.color.a;
		if(ShowingText)
		{
			alpha += Time.deltaTime / FadeTime;
		}
		else
		{
			alpha -= Time.deltaTime / FadeTime;
		}
		alpha = Mathf.Clamp( alpha, 0, targetAlpha[1] );
		MyText.color = new Color (MyText.color.r, MyText.color.g, MyText.color.b, alpha);
	}


	public void ShowText(string s, bool NonLocalized = false)
	{
		if (InstallingNotice.CurrentlyShowing)
		{
			return;
		}
		
		CurrentText = s;
		
		string text = s;
		if(!NonLocalized)
		{
			text = LocalizedStringManager.GetTextValue(s);
		}

		// An empty result returns before the text or flag change, which also skips the -Debug path
		// below.
		if(string.IsNullOrEmpty(text))
			return;

		while(text.Contains("~~~"))
		{
			text = text.Replace("~~~", string.Empty);
		}

		// Key names are substituted only when the cached save's Controls value is 0. A token must
		// match the current language's entry exactly, e.g. "[JUMP]" in language 0 becomes
		// KeybindingCell.GetKeyName(0).
		if(text.Contains("[") && STRAFESave.GetCachedSave().Controls == 0)
		{
			text = text.Replace("["+MurderTimeSearch[SettingsController.Language]+"]",KeybindingCell.GetKeyName(45));
			text = text.Replace("["+ActionSearch[SettingsController.Language]+"]",KeybindingCell.GetKeyName(4));
			text = text.Replace("["+JumpSearch[SettingsController.Language]+"]",KeybindingCell.GetKeyName(0));
			text = text.Replace("["+ShootSearch[SettingsController.Language]+"]",KeybindingCell.GetKeyName(2));
			text = text.Replace("["+AltSearch[SettingsController.Language]+"]",KeybindingCell.GetKeyName(3));
			text = text.Replace("["+ReloadSearch[SettingsController.Language]+"]",KeybindingCell.GetKeyName(1));
		}
		MyText.text = text;

		// A key ending in "-Debug" is displayed raw instead of the resolved text.
		if(s.EndsWith("-Debug"))
		{
			MyText.text = s;
		}
		
		_ShowingText = true;

		// y scale = 0.03 + (h - 50) / 50 × 0.0125, with h capped at 400. h = 150 gives 0.055, h =
		// 50 gives 0.03, and the cap gives 0.1175.
		float textHeight = Mathf.Min( MyText.preferredHeight, 400.0f ); 
        this.transform.localScale = new Vector3(this.transform.localScale.x, 0.03f + ((textHeight - 50.0f) / 50.0f) * 0.0125f, this.transform.localScale.z);
	}


    public void StopShowingMyText(string s)
    {
        if (s == CurrentText)
        {
            _ShowingText = false;
        }
    }


	public void WipeText()
	{
		_ShowingText = false;
	}

	/// <summary>
	/// Zeroes both alphas without touching the flag; Update fades them back in only if ShowingText
	/// is still set.
	/// </summary>
	public void InstantOff()
	{
		textMat.color = new Color (textMat.color.r, textMat.color.g, textMat.color.b, 0f);

		MyText.color = new Color (MyText.color.r, MyText.color.g, MyText.color.b, 0f);
	}

}
