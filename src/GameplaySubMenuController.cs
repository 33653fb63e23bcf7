/*
 * Backs the gameplay options page: HUD size, voice gender and pitch, screen shake, crosshair
 * color, pickup switching and language. OnEnable reads every value from SettingsController into
 * the sliders and labels. Each handler writes a new value back and refreshes its label through a
 * cached TranslationHook. OnDisable applies the view settings and saves. The two sliders use a
 * 0.05–0.95 range, which maps linearly onto each setting.
 */
using UnityEngine;
using UnityEngine.UI;
using SmartLocalization;
using GUI_Objects;

public class GameplaySubMenuController : SubFullOptionsMenuController {
    [SerializeField] LoFiSlider HUDSizeSlider;
    [SerializeField] LoFiSlider GenderSlider;
    [SerializeField] Text ScreenShakeStatusText;
    [SerializeField] Text CrosshairColorText;
    [SerializeField] Text PickupSwitchText;

    //we ref this often
    TranslationHook ScreenShakeStatusTrans;
    TranslationHook CrosshairStatusTrans;
    TranslationHook PickupStatusTrans;

    public Text[] LanguageBlips;
    public Text LanguageText;

    public AudioClip[] MaleSliderVoices;
    public AudioClip[] FemaleSliderVoices;

	/// <summary>
	/// Fills every control from the current settings each time the page is shown.
	/// </summary>
	void OnEnable () {
        UpdateCrosshairText();
        GetScreenShakeText();

        //gender setup
        //The game will internally work with this changing between 0.5 and 1.5, but to make this a consistant 0-1, lets calculate a value
        float genderVal = SettingsController.gender == "Male" ? 1.5f - SettingsController.voicePitch + 0.5f : 1 - SettingsController.voicePitch;
        // Squeezes 0–1 into the slider's 0.05–0.95 range, so 0.5 stays 0.5 and 1 becomes 0.95.
        genderVal = (genderVal * 0.9f) + 0.05f;
        GenderSlider.DefaultValue = genderVal;
        GenderSlider.UpdateSliderValue(genderVal, false);

        ChangeLanguage(SettingsController.Language);

        UpdatePickupSwitchText();

        // HUD size 0–9 maps the same way, so a size of 4.5 gives 0.5.
        HUDSizeSlider.DefaultValue = ((SettingsController.HudSize / 9f) * 0.9f) + 0.05f;
        HUDSizeSlider.UpdateSliderValue(HUDSizeSlider.DefaultValue, false);
    }

    /// <summary>
    /// Settings changed on this page are applied and saved when it closes.
    /// </summary>
    void OnDisable() //apply "view" settings
    {
        SettingsController.ApplyViewSettings(false);
        SettingsController.SaveSettings(false);
    }

    /// <summary>
    /// Marks only the blip whose index equals num. If num is outside the blip array, no blip is
    /// marked.
    /// </summary>
    public void ChangeLanguage(int num) {
        SettingsController.Language = num;

        for (int i = 0; i < LanguageBlips.Length; i++)
        {
            if (i == num)
                LanguageBlips[i].text = "[X]";
            else
                LanguageBlips[i].text = "[ ]";
        }

        // LanguageString is read after Language has been set above.
        SmartLocalization.LanguageManager.Instance.ChangeLanguage(SettingsController.LanguageString);

        // Only indexes 0–5 have a label key; any other value leaves LanguageText unchanged.
        switch (num)
        {
            case 0:
                LanguageText.text = "[" + SmartLocalization.LanguageManager.Instance.GetTextValue("0463") + "]";
                break;
            case 1:
                LanguageText.text = "[" + SmartLocalization.LanguageManager.Instance.GetTextValue("0464") + "]";
                break;
            case 2:
                LanguageText.text = "[" + SmartLocalization.LanguageManager.Instance.GetTextValue("0465") + "]";
                break;
            case 3:
                LanguageText.text = "[" + SmartLocalization.LanguageManager.Instance.GetTextValue("0466") + "]";
                break;
            case 4:
                LanguageText.text = "[" + SmartLocalization.LanguageManager.Instance.GetTextValue("0467") + "]";
                break;
            case 5:
                LanguageText.text = "[" + SmartLocalization.LanguageManager.Instance.GetTextValue("0468") + "]";
                break;
        }

    }

    /// <summary>
    /// Only logs a warning and changes nothing.
    /// </summary>
    public void HUDOptionSelect()
    {
        Debug.LogWarning("This shouldn't be able to be selected yet.");
    }

