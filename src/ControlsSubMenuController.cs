/*
 * Drives a controls options panel. On enable it copies sensitivity, invert, control type, auto-aim
 * and layout values from InputController and SettingsController into sliders and translated
 * labels. Button handlers cycle or toggle those values, write them back to SettingsController and
 * refresh the labels. Disabling the panel applies and saves the settings. A Controls value of 1
 * shows the ControlScheme picture, with per-button labels taken from ControllerLayoutKeys; any
 * other value shows the key grid, whose cells are cached on first enable and reset by
 * RevertKeybinds.
 */
using UnityEngine;
using System.Linq;
using System;
using UnityEngine.UI;
using System.Collections.Generic;
using GUI_Objects;

//This script handles the option for changing controls

public class ControlsSubMenuController : SubFullOptionsMenuController
{
    [SerializeField]
    LoFiSlider SensitivitySlider;
    [SerializeField]
    LoFiSlider SensitivitySliderY;
    [SerializeField]
    Text InvertOffOnText;
    [SerializeField]
    Text ControlsTypeText;

    /// <summary>
    /// These hooks sit on the Text fields above and are looked up from them the first time they are
    /// needed, then reused by OnEnable and the handlers.
    /// </summary>
    TranslationHook InvertOffOnTrans;
    TranslationHook ControlsOptionTrans;
    TranslationHook AutoAimTrans;

    [SerializeField]
    GameObject ControlGrid;
    [SerializeField]
    Image ControlScheme;

    [SerializeField]
    List<string> AutoAimOptions;
    [SerializeField]
    List<string> ControlSettingOptions;
    [SerializeField]
    Text ControlsOption;
    /// <summary>
    /// This is the highest layout index, not a count: ControlSchemeOptionSelect wraps above 3 to 0
    /// and below 0 to 3, so ControllerLayoutOptions and ControllerLayoutKeys need at least four
    /// entries, indexes 0 to 3.
    /// </summary>
    int controlSchemeCount = 3;
    [SerializeField]
    TranslationHook ControllerLayoutText;
    [SerializeField]
    Text AutoAimText;

    [SerializeField]
    List<string> ControllerLayoutOptions;
    [SerializeField]
    List<Sprite> ControllerLayoutSprites;

    /// <summary>
    /// One translation key per pad control for a single layout, indexed by
    /// SettingsController.ControllerLayout; UpdateSchemeTexts copies each key into the label hook
    /// of the same name, and name is not read here.
    /// </summary>
    [System.Serializable]
    public struct Schemes
    {
        public string name;
        public string L2;
        public string L1;
        public string DUpAndDown;
        public string DLeft;
        public string DRight;
        public string LeftStick;
        public string R2;
        public string R1;
        public string Start;
        public string TriangleAndCircle;
        public string Square;
        public string Cross;
        public string RightStick;
        public string R3;
    }

    [SerializeField]
    List<Schemes> ControllerLayoutKeys;

    [HideInInspector]
    public static bool keybindTime = false;
    [HideInInspector]
    public static int keybindTimeLast;

    /// <summary>
    /// Translation keys, not display text; the invert label shows OnText when
    /// InputController.Invert is true and OffText otherwise.
    /// </summary>
    [SerializeField]
    string OnText = "0033";
    [SerializeField]
    string OffText = "0034";

    [SerializeField]
    Header LeftArrow;
    [SerializeField]
    Header RightArrow;


    /// <summary>
    /// While keybindTime is true keybindTimeLast is held at 60; once it clears, the value drops by
    /// one each frame, reaching 0 sixty frames later and going negative after that.
    /// </summary>
    void LateUpdate()
    {
        if (!keybindTime)
        {
            keybindTimeLast--;
        }
        else
            keybindTimeLast = 60;
    }

