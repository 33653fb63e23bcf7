/*
 * VideoController is a single scene component that applies video settings to Screen and
 * QualitySettings. Start registers it as the only instance and forces SettingsController to push
 * the saved video settings back through SetVideoSettings. A coroutine then waits for a player plus
 * three frames and reassigns the saved LowSpecMode through the SettingsController setter, which
 * switches the player's low-performance state. VideoSettings keeps only a width and derives a 16:9
 * height from it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class VideoController : MonoBehaviour
{
  [Serializable]
  public struct VideoSettings {
    public int HorizontalResolution;
    public int VerticalResoltuion;
    public bool FullScreen;
    public int AntiAliasing;
    public bool VSync;

    public float Brightness;

    public VideoSettings(int horizontalRes) {
      HorizontalResolution = horizontalRes;
      // Resolution below does not read this field, so the height always comes from the width.
      VerticalResoltuion = 0;
      FullScreen = true;
      AntiAliasing = 0;
      VSync = false;
      Brightness = 0.0f;
    }

    static readonly float VERT_RES_MULTIPLIER = (9.0f / 16.0f);
    public Resolution Resolution {
      get {
        return new Resolution() {
          width = HorizontalResolution,
          height = Mathf.CeilToInt((float)HorizontalResolution * VERT_RES_MULTIPLIER)
        };
      }
    }
  }

  public enum AALevels {
    None = 0,
    Two = 2,
    Four = 4,
    Eight = 8
  }

  protected static VideoController instance;

  public static bool IsReady { get { return instance != null; } }

  public static void SetVideoSettings(ref VideoSettings settings) { instance.SetVideoSettingsImpl(ref settings); }

  /// <summary>
  /// Steps None, Two, Four, Eight. From Eight, or any value outside the enum, it returns None only
  /// when wrapAround is set, and otherwise returns the input unchanged.
  /// </summary>
  public static AALevels GetNextAALevel(AALevels currentLevel, bool wrapAround = false) {
    switch (currentLevel) {
    case AALevels.None:
        return AALevels.Two;
      case AALevels.Two:
        return AALevels.Four;
      case AALevels.Four:
        return AALevels.Eight;
    }

    if (wrapAround) {
      return AALevels.None;
    }

    return currentLevel;
  }

  void Start() {
    if (instance == null) {
      instance = this;
    }
    else {
      // A second VideoController throws here, before it applies any settings.
      throw new InvalidOperationException("We can't have more than one VideoController instance!");
    }

    // SetVideoSettings uses the instance, so this has to come after the assignment above.
    SettingsController.ApplyVideoSettings(true);
    StartCoroutine(ApplyWhenPlayerExists());
  }

  IEnumerator ApplyWhenPlayerExists() {
    while (StrafeMan_Controller.playerComponent == null) {
      yield return new WaitForEndOfFrame();
    }

    yield return new WaitForEndOfFrame();
    yield return new WaitForEndOfFrame();
    yield return new WaitForEndOfFrame();

    // Going through the setter marks settings dirty and runs the player's SetLowPerf or
    // ResetLowPerf.
    SettingsController.LowSpecMode = STRAFESave.GetCachedSave().LowSpecMode;
  }

  void SetVideoSettingsImpl(ref VideoSettings settings) {
    var res = settings.Resolution;
    Debug.Log("Settings Res: " + res);
    Debug.Log("Current Res Before: " + Screen.currentResolution);
    Screen.SetResolution(res.width, res.height, settings.FullScreen);
    Debug.Log("Current Res After: " + Screen.currentResolution);
    
    // A vSyncCount of 1 waits for every vertical blank, and 0 turns vsync off.
    QualitySettings.vSyncCount = settings.VSync ? 1 : 0;
    // The stored integer is passed as it is, 0, 2, 4 or 8 when it comes from AALevels.
    QualitySettings.antiAliasing = settings.AntiAliasing;
  }
}
