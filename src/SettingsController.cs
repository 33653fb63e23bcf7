/*
 * A static facade over one lazily created instance that holds the cached STRAFESave and a separate
 * copy of its video settings. Property setters change these in memory and raise a shared dirty
 * flag. Nothing reaches disk or the game until SaveSettings or one of the Apply methods runs. Each
 * Apply method pushes values to its controller only when dirty or forced. SaveSettings writes the
 * save and clears dirty, so an unforced Apply after a save does nothing. At startup
 * InitializeSettingsController builds the instance, spawns the persistent Controllers prefab and
 * applies the view settings.
 */
using System.Globalization;
using UnityEngine;

public class SettingsController {
  /// <summary>
  /// FOV bounds in degrees. The width of the range, 60, equals ms_minFOV, which the normalised FOV
  /// property relies on.
  /// </summary>
  const float ms_minFOV = 60f;
  const float ms_maxFOV = 120f;

  private static SettingsController m_instance;
  protected static SettingsController instance {
    get {
      if (m_instance == null) {
        m_instance = new SettingsController();
      }

      return m_instance;
    }
  }

  private STRAFESave mainSave;
  /// <summary>
  /// VideoSettings is a struct, so this is a copy. Video setters change only the copy until
  /// ApplyVideoSettings writes it back into mainSave.
  /// </summary>
  private VideoController.VideoSettings videoSettings;
  /// <summary>
  /// One flag for all categories, so a change to any setting lets every unforced Apply run until
  /// SaveSettings clears it.
  /// </summary>
  private bool dirty;

  public SettingsController() {
    ReloadSettingsImpl();
  }

  #region Public settings properties

  #region Input settings

  public static float MouseSensitivity {
    get { return instance.mainSave.mouseSensitivity; }
    set {
      instance.dirty = true;
      instance.mainSave.mouseSensitivity = value;
    }
  }

  public static float MouseSensitivityY {
    get { return instance.mainSave.mouseSensitivityY; }
    set {
      instance.dirty = true;
      instance.mainSave.mouseSensitivityY = value;
    }
  }

  public static bool MouseInvert {
    get { return instance.mainSave.mouseInvert; }
    set {
      instance.dirty = true;
      instance.mainSave.mouseInvert = value;
    }
  }
  #endregion

  #region View Settings
  public static float FieldOfView {
    get { return instance.mainSave.FOV; }
    set {
      instance.dirty = true;
      // The value is clamped and then floored. For example, 95.7 becomes 95 and 150 becomes 120.
      var val = Mathf.Floor(Mathf.Clamp(value, ms_minFOV, ms_maxFOV));
      instance.mainSave.FOV = val;
    }
  }

  public static float WeaponScale
  {
    get { return instance.mainSave.weaponScale; }
    set
    {
      instance.dirty = true;
      instance.mainSave.weaponScale = Mathf.Clamp(value, 0.5f, 1.0f);
    }
  }

  public static float NormalizedWeaponScale
  {
    // Maps the 0.5 to 1.0 scale onto 0 to 1, so 0.75 gives 0.5.
    get { return (WeaponScale - 0.5f) * 2.0f; }
    set
    {
      // The inverse mapping, so 0.5 gives 0.75. Inputs outside 0 to 1 are clamped first.
      WeaponScale = Mathf.Clamp01(value) * 0.5f + 0.5f;
    }
  }

  public static float NormalziedFieldOfView {
    get {
      float normalizedFOV = FieldOfView - ms_minFOV;
      // Dividing by ms_minFOV works because it equals the range width. A FOV of 90 gives (90 - 60)
      // / 60 = 0.5.
      return normalizedFOV / ms_minFOV;
    }
    set {
      var clampedValue = Mathf.Clamp01(value);
      // A value of 0.5 gives 60 + 30 = 90. The FieldOfView setter then clamps and floors the
      // result.
      var valueToSet = ms_minFOV + (ms_minFOV * clampedValue);
      FieldOfView = valueToSet;
    }
  }
  #endregion