    void OnEnable()
    {
        // Set for as long as the panel is enabled; OnDisable clears it again.
        StrafeMan_Controller.playerComponent.inControlMenu = true;
        // The cache is built once, in the order of cells, so cellText[i] and cellInfo[i] belong to
        // cells[i]; on later enables the lists already hold entries and are not rebuilt.
        if (cellText.Count == 0)
        {
            for (int i = 0; i < cells.Length; i++)
            {
                cellText.Add(cells[i].GetComponent<Text>());
                cellInfo.Add(cells[i].GetComponent<KeybindingCell>());
            }
        }
        // The slider covers 0.05 to 0.95 rather than 0 to 1: a normalized sensitivity of 0 shows
        // as 0.05, 0.5 as 0.5 and 1 as 0.95. SensitivitySliderChange undoes this mapping.
        SensitivitySlider.DefaultValue = (InputController.NormalziedSensitivity * 0.9f) + (0.05f);
        SensitivitySlider.UpdateSliderValue(SensitivitySlider.DefaultValue, false);

        SensitivitySliderY.DefaultValue = (InputController.NormalziedSensitivityY * 0.9f) + (0.05f);
        SensitivitySliderY.UpdateSliderValue(SensitivitySliderY.DefaultValue, false);

        if (InvertOffOnTrans == null)
        {
            InvertOffOnTrans = InvertOffOnText.GetComponent<TranslationHook>();
        }
        InvertOffOnTrans.Key = InputController.Invert ? OnText : OffText;
        InvertOffOnTrans.Refresh();

        // Controls value 1 is the pad-scheme view, showing the picture with its labels; every
        // other value shows the key grid.
        if (SettingsController.Controls == 1)
        {
            ControlGrid.SetActive(false);
            ControlScheme.gameObject.SetActive(true);
        }
        else
        {
            ControlGrid.SetActive(true);
            ControlScheme.gameObject.SetActive(false);
        }
        if (ControlsOptionTrans == null)
        {
            ControlsOptionTrans = ControlsOption.GetComponent<TranslationHook>();
        }
        // Controls, AutoAim and ControllerLayout are used directly as list indexes, so each stored
        // value must lie inside its list.
        ControlsOptionTrans.Key = ControlSettingOptions[SettingsController.Controls];
        ControlsOptionTrans.Refresh();

        if (AutoAimTrans == null)
        {
            AutoAimTrans = AutoAimText.GetComponent<TranslationHook>();
        }
        AutoAimTrans.Key = AutoAimOptions[SettingsController.AutoAim];
        AutoAimTrans.Refresh();

        ControllerLayoutText.Key = ControllerLayoutOptions[SettingsController.ControllerLayout];
        ControllerLayoutText.Refresh();

        UpdateSchemeTexts();
    }
    /// <summary>
    /// The handlers write SettingsController values as soon as they change, but applying them to
    /// input and saving them happen only here, when the panel closes.
    /// </summary>
    void OnDisable()
    {
        StrafeMan_Controller.playerComponent.inControlMenu = false;
        SettingsController.ApplyInputSettings(false);
        SettingsController.SaveSettings(false);
    }
    /// <summary>
    /// The order of cells must match the indexes in RevertKeybinds, which touches entries 0 to 16,
    /// so at least 17 cells are needed.
    /// </summary>
    [SerializeField]
    public GameObject[] cells;
    public List<Text> cellText = new List<Text>();
    public List<KeybindingCell> cellInfo = new List<KeybindingCell>();

    /// <summary>
    /// Picks the scheme for the current ControllerLayout and points each of the fourteen button
    /// labels at that scheme's key before refreshing it.
    /// </summary>
    void UpdateSchemeTexts()
    {
        Schemes currentScheme = ControllerLayoutKeys[SettingsController.ControllerLayout];
        L2Text.Key = currentScheme.L2;
        L2Text.Refresh();
        L1Text.Key = currentScheme.L1;
        L1Text.Refresh();
        DUpAndDownText.Key = currentScheme.DUpAndDown;
        DUpAndDownText.Refresh();
        DLeftText.Key = currentScheme.DLeft;
        DLeftText.Refresh();
        DRightText.Key = currentScheme.DRight;
        DRightText.Refresh();
        LeftStickText.Key = currentScheme.LeftStick;
        LeftStickText.Refresh();
        R2Text.Key = currentScheme.R2;
        R2Text.Refresh();
        R1Text.Key = currentScheme.R1;
        R1Text.Refresh();
        StartText.Key = currentScheme.Start;
        StartText.Refresh();
        TriangleAndCircleText.Key = currentScheme.TriangleAndCircle;
        TriangleAndCircleText.Refresh();
        SquareText.Key = currentScheme.Square;
        SquareText.Refresh();
        CrossText.Key = currentScheme.Cross;
        CrossText.Refresh();
        RightStickText.Key = currentScheme.RightStick;
        RightStickText.Refresh();
        R3Text.Key = currentScheme.R3;
        R3Text.Refresh();
    }
    public TranslationHook L2Text;
    public TranslationHook L1Text;
    public TranslationHook DUpAndDownText;
    public TranslationHook DLeftText;
    public TranslationHook DRightText;
    public TranslationHook LeftStickText;
    public TranslationHook R2Text;
    public TranslationHook R1Text;
    public TranslationHook StartText;
    public TranslationHook TriangleAndCircleText;
    public TranslationHook SquareText;
    public TranslationHook CrossText;
    public TranslationHook RightStickText;
    public TranslationHook R3Text;