    public void ScreenShakeOptionSelect()
    {
        float val = SettingsController.ScreenShakeIntensityModifier;

        //fix existing values
        if (val != 0 && val != 1.01f && val != 1.5f && val != 2.0f) SettingsController.ScreenShakeIntensityModifier = 1.5f;

        if (SettingsController.ScreenShakeIntensityModifier == 0)
            SettingsController.ScreenShakeIntensityModifier = 1.01f;
        else if (SettingsController.ScreenShakeIntensityModifier == 1.01f)
            SettingsController.ScreenShakeIntensityModifier = 1.5f;
        else if (SettingsController.ScreenShakeIntensityModifier == 1.5f)
            SettingsController.ScreenShakeIntensityModifier = 2.0f;
        else if (SettingsController.ScreenShakeIntensityModifier == 2.0f)
            SettingsController.ScreenShakeIntensityModifier = 0f;

        GetScreenShakeText();
    }

    /// <summary>
    /// Each of the four cycle values has its own key. Any other value keeps the previous key but
    /// still refreshes.
    /// </summary>
    void GetScreenShakeText()
    {
        if (ScreenShakeStatusTrans == null) ScreenShakeStatusTrans = ScreenShakeStatusText.GetComponent<TranslationHook>();

        if (SettingsController.ScreenShakeIntensityModifier == 0)
            ScreenShakeStatusTrans.Key = "0433";
        else if (SettingsController.ScreenShakeIntensityModifier == 1.01f)
            ScreenShakeStatusTrans.Key = "0434";
        else if (SettingsController.ScreenShakeIntensityModifier == 1.5f)
            ScreenShakeStatusTrans.Key = "0435";
        else if (SettingsController.ScreenShakeIntensityModifier == 2.0f)
            ScreenShakeStatusTrans.Key = "0436";

        ScreenShakeStatusTrans.Refresh();
    }

    public void CrosshairColorOptionSelect()
    {
        // The new value indexes CrosshairKeys in UpdateCrosshairText, so it must stay within that
        // array's range.
        SettingsController.CrosshairColor++;
        UpdateCrosshairText();
    }

    void UpdateCrosshairText()
    {
        if (CrosshairStatusTrans == null) CrosshairStatusTrans = CrosshairColorText.GetComponent<TranslationHook>();
        CrosshairStatusTrans.Key = SettingsController.CrosshairKeys[SettingsController.CrosshairColor];
        CrosshairStatusTrans.Refresh();
    }

    public void PickupSwitchSelect() {
        SettingsController.PickupSwitch = !SettingsController.PickupSwitch;
        UpdatePickupSwitchText();
    }

    void UpdatePickupSwitchText()
    {
        if (PickupStatusTrans == null) PickupStatusTrans = PickupSwitchText.GetComponent<TranslationHook>();
        PickupStatusTrans.Key = SettingsController.PickupSwitch ? "0034" : "0033"; //fast : manual
        PickupStatusTrans.Refresh();
    }

    public void HUDSizeSliderChange(float val)
    {
        // Inverts the OnEnable mapping. Mathf.Lerp clamps, so a slider value below 0.05 gives 0
        // and one above 0.95 gives 9.
        SettingsController.HudSize = Mathf.Lerp(0, 9, (val - 0.05f) / 0.9f);
    }

    /// <summary>
    /// Starts at -1 so the first call is never skipped. Repeated calls with the same value return
    /// early and do not replay a voice sample.
    /// </summary>
    float LastVal = -1;
    public void GenderSliderChange(float val) {
        if (val == LastVal) return;
        else LastVal = val;

        // Undoes the 0.05–0.95 squeeze. Example: a slider value of 0.725 gives asVal 0.75, which
        // is male with pitch 1.5 - 0.25 = 1.25.
        float asVal = (val - 0.05f) / 0.9f;
        float pitchVal;
        if (asVal >= 0.5f) {
            asVal -= 0.5f;
            SettingsController.gender = "Male";
            pitchVal = 1.5f - asVal;
        }
        else
        {
            SettingsController.gender = "Female";
            pitchVal = 1f - asVal;
        }
        SettingsController.voicePitch = pitchVal;
        // A random sample plays at the new pitch for immediate feedback. The array for the chosen
        // gender needs at least one clip.
        AudioClip audSample;
        if (SettingsController.gender == "Male") {
            audSample = MaleSliderVoices[Random.Range(0, MaleSliderVoices.Length)];
        }
        else
        {
            audSample = FemaleSliderVoices[Random.Range(0, FemaleSliderVoices.Length)];
        }

        AudioSource voiceSource = Strafe_Utils.PlayAudioAt(audSample, transform.position, .8f, 1f, 0f,
            StrafeMan_Controller.playerComponent.sounds.MainMenuMixer, true, SettingsController.voicePitch);
        // Zero spatial blend plays the preview as 2D sound.
        voiceSource.spatialBlend = 0f; 
    }
}
