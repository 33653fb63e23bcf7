/*
 * Keeps the audio options page in step with the shared audio and settings state. On enable it
 * loads both sliders and the on/off labels from AudioControllerStrafe and SettingsController. Each
 * select handler flips one flag and relabels it, and the slider handlers write volume back to both
 * holders. A label changes when its TranslationHook key is set to OnText or OffText and Refresh is
 * called. When the page is disabled, audio settings are applied and saved, so changes are
 * persisted only at that point.
 */
using UnityEngine;
using UnityEngine.UI;
using GUI_Objects;

public class AudioSubMenuController : SubFullOptionsMenuController
{
    [SerializeField]
    private LoFiSlider MusicSlider;
    [SerializeField]
    private LoFiSlider SFXSlider;
    [SerializeField]
    private Text MuteOffOnText;
    [SerializeField]
    private Text MuteSFXOffOnText;
    [SerializeField]
    private Text MuteMusicOffOnText;
    [SerializeField]
    private Text SubtitleOffOnText;
    [SerializeField]
    private Text ProfanityOffOnText;
    private TranslationHook MuteOffOnTrans;
    private TranslationHook MuteSFXOffOnTrans;
    private TranslationHook MuteMusicOffOnTrans;
    private TranslationHook SubtitleOffOnTrans;
    /// <summary>
    /// These are translation keys put on the hooks, not display text; each label shows whichever
    /// key its flag selects.
    /// </summary>
    [SerializeField]
    private string OnText = "0033";
    [SerializeField]
    private string OffText = "0034";

	private void OnEnable()
    {
        // Stored volume in 0..1 is squeezed into the slider's 0.05..0.95 band: volume 0 gives
        // 0.05, 0.5 gives 0.5 and 1 gives 0.95. MusicSliderChange and SFXSliderChange reverse
        // this.
        MusicSlider.DefaultValue = AudioControllerStrafe.MusicVolume * .9f + .05f;
        MusicSlider.UpdateSliderValue(MusicSlider.DefaultValue, false);
        SFXSlider.DefaultValue = AudioControllerStrafe.SFXVolume * .9f + .05f;
        SFXSlider.UpdateSliderValue(SFXSlider.DefaultValue, false);
        UpdateMuteOffOnText();
        if(SubtitleOffOnTrans == null)
        {
            SubtitleOffOnTrans = SubtitleOffOnText.GetComponent<TranslationHook>();
        }
        SubtitleOffOnTrans.Key = SettingsController.Subtitles ? OnText : OffText;
        SubtitleOffOnTrans.Refresh();
    }
    private void OnDisable()
    {
        SettingsController.ApplyAudioSettings(false);
        SettingsController.SaveSettings(false);
    }
    private void UpdateMuteOffOnText()
    {
        // Each TranslationHook is looked up on first use and then cached in its field.
        if (MuteOffOnTrans == null)
        {
            MuteOffOnTrans = MuteOffOnText.GetComponent<TranslationHook>();
        }
        MuteOffOnTrans.Key = AudioControllerStrafe.Mute ? OnText : OffText;
        MuteOffOnTrans.Refresh();
        if (MuteSFXOffOnTrans == null)
        {
            MuteSFXOffOnTrans = MuteSFXOffOnText.GetComponent<TranslationHook>();
        }
        // The SFX and music labels read as enabled rather than muted, so a true mute flag shows
        // OffText, the reverse of the master mute label above.
        MuteSFXOffOnTrans.Key = AudioControllerStrafe.MuteSFX ? OffText : OnText;
        MuteSFXOffOnTrans.Refresh();
        if (MuteMusicOffOnTrans == null)
        {
            MuteMusicOffOnTrans = MuteMusicOffOnText.GetComponent<TranslationHook>();
        }
        MuteMusicOffOnTrans.Key = AudioControllerStrafe.MuteMusic ? OffText : OnText;
        MuteMusicOffOnTrans.Refresh();

    }
    public void MuteOptionSelect()
    {
        AudioControllerStrafe.Mute = !AudioControllerStrafe.Mute;
        UpdateMuteOffOnText();
    }
    public void MuteSFXOptionSelect()
    {
        AudioControllerStrafe.MuteSFX = !AudioControllerStrafe.MuteSFX;
        UpdateMuteOffOnText();
    }
    public void MuteMusicOptionSelect()
    {
        AudioControllerStrafe.MuteMusic = !AudioControllerStrafe.MuteMusic;
        UpdateMuteOffOnText();
    }
    public void SubtitlesOptionSelect()
    {
        SettingsController.Subtitles = !SettingsController.Subtitles;
        if(SubtitleOffOnTrans == null)
        {
            SubtitleOffOnTrans = SubtitleOffOnText.GetComponent<TranslationHook>();
        }
        SubtitleOffOnTrans.Key = SettingsController.Subtitles ? OnText : OffText;
        SubtitleOffOnTrans.Refresh();
    }
    public void ProfanityOptionSelect()
    {
        Debug.LogWarning("This shouldn't be able to be selected yet.");
    }

    public void MusicSliderChange(float val)
    {
        // This reverses the OnEnable mapping: slider 0.95 gives (0.95 - 0.05) / 0.9 = 1, and 0.05
        // gives 0.
        AudioControllerStrafe.MusicVolume = SettingsController.MusicVolume = (val - .05f) / .9f;
    }
    public void SFXSliderChange(float val)
    {
        AudioControllerStrafe.SFXVolume = SettingsController.SFXVolume = (val - .05f) / .9f;
    }
}
