/*
 * Runs the menu shown at the end of the tutorial. On enable it equips weapon slot 0 on the player
 * and removes one "StrafeMachineGun" from the inventory. The two leave buttons snapshot the movie
 * and UI cameras into TutorialController.EndingTexture, set static TutorialController flags, save
 * that the tutorial was skipped, and load scene 0. The continue button moves the player to
 * ContinuePosition, re-enables input and hides the movie and menu. Update then enforces the cursor
 * state chosen by ShowCursor on every frame.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class EndTutorialMenuController : BaseMenuController {
    [SerializeField] Camera MovieCamera;
    [SerializeField] Camera UICamera;

    public Transform ContinuePosition;
    public GameObject MoviePlayer;
    public GameObject UIElements;

    bool ShowCursor = true;

    protected override void Start() {
        // The shared menu event system is assigned before base.Start() and PerformInitialSelection
        // run, so both work with it.
        EventSystem = MenuManager.MenuManagerEventSystem;
        base.Start();
        PerformInitialSelection();
    }


    void OnEnable() {
        //Make sure player has shotgun
        StrafeMan_Controller.playerComponent.myEventHandler.SetWeapon.TryStart<int>(0);
        //Remove machine gun from population
        StrafeMan_Controller.playerComponent.myEventHandler.RemoveItem.Try(new object[] { "StrafeMachineGun", 1 });
    }

    /// <summary>
    /// The TutorialController flags are static and so survive the scene load; this handler differs
    /// from OnExitToMainMenu only in setting GoToGameOnTutorialCompleted to true.
    /// </summary>
    public void OnPlayStrafe() {
        // The snapshot is taken before the scene load tears down these cameras.
        CaptureLastFrame();
        TutorialController.GoToGameOnTutorialCompleted = true;

        //auto save
        var cachedSave = STRAFESave.GetCachedSave();
        cachedSave.tutorialSkipped = true;
        STRAFESave.SaveCachedSave();

        TutorialController.TutorialCompleted = true;

        SceneManager.LoadScene(0);
    }

    public void OnExitToMainMenu() {
        CaptureLastFrame();
        TutorialController.GoToGameOnTutorialCompleted = false;

        //auto save
        var cachedSave = STRAFESave.GetCachedSave();
        cachedSave.tutorialSkipped = true;
        STRAFESave.SaveCachedSave();

        TutorialController.TutorialCompleted = true;

        SceneManager.LoadScene(0);
    }

    /// <summary>
    /// Returns the player to play inside the tutorial without any scene change.
    /// </summary>
    public void OnContinueTraining() {
        StrafeMan_Controller.playerGameObject.transform.position = ContinuePosition.position;
        // The camera rotation is reset first, so the assigned Angle comes from ContinuePosition
        // alone.
        StrafeMan_Controller.playerComponent.myCamera.resetInitialRotation();
        StrafeMan_Controller.playerComponent.myCamera.Angle = ContinuePosition.rotation.eulerAngles;

        StrafeMan_Controller.playerComponent.myInput.AllowGameplayInput = true;
        StrafeMan_Controller.playerComponent.myInput.AllowMouseLook = true;
        StrafeMan_Controller.playerComponent.myInput.AllowJump = true;
        StrafeMan_Controller.playerComponent.myInput.AllowInteract = true;

        // The cursor is set directly here so it hides at once instead of one frame later, and
        // ShowCursor keeps Update from turning it back on.
        ShowCursor = false;
        StrafeMan_Controller.playerComponent.myInput.ForceCursor = false;
        Cursor.lockState = CursorLockMode.Locked;
        Cursor.visible = false;
        MoviePlayer.SetActive(false);
        UIElements.SetActive(false);
    }

    /// <summary>
    /// Each camera's target texture is swapped for EndingTexture, rendered once by hand, and then
    /// restored. The UI camera renders second, so it draws on top of the movie frame unless that
    /// camera clears the texture.
    /// </summary>
    void CaptureLastFrame() {
        //capture the last frame of the render texture
        var renderTexture = MovieCamera.targetTexture;
        MovieCamera.targetTexture = TutorialController.EndingTexture;
        MovieCamera.Render();
        MovieCamera.targetTexture = renderTexture;

        //also the 2D stuff
        renderTexture = UICamera.targetTexture;
        UICamera.targetTexture = TutorialController.EndingTexture;
        UICamera.Render();
        UICamera.targetTexture = renderTexture;
    }

    /// <summary>
    /// Runs every frame, so anything else that changes ForceCursor or the cursor lock is overridden
    /// while this component is enabled.
    /// </summary>
    void Update() {
        if (ShowCursor) {
            StrafeMan_Controller.playerComponent.myInput.ForceCursor = true;
            Cursor.lockState = CursorLockMode.None;
            Cursor.visible = true;
        }
        else {
            StrafeMan_Controller.playerComponent.myInput.ForceCursor = false;
            Cursor.lockState = CursorLockMode.Locked;
            Cursor.visible = false;
        }
    }
}
