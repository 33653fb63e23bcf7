/*
 * Hosts the full options menu and its five submenus: audio, controls, gameplay, video and stats.
 * InitializeFullOptionsMenu hands this menu's EventSystem to every submenu and hides them all. The
 * select handlers open one submenu through EnterSubMenu. CancelCurrentMenu closes it and puts
 * selection back on that submenu's header. Only one submenu is tracked in currentMenuController at
 * a time.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class FullOptionsMenuController : BaseMenuController {
    // -- Public Members --

    public AudioClip prevSFX;
    public AudioClip fwdSFX;
    public AudioClip navSFX;
    public UnityEngine.Audio.AudioMixerGroup group;

    [SerializeField] BaseMenuController AudioMenuController;
    [SerializeField] Header AudioHeader;

    [SerializeField] BaseMenuController ControlsMenuController;
    [SerializeField] Header ControlsHeader;

    [SerializeField] BaseMenuController GameplayMenuController;
    [SerializeField] Header GameplayHeader;

    [SerializeField] BaseMenuController VideoMenuController;
    [SerializeField] Header VideoHeader;

    [SerializeField] BaseMenuController StatsMenuController;
    [SerializeField] Header StatsHeader;

    public Text VersionNumber;

    BaseMenuController currentMenuController;
    Header previouslySelectedMenuHeader;

    /// <summary>
    /// Must run after EventSystem is set, since that reference is copied into each submenu.
    /// </summary>
    public void InitializeFullOptionsMenu() {
        VersionNumber.text = "STRAFE® V" + 1.4f.ToString();
        AudioMenuController.EventSystem = EventSystem;
        ControlsMenuController.EventSystem = EventSystem;
        GameplayMenuController.EventSystem = EventSystem;
        VideoMenuController.EventSystem = EventSystem;
        StatsMenuController.EventSystem = EventSystem;

        AudioMenuController.gameObject.SetActive(false);
        ControlsMenuController.gameObject.SetActive(false);
        GameplayMenuController.gameObject.SetActive(false);
        VideoMenuController.gameObject.SetActive(false);
        StatsMenuController.gameObject.SetActive(false);
    }

    // -- UI Events --

    public void AudioOptionsSelect() {
        EnterSubMenu(AudioMenuController, AudioHeader);
    }

    public void ControlOptionsSelect() {
        EnterSubMenu(ControlsMenuController, ControlsHeader);
    }

    public void GameplayOptionsSelect() {
        EnterSubMenu(GameplayMenuController, GameplayHeader);
    }

    public void VideoOptionsSelect() {
        EnterSubMenu(VideoMenuController, VideoHeader);
    }

    public void StatsOptionsSelect() {
        EnterSubMenu(StatsMenuController, StatsHeader);
    }

    // --------
    public bool CancelCurrentMenu() {
        // Returns false when no submenu is open, which tells the caller nothing was closed.
        if (currentMenuController == null) return false;
        ClearCurrentMenuController();
        // Falls back to FirstSelected when no header has been recorded yet.
        EventSystem.SetSelectedGameObject(previouslySelectedMenuHeader ? previouslySelectedMenuHeader.gameObject : FirstSelected);

        AudioSource s = Strafe_Utils.PlayAudioAt(prevSFX, transform.position, .3f, 1000000f, 0, group, true, 1.0f, 1.01f);
        // Zero pan and zero spatial blend make the cue play as flat 2D sound.
        s.panStereo = 0;
        s.spatialBlend = 0;

        return true;
    }

    void ClearCurrentMenuController() {
        if (currentMenuController == null) return;
        currentMenuController.Deselect();
        currentMenuController.gameObject.SetActive(false);
        currentMenuController = null;
    }

    /// <summary>
    /// The open submenu is closed first, so opening a second one deactivates the first.
    /// </summary>
    void EnterSubMenu(BaseMenuController menuController, Header menuHeader) {
        ClearCurrentMenuController();
        currentMenuController = menuController;
        currentMenuController.gameObject.SetActive(true);
        // In the frame the Shoot button is released, the submenu opens without preselecting its
        // first item.
        if (!Input.GetButtonUp("Shoot")) {
            EventSystem.SetSelectedGameObject(currentMenuController.FirstSelected);
        }

        AudioSource s = Strafe_Utils.PlayAudioAt(fwdSFX, transform.position, .3f, 1000000f, 0, group, true, 1.0f, 1.01f);
        s.panStereo = 0;
        s.spatialBlend = 0;
        // Recorded so that CancelCurrentMenu can return selection to this header.
        previouslySelectedMenuHeader = menuHeader;
    }

    /// <summary>
    /// Selection moves to the open submenu's DeselectProxy, or to this menu's own when no submenu
    /// is open.
    /// </summary>
    public override void Deselect() {
        BaseMenuController menu = currentMenuController != null ? currentMenuController : this;
        EventSystem.SetSelectedGameObject(menu.DeselectProxy);
    }
}