  #region Audio Settings
  public static float MusicVolume {
    get { return instance.mainSave.musicVolume; }
    set {
      instance.dirty = true;
      instance.mainSave.musicVolume = value;
    }
  }

  public static float SFXVolume {
    get { return instance.mainSave.sfxVolume; }
    set {
      instance.dirty = true;
      instance.mainSave.sfxVolume = value;
    }
  }
  #endregion

  #region Video Settings
  public static Resolution ScreenResolution {
    get { return instance.videoSettings.Resolution; }
    set {
      instance.dirty = true;
      // Only the width is stored, and the height comes from VideoSettings.Resolution at 16:9, so
      // 1920 reads back as 1920x1080.
      instance.videoSettings.HorizontalResolution = value.width;
    }
  }

  public static bool FullScreen {
    get { return instance.videoSettings.FullScreen; }
    set {
      instance.dirty = true;
      instance.videoSettings.FullScreen = value;
    }
  }

  public static VideoController.AALevels AntiAliasing {
    get { return (VideoController.AALevels)instance.videoSettings.AntiAliasing; }
    set {
      instance.dirty = true;
      instance.videoSettings.AntiAliasing = (int)value;
    }
  }

  public static bool VSync {
    get { return instance.videoSettings.VSync; }
    set {
      instance.dirty = true;
      instance.videoSettings.VSync = value;
    }
  }

  public static bool LowResMode {
    get { return instance.mainSave.LowResMode; }
    set {
      instance.dirty = true;
      instance.mainSave.LowResMode = value;
    }
  }

  public static bool LowSpecMode {
    get { return instance.mainSave.LowSpecMode; }
    set {
      instance.dirty = true;
      instance.mainSave.LowSpecMode = value;
      // Low-performance mode is switched on only when the current player is the original one. Any
      // other case with a player present, including true while another player is active, calls
      // ResetLowPerf.
      if (value && StrafeMan_Controller.playerComponent == StrafeMan_Controller.OriginalStrafeman && StrafeMan_Controller.playerComponent != null) {
        StrafeMan_Controller.playerComponent.SetLowPerf();  
      }
      else if (StrafeMan_Controller.playerComponent != null) {
        StrafeMan_Controller.playerComponent.ResetLowPerf();  
      }
    }
  }
  #endregion

  #region Gameplay
  public static int TotalDeaths {
    get { return (instance.mainSave.totalDeaths); }
    set {
      instance.dirty = true;
      instance.mainSave.totalDeaths = value;
      // The notice is shown on every assignment. At 1000 or more, the achievement unlock is
      // requested again each time.
      InstallingNotice.ThisNotice.ShowText(InstallingNotice.PacketTypes.Achievement, InstallingNotice.AchievementType.Deaths);
      if (value >= 1000) { AchievementManager.UnlockAchievement(AchievementManager.AchievementId.STRADDICTED); }
    }
  }

  public static float ScreenShakeIntensityModifier {
    get { return instance.mainSave.screenshakeModifier; }
    set {
      instance.dirty = true;
      instance.mainSave.screenshakeModifier = value;
    }
  }

  public static float voicePitch {
    get { return instance.mainSave.voicePitch; }
    set {
      instance.dirty = true;
      instance.mainSave.voicePitch = value;
    }
  }
  public static string gender {
    get { return instance.mainSave.gender; }
    set {
      instance.dirty = true;
      instance.mainSave.gender = value;
    }
  }
  #endregion

  #region Picture
  public static float brightness
  {
    get { return instance.mainSave.brightness; }
    set
    {
      instance.dirty = true;
      instance.mainSave.brightness = value;
      // Runs the view update straight away. Dirty was just set, so it is not skipped, though it
      // still does nothing when there is no player.
      SettingsController.ApplyViewSettings(false);
    }
  }
  #endregion