    /// <summary>
    /// Flips the live invert flag, updates the label, and mirrors the new value into
    /// SettingsController.MouseInvert so it is saved on close.
    /// </summary>
    public void InvertOptionSelect()
    {
        InputController.Invert = !InputController.Invert;
        if (InvertOffOnTrans == null)
        {
            InvertOffOnTrans = InvertOffOnText.GetComponent<TranslationHook>();
        }
        InvertOffOnTrans.Key = InputController.Invert ? OnText : OffText;
        InvertOffOnTrans.Refresh();
        SettingsController.MouseInvert = InputController.Invert;
    }
    /// <summary>
    /// Steps Controls forward and wraps at the list length; with three options the values go 0, 1,
    /// 2, 0. The grid or picture is then switched to match the new value.
    /// </summary>
    public void ControlInputOptionSelect()
    {
        SettingsController.Controls++;
        if (SettingsController.Controls >= ControlSettingOptions.Count)
        {
            SettingsController.Controls = 0;
        }
        if (ControlsOptionTrans == null)
        {
            ControlsOptionTrans = ControlsOption.GetComponent<TranslationHook>();
        }
        ControlsOptionTrans.Key = ControlSettingOptions[SettingsController.Controls];
        ControlsOptionTrans.Refresh();
        
        UpdateSchemeTexts();

        if (SettingsController.Controls == 1)
        {
            ControlGrid.SetActive(false);
            ControlScheme.gameObject.SetActive(true);
        }
        else
        {
            ControlGrid.SetActive(true);
            ControlScheme.gameObject.SetActive(false);
        }
    }
    /// <summary>
    /// Choosing a layout always forces the scheme view (Controls = 1) and then steps the layout by
    /// dir with wrap-around: layout 3 plus 1 gives 4, which is above 3, so it becomes 0; layout 0
    /// minus 1 gives -1, which becomes 3.
    /// </summary>
    public void ControlSchemeOptionSelect(int dir)
    {
        SettingsController.Controls = 1;
        if (ControlsOptionTrans == null)
        {
            ControlsOptionTrans = ControlsOption.GetComponent<TranslationHook>();
        }
        ControlsOptionTrans.Key = ControlSettingOptions[SettingsController.Controls];
        ControlsOptionTrans.Refresh();

        int newSetting = SettingsController.ControllerLayout;
        newSetting += dir;
        if (newSetting > controlSchemeCount)
        {
            newSetting = 0;
        }
        else if (newSetting < 0)
        {
            newSetting = controlSchemeCount;
        }
        SettingsController.ControllerLayout = newSetting;
        ControllerLayoutText.Key = ControllerLayoutOptions[SettingsController.ControllerLayout];
        ControllerLayoutText.Refresh();

        // Only switches views when the grid is showing; if the picture is already up, it stays as
        // it is.
        if (ControlGrid.activeSelf)
        {
            ControlGrid.SetActive(false);
            ControlScheme.gameObject.SetActive(true);
        }
        UpdateSchemeTexts();
    }

    /// <summary>
    /// Cycles AutoAim through AutoAimOptions in the same way Controls is cycled, wrapping to 0 at
    /// the list length.
    /// </summary>
    public void AutoAimChange()
    {
        SettingsController.AutoAim++;
        if (SettingsController.AutoAim >= AutoAimOptions.Count)
        {
            SettingsController.AutoAim = 0;
        }
        if (AutoAimTrans == null)
        {
            AutoAimTrans = AutoAimText.GetComponent<TranslationHook>();
        }
        AutoAimTrans.Key = AutoAimOptions[SettingsController.AutoAim];
        AutoAimTrans.Refresh();
    }
    /// <summary>
    /// Inverts the slider mapping: a value of 0.05 gives 0, 0.5 gives 0.5 and 0.95 gives 1. The
    /// value stored for saving is InputController.Sensitivity, read after the normalized value is
    /// set.
    /// </summary>
    public void SensitivitySliderChange(float val)
    {
        float normalized = (val - 0.05f) / 0.9f;
        InputController.NormalziedSensitivity = normalized;
        SettingsController.MouseSensitivity = InputController.Sensitivity;
    }
    public void SensitivitySliderChangeY(float val)
    {
        float normalized = (val - 0.05f) / 0.9f;
        InputController.NormalziedSensitivityY = normalized;
        SettingsController.MouseSensitivityY = InputController.SensitivityY;
    }
    /// <summary>
    /// Writes the default binding into each of the first seventeen cells. Entries 8 and 9 both use
    /// Escape with 2 and differ only in the sign of the last argument, entries 10 and 11 use mouse
    /// buttons with 1, and all the others pass 0 and 0.
    /// </summary>
    public void RevertKeybinds()
    {
        cellInfo[0].SetKey(KeyCode.W, 0, 0f);
        cellInfo[1].SetKey(KeyCode.S, 0, 0f);
        cellInfo[2].SetKey(KeyCode.A, 0, 0f);
        cellInfo[3].SetKey(KeyCode.D, 0, 0f);
        cellInfo[4].SetKey(KeyCode.Space, 0, 0f);
        cellInfo[5].SetKey(KeyCode.E, 0, 0f);
        cellInfo[6].SetKey(KeyCode.R, 0, 0f);
        cellInfo[7].SetKey(KeyCode.Q, 0, 0f);
        cellInfo[8].SetKey(KeyCode.Escape, 2, 1f);
        cellInfo[9].SetKey(KeyCode.Escape, 2, -1f);
        cellInfo[10].SetKey(KeyCode.Mouse0, 1, 0f);
        cellInfo[11].SetKey(KeyCode.Mouse1, 1, 0f);
        cellInfo[12].SetKey(KeyCode.Tab, 0, 0f);
        cellInfo[13].SetKey(KeyCode.Z, 0, 0f);
        cellInfo[14].SetKey(KeyCode.Return, 0, 0f);
        cellInfo[15].SetKey(KeyCode.LeftShift, 0, 0f);
        cellInfo[16].SetKey(KeyCode.F, 0, 0f);
    }
}