  #region HUD
  public static float HudSize {
    get { return instance.mainSave.HudSize; }
    set {
      instance.dirty = true;
      instance.mainSave.HudSize = value;
    }
  }
  #endregion

  #region Crosshair
  /// <summary>
  /// The palette CrosshairColor indexes. CrosshairKeys holds one entry per color in the same order,
  /// seven each.
  /// </summary>
  public static Color[] CrosshairColors = new Color[] {
    new Color(1, 1, 1, 1), //White
    new Color(255 / 255f, 107 / 255f, 0.0f),
    new Color(0.0f, 234 / 255f, 1.0f),
    new Color(107 / 255f, 191 / 255f, 109 / 255f), //Green
    new Color(216 / 255f, 100 / 255f, 229 / 255f),
    new Color(255 / 255f, 223 / 255f, 109 / 255f),
    new Color(255 / 255f, 92 / 255f, 67 / 255f) //Red
  };

  public static string[] CrosshairKeys = new string[] {
    "0635",
    "0636",
    "0637",
    "0638",
    "0639",
    "0640",
    "0641"
  };

  public static int CrosshairColor {
    get { return (instance.mainSave.CrosshairColor); }
    set {
      instance.dirty = true;
      int val = value;
      // Values at or past the palette length become 0, so stepping up from 6 wraps to 0.
      if (val >= CrosshairColors.Length) { val = 0; }
      instance.mainSave.CrosshairColor = val;
    }
  }

  public static Color CrosshairActualColor {
    // Indexes the palette with the stored value as it is, with no bounds adjustment on read.
    get { return CrosshairColors[instance.mainSave.CrosshairColor]; }
  }
  #endregion

  #region Cheats
  public static LevelGenManager.eCurrentZone MostExposedZone {
    get { return instance.mainSave.mostExposedZone; }
    set {
      instance.dirty = true;
      // Only ever raised. A lower zone is ignored, though the save is still marked dirty, and the
      // comparison uses the enum's underlying values.
      if (instance.mainSave.mostExposedZone < value) {
        instance.mainSave.mostExposedZone = value;
      }
    }
  }
  #endregion

  #region Control
  public static int Controls {
    get { return (instance.mainSave.Controls); }
    set {
      instance.dirty = true;
      instance.mainSave.Controls = value;
    }
  }

  public static int AutoAim {
    get { return (instance.mainSave.AutoAim); }
    set {
      instance.dirty = true;
      instance.mainSave.AutoAim = value;
    }
  }

  public static int ControllerLayout {
    get { return (instance.mainSave.ControllerLayout); }
    set {
      instance.dirty = true;
      instance.mainSave.ControllerLayout = value;
    }
  }

  public static bool Subtitles {
    get { return (instance.mainSave.Subtitles); }
    set {
      instance.dirty = true;
      instance.mainSave.Subtitles = value;
    }
  }

  public static bool PickupSwitch {
    get { return (instance.mainSave.AutoSwitchGuns); }
    set {
      instance.dirty = true;
      instance.mainSave.AutoSwitchGuns = value;
    }
  }
  #endregion


  #region Language
  public static int Language {
    get { return (instance.mainSave.Language); }
    set {
      instance.dirty = true;
      instance.mainSave.Language = value;
    }
  }

  public static string LanguageString {
    get {
      string[] languageCodes = { "en", "fr", "pt-BR" , "de", "es", "ru"};
      // Language indexes this six-entry list, and the cultures in NumberFormatting follow the same
      // order.
      return languageCodes[instance.mainSave.Language];
    }
  }

  public static System.Globalization.CultureInfo NumberFormatting {
    get {
      // New CultureInfo objects are built on each read.
      CultureInfo[] cultures = { new CultureInfo("en-US"), new CultureInfo("fr-FR"), new CultureInfo("pt-BR"), new CultureInfo("de-DE"), new CultureInfo("es-ES"), new CultureInfo("ru-RU") };
      return cultures[instance.mainSave.Language];
    }
  }
  #endregion

  #endregion

  #region Static interface

  /// <summary>
  /// Unity calls this once at startup, after the first scene loads by default. It replaces any
  /// instance already created lazily.
  /// </summary>
  [RuntimeInitializeOnLoadMethod]
  private static void InitializeSettingsController() {
    m_instance = new SettingsController();

    GameObject controllers = GameObject.Instantiate(Resources.Load<GameObject>("Controllers/Controllers"));
    LevelGenManager.AddToWhiteList(controllers);
    GameObject.DontDestroyOnLoad(controllers);

    // Forced, but ApplyViewSettingsImpl returns early if no player exists yet.
    ApplyViewSettings(true);
  }

  #region Intance wrappers
  public static void ReloadSettings() { instance.ReloadSettingsImpl(); }
  public static void PlayerReady() { instance.PlayerReadyImpl(); }
  public static void SaveSettings(bool force = false) { instance.SaveSettingsImpl(force); }
  public static void ApplyVideoSettings(bool force = false) { instance.ApplyVideoSettingsImpl(force); }
  public static void ApplyAudioSettings(bool force = false) { instance.ApplyAudioSettingsImpl(force); }
  public static void ApplyViewSettings(bool force = false) { instance.ApplyViewSettingsImpl(force); }
  public static void ApplyInputSettings(bool force = false) { instance.ApplyInputSettingsImpl(force); }
  #endregion
  #endregion

  #region Instance methods
  void ReloadSettingsImpl() {
    mainSave = STRAFESave.GetCachedSave();
    videoSettings = mainSave.videoSettings;
  }

  void PlayerReadyImpl() {
  }

  void SaveSettingsImpl(bool force) {
    if (dirty || force) {
      // Writes only when something changed or force is set, then clears the shared dirty flag.
      STRAFESave.Save(mainSave, "/Save.STRAFE");
      dirty = false;
    }
  }

  void ApplyVideoSettingsImpl(bool force) {
    if (dirty || force) {
      // Copies the edited video settings back into the save before applying them, so a later
      // SaveSettings persists them.
      mainSave.videoSettings = videoSettings;
      VideoController.SetVideoSettings(ref videoSettings);
    }
  }

  void ApplyAudioSettingsImpl(bool force) {
    if (dirty || force) {
      AudioControllerStrafe.MusicVolume = MusicVolume;
      AudioControllerStrafe.SFXVolume = SFXVolume;
    }
  }

  void ApplyInputSettingsImpl(bool force) {
    if (dirty || force) {
      InputController.Sensitivity = MouseSensitivity;
      InputController.SensitivityY = MouseSensitivityY;
      InputController.Invert = MouseInvert;
    }
  }

  void ApplyViewSettingsImpl(bool force) {
    if (dirty || force) {
      // Without a player nothing is applied, and dirty is left unchanged.
      if (StrafeMan_Controller.playerComponent == null) { return; }

      StrafeMan_Controller.playerComponent.WeaponScale = mainSave.weaponScale;
      StrafeMan_Controller.playerComponent.myCamera.RenderingFieldOfView = mainSave.FOV;

      // Brightness from 0 to 1 maps to an offset of -0.1 to 0.1, so 0.5 gives 0. The value is
      // stored in a static field shared by the effect.
      UnityStandardAssets.ImageEffects.ColorCorrectionCurves.brightness = Mathf.Lerp(-0.1f, 0.1f, brightness);
      
      // Only the first ColorCorrectionCurves found under the player gets UpdateParameters.
      var firstCorrection = StrafeMan_Controller.playerComponent.GetComponentInChildren<UnityStandardAssets.ImageEffects.ColorCorrectionCurves>();

      if (firstCorrection != null) {
        firstCorrection.UpdateParameters();
      }

      SetCrossHairColor.setColor(CrosshairColors[CrosshairColor]);
      // Called after the FOV is set above.
      StrafeMan_Controller.playerComponent.myCamera.SnapZoom();
    }
  }
  #endregion

}
