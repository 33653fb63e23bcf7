/*
 * Drives a 3D main menu where the player looks around a scene and picks items with either
 * mouse-look or directional buttons. OnEnable and Start prepare state: level generation is
 * started, the camera is set to render into a texture, and cursor and angle limits are computed
 * from the camera's starting pose. Each frame, Update either turns the camera from mouse deltas
 * and picks the target under an in-world cursor by raycast, or follows the directional links
 * between targets and tweens the camera toward the chosen one. Public hover, unhover and confirm
 * handlers play sounds, tweens and light changes, or start scene changes. The controlAvailable
 * flag gates all of Update's navigation; popups and sub-menus clear it and later calls set it
 * again.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.Audio;

using DG.Tweening;
using UnityEngine.SceneManagement;

using System;

using Rewired;

public class MainMenuController : MonoBehaviour
{

	void OnEnable () {
        
        // When this F10 key check passes on enable, every PlayerPrefs entry is wiped before
        // anything else runs.
        if(Input.GetKey(KeyCode.F10, true))
        {
            PlayerPrefs.DeleteAll();
        }

        // If a quick save exists, its Modifier is copied into the static
        // ModMachine.ModToSet.modset.
        if (STRAFESave.GetCachedSave().quickSave != null)
        {
            ModSet set = new ModSet();

            ModMachine.ModToSet.modset = STRAFESave.GetCachedSave().quickSave.Modifier;
        }
        
        LevelGenManager.SpeedZoneRun = 0;

        //View Tutorial if Not Completed
        if (!TutorialController.TutorialCompleted && LoadCount == 0)
        {
            StartCoroutine(PlayBumpers());
        }
        else
        {
            GetComponent<AudioSource>().Play();

            controlAvailable = true;
            vp_Timer.In(0.1f, () => { ngPopCheck(); });

            // Generation is skipped on quick restart; Start destroys this object in that case.
            if (!LevelGenManager.QuickRestart)
                StartCoroutine(GenerateNextFrame());
        }
        // Counting after the branch is what makes the LoadCount == 0 test true only on the very
        // first enable.
        LoadCount++;
        // Quick restart is blocked while the menu is up.
        PauseMenuController.AllowQuickRestart = false;
    }

    public static int LoadCount;

    /// <summary>
    /// The coroutine itself yields at once; the work is scheduled through vp_Timer. On that timer
    /// tick it generates a level, starts the ambience loop and enables the menu through
    /// OnSplashEnded.
    /// </summary>
    IEnumerator PlayBumpers()
    {
        vp_Timer.In(0.0001f, () =>
        {
            LevelGen.GetComponent<LevelGenManager>().GenerateLevel();
            MenuAmbience.Play();
            OnSplashEnded();
        });
        yield break;
    }

    /// <summary>
    /// The two end-of-frame waits push generation to the end of the frame after OnEnable ran.
    /// </summary>
    IEnumerator GenerateNextFrame()
    {
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();

		LevelGen.GetComponent<LevelGenManager>().GenerateLevel();
    }
	
	/// <summary>
	/// Start registers the static instance used by ActiveAndEnabled and fetches the wipe from the
	/// player. If the tutorial was just finished and should lead straight into the game, the menu
	/// deactivates itself and plays the tutorial wipe, skipping all camera and input setup.
	/// </summary>
	void Start () {
        TheMainMenuController = this;

        MainMenuDoomWipe = StrafeMan_Controller.playerGameObject.GetComponentInChildren<DoomStyleWipe>();

        if (TutorialController.TutorialCompleted && TutorialController.GoToGameOnTutorialCompleted)
        {
            gameObject.SetActive(false);
            MainMenuDoomWipe.DoItTutorial(-1);
            return;
        }

        // This restriction is popped again by OnPlayConfirm and OnTutorialConfirm when they leave
        // the menu.
        ControllerMapManager.PushRestriction("Default");

	    
        MyCamera = GetComponentInChildren<Camera>();
        // The starting forward vector and euler angles are the reference that mouse-look measures
        // every later deviation against.
        DefaultForward = MyCamera.transform.forward;

        startX = MyCamera.transform.eulerAngles.x;
        startY = MyCamera.transform.eulerAngles.y;
        startZ = MyCamera.transform.eulerAngles.z;

        
        // The texture is sized only if it was not already created. Wider screens than 1.8 keep
        // full height and cap width at 1.77 times height; for example, 2560x1080 (aspect 2.37)
        // gives 1911x1080, while 1920x1080 (aspect 1.78) uses the screen size.
        MyCamera.targetTexture = RenderTexture;

        if (!RenderTexture.IsCreated())
        {
            if ((float)Screen.width / (float)Screen.height > 1.8f)
            {
                RenderTexture.height = Screen.height;
                RenderTexture.width = (int)((float)Screen.height * 1.77f);
            }
            else
            {
                RenderTexture.width = Screen.width;
                RenderTexture.height = Screen.height;
            }
        }

        // This is the visible rectangle at the cursor's depth: height = 2·z·tan(fov/2) and width =
        // height·aspect. With fov 60, z 1 and a 16:9 camera this is about 2.05 by 1.15. Update
        // scales cursor offsets by half of each side.
        float mouseCursorZ = MainMenuMouseCursor.transform.localPosition.z;
        float height = 2f * mouseCursorZ * Mathf.Tan(MyCamera.fieldOfView * 0.5f * Mathf.Deg2Rad);
        float width = height * MyCamera.aspect;
        frustumRectAtMouseCursor = new Vector2(width, height);


        // Each limit vector holds the minimum in x, the start angle in y and the maximum in z,
        // each ±90 degrees and wrapped into 0..360. A start yaw of 10 gives 280, 10 and 100.
        // Update only uses x and z, to decide which side of the start the camera is on.
        Vector3 localEuler = MyCamera.transform.localEulerAngles;
        horizontalAngleLimits.y = localEuler.y;
        horizontalAngleLimits.x = NormalizeAngle(localEuler.y - 90);
        horizontalAngleLimits.z = NormalizeAngle(localEuler.y + 90);
        verticalAngleLimits.y = localEuler.x;
        verticalAngleLimits.x = NormalizeAngle(localEuler.x - 90);
        verticalAngleLimits.z = NormalizeAngle(localEuler.x + 90);

        // The array order set here is the order in which GetCurrentPointedAtNavTarget tests
        // targets.
        navTargets = GetComponentsInChildren<MainMenuNavTarget>();
        tutorialBookAnimators = TutorialBook.GetComponents<DOTweenAnimation>();

        // The system cursor is locked and hidden; mouse deltas turn the camera and the in-world
        // cursor object stands in for the pointer.
        Cursor.lockState = CursorLockMode.Locked;
        Cursor.visible = false;

        if (!usingMouseNav)
        {
            MainMenuMouseCursor.SetActive(false);
        }

        // A quick restart or quick-save load needs no menu, so it is destroyed; otherwise any
        // leftover QuickRestartController object is removed.
        if (LevelGenManager.QuickRestart || LevelGenManager.LoadQuickSave)
            GameObject.Destroy(gameObject);
        else if (QuickRestartController.controller != null)
            GameObject.Destroy(QuickRestartController.controller.gameObject);
	}
    
    void Update()
    {

        // While the movie plays, it is advanced here each frame.
        if (TorvovikMovie.IsMoviePlaying())
        {
            TorvovikMovie.Update();
        }

		// The popup is handled before the control gate because ngPopCheck clears controlAvailable
		// while it shows. Any key, the GamepadCheck button or a left click dismisses it, restores
		// control, sets PlayedOnce and writes the cached save to disk.
		if(ThankYouPopup.activeSelf)
		{
			if(Input.anyKeyDown || Input.GetButtonDown("GamepadCheck") || Input.GetMouseButtonDown(0))
			{
				controlAvailable = true;
				ThankYouPopup.SetActive(false);
				STRAFESave.GetCachedSave().PlayedOnce = true;
				STRAFESave.Save(STRAFESave.GetCachedSave(), "/Save.STRAFE");
			}
		}

        if (!controlAvailable)
        {
            return;
        }

        // The menu mixer snapshot fades in over one second, once, on the first frame that has
        // control.
        if (!transitioned)
        {
            mainMenuSnap.TransitionTo(1f);
            transitioned = true;
        }

        float mouseX = Input.GetAxisRaw("Mouse X");
        float mouseY = Input.GetAxisRaw("Mouse Y");

        float navX = Input.GetAxisRaw(HorizontalNavAxis);
        float navY = Input.GetAxisRaw(VerticalNavAxis);

        // Whichever input moved last wins. Any mouse motion switches to mouse mode, and any nav
        // axis switches to button mode; the in-world cursor is shown only in mouse mode.
        if (!usingMouseNav)
        {
            // If the mouse has moved and we're currently using button nav, change to mouse nav.
            if (!Mathf.Approximately(mouseX, 0) || !Mathf.Approximately(mouseY, 0))
            {
                usingMouseNav = true;
                MainMenuMouseCursor.SetActive(true);
            }
        }
        else
        {
            // If the nav keys or buttons have been pressed and we're currently using mouse nav, change to button nav.
            if (!Mathf.Approximately(navX, 0) || !Mathf.Approximately(navY, 0))
            {
                usingMouseNav = false;
                MainMenuMouseCursor.SetActive(false);
            }
        }

        MainMenuNavTarget newTarget = null;

        if (usingMouseNav)
        {
            // Yaw and pitch deviations from the start are each rebuilt as a single-axis rotation
            // and measured with Quaternion.Angle, which gives an unsigned 0..180 value. For
            // example, yaw going from 0 to 350 gives angleX = 10.
            Vector3 euler = MyCamera.transform.rotation.eulerAngles;

            Quaternion currentRotX = Quaternion.LookRotation(DefaultForward, Vector3.up) * Quaternion.AngleAxis(euler.y - startY, Vector3.up);
            Quaternion currentRotY = Quaternion.LookRotation(DefaultForward, Vector3.up) * Quaternion.AngleAxis(euler.x - startX, Vector3.right);
            float angleX = Quaternion.Angle(currentRotX, Quaternion.LookRotation(DefaultForward, Vector3.up));
            float angleY = Quaternion.Angle(currentRotY, Quaternion.LookRotation(DefaultForward, Vector3.up));

            Vector3 localEuler = MyCamera.transform.localEulerAngles;
            // The cursor offset is the clamped angle as a fraction of MaxRotationCursor, times
            // half the frustum side. With MaxRotationCursor.x = 20 and angleX = 10 the cursor sits
            // halfway to the edge. The sign lost by Quaternion.Angle is restored by checking which
            // ±90 limit the current angle is nearer. The vertical sign is reversed because a
            // smaller pitch euler angle looks upward.
            float mouseCursorXOffset = Mathf.Clamp(angleX, 0, MaxRotationCursor.x) / MaxRotationCursor.x;
            float mouseCursorYOffset = Mathf.Clamp(angleY, 0, MaxRotationCursor.y) / MaxRotationCursor.y;
            Vector3 mouseCursorPos = MainMenuMouseCursor.transform.localPosition;
            mouseCursorPos.x = (mouseCursorXOffset) * frustumRectAtMouseCursor.x * 0.5f;
            float compX = Mathf.Abs(Mathf.DeltaAngle(localEuler.y, horizontalAngleLimits.x));
            float compY = Mathf.Abs(Mathf.DeltaAngle(localEuler.y, horizontalAngleLimits.z));
            mouseCursorPos.x *= (compX < compY) ? -1 : 1;
            mouseCursorPos.y = (mouseCursorYOffset) * frustumRectAtMouseCursor.y * 0.5f;
            compX = Mathf.Abs(Mathf.DeltaAngle(localEuler.x, verticalAngleLimits.x));
            compY = Mathf.Abs(Mathf.DeltaAngle(localEuler.x, verticalAngleLimits.z));
            mouseCursorPos.y *= (compX < compY) ? 1f : -1f;
            MainMenuMouseCursor.transform.localPosition = mouseCursorPos;

            // Sensitivity falls linearly from BaseSensitivity at the start pose to zero at maxRot
            // degrees. With maxRot 10 and angleX 5 it is half, so the view resists turning further
            // out.
            float sensitivityX = Mathf.Lerp(BaseSensitivity, 0, Mathf.Clamp01(angleX / maxRot));
            float sensitivityY = Mathf.Lerp(BaseSensitivity, 0, Mathf.Clamp01(angleY / maxRot));

            // If this frame's raw delta would bring the view back toward the start, full
            // sensitivity is restored, so the player never gets stuck at the edge.
            if (Quaternion.Angle(currentRotX * Quaternion.AngleAxis(mouseX, Vector3.up), Quaternion.LookRotation(DefaultForward, Vector3.up)) < angleX)
            {
                sensitivityX = BaseSensitivity;
            }
            if (Quaternion.Angle(currentRotY * Quaternion.AngleAxis(mouseY, -Vector3.right), Quaternion.LookRotation(DefaultForward, Vector3.up)) < angleY)
            {
                sensitivityY = BaseSensitivity;
            }

            // Yaw and pitch are applied in local space. The roll that composing them builds up is
            // then cancelled by forcing z back to the starting roll.
            Vector2 finalSensivityVector = new Vector2(mouseX * sensitivityX, mouseY * sensitivityY);
            Quaternion quatX = Quaternion.AngleAxis(finalSensivityVector.x, Vector3.up);
            Quaternion quatY = Quaternion.AngleAxis(finalSensivityVector.y, -Vector3.right);
            Quaternion quat = quatX * quatY;
            MyCamera.transform.rotation = MyCamera.transform.rotation * quat;
            Vector3 adjustedEuler = MyCamera.transform.rotation.eulerAngles;
            MyCamera.transform.rotation = Quaternion.Euler(new Vector3(adjustedEuler.x, adjustedEuler.y, startZ));

            // Either the old or the new target may be null, meaning the cursor is over nothing;
            // each event fires only for a non-null side.
            newTarget = GetCurrentPointedAtNavTarget();
            if (newTarget != currentSelectedTarget)
            {
                if (currentSelectedTarget != null && currentSelectedTarget.OnUnhovered != null)
                {
                    currentSelectedTarget.OnUnhovered.Invoke();
                }
                currentSelectedTarget = newTarget;
                if (currentSelectedTarget != null && currentSelectedTarget.OnHovered != null)
                {
                    currentSelectedTarget.OnHovered.Invoke();
                }
            }

            if(currentSelectedTarget != null && Input.GetButtonDown(ConfirmButton))
            {
                if(currentSelectedTarget.OnConfirm != null)
                {
                    currentSelectedTarget.OnConfirm.Invoke();
                }
            }
        }
        else
        {
            // ProcessNavButtons must run first; it timestamps presses so that ButtonDownThisFrame
            // reports a direction only on the frame of a press or repeat.
            ProcessNavButtons(navX, navY);

            MainMenuNavTarget oldTarget = currentSelectedTarget;

            // With nothing selected, the first nav input selects DefaultNavTarget and does not
            // also follow a link on that frame.
            if (currentSelectedTarget == null)
            {
                if (!Mathf.Approximately(navX, 0) || !Mathf.Approximately(navY, 0))
                {
                    currentSelectedTarget = DefaultNavTarget;
                }
            }
            else
            {
                // A direction with no link leaves the selection unchanged.
                switch (ButtonDownThisFrame)
                {
                    case NavButtons.Left:
                        if (currentSelectedTarget.LeftNav)
                        {
                            currentSelectedTarget = currentSelectedTarget.LeftNav;
                        }
                        break;
                    case NavButtons.Right:
                        if (currentSelectedTarget.RightNav)
                        {
                            currentSelectedTarget = currentSelectedTarget.RightNav;
                        }
                        break;
                    case NavButtons.Down:
                        if (currentSelectedTarget.DownNav)
                        {
                            currentSelectedTarget = currentSelectedTarget.DownNav;
                        }
                        break;
                    case NavButtons.Up:
                        if (currentSelectedTarget.UpNav)
                        {
                            currentSelectedTarget = currentSelectedTarget.UpNav;
                        }
                        break;
                }
            }

            // On a change, the old target is unhovered and the new one hovered. Any running camera
            // tween is killed so two rotations never fight, and the camera turns to the target's
            // LocalEulerTarget over 0.5 s.
            if (oldTarget != currentSelectedTarget)
            {
                if (oldTarget != null && oldTarget.OnUnhovered != null)
                {
                    oldTarget.OnUnhovered.Invoke();
                }
                if (currentSelectedTarget.OnHovered != null)
                {
                    currentSelectedTarget.OnHovered.Invoke();
                }
                if (currentNavTween != null && currentNavTween.IsActive())
                {
                    currentNavTween.Kill();
                }
                currentNavTween = MyCamera.transform.DOLocalRotate(currentSelectedTarget.LocalEulerTarget, 0.5f);
            }
            

            if (currentSelectedTarget != null && Input.GetButtonDown(ConfirmButton))
            {
                if (currentSelectedTarget.OnConfirm != null)
                {
                    currentSelectedTarget.OnConfirm.Invoke();
                }
            }
            
        }

    }

    /// <summary>
    /// The dominant axis picks the direction, and a tie between non-zero axes goes to the vertical
    /// branch. The press time is reset when the direction changes or when the repeat time passes.
    /// With a 0.5 s interval, holding right from t = 1.0 steps again at the first frame at or after
    /// 1.5. Releasing also counts as a change, but it yields None, so nothing moves.
    /// </summary>
    private void ProcessNavButtons(float navX, float navY)
    {
        NavButtons prevButton = currentButton;
        if (Mathf.Approximately(navX, 0f) && Mathf.Approximately(navY, 0f))
        {
            currentButton = NavButtons.None;
        }
        else if (Mathf.Abs(navX) > Mathf.Abs(navY))
        {
            if (navX < 0f)
            {
                currentButton = NavButtons.Left;
            }
            else if (navX > 0f)
            {
                currentButton = NavButtons.Right;
            }
        }
        else
        {
            if (navY < 0f)
            {
                currentButton = NavButtons.Down;
            }
            else if (navY > 0f)
            {
                currentButton = NavButtons.Up;
            }
        }

        if (prevButton != currentButton || Time.unscaledTime >= currentButtonRepeatTime)
        {
            currentButtonTimePressed = Time.unscaledTime;
            currentButtonRepeatTime = currentButtonTimePressed + ButtonRepeatInterval;
        }
    }

    /// <summary>
    /// This is the counterpart to the options and DOS handlers, which clear controlAvailable when
    /// opening their screens.
    /// </summary>
    public void RegainControl()
    {
        controlAvailable = true;
    }

    /// <summary>
    /// The red channel runs from 0.13 (off) to 1 (white), so the tween time is scaled by the
    /// distance still left to white to keep a constant speed after an interrupted fade. Starting
    /// from r = 0.565 gives 0.5 × 0.5 = 0.25 s. The shared material is tinted, so every renderer
    /// using it changes.
    /// </summary>
    public void OnPlayHovered()
    {
        if (currentPlayScreenTween != null && currentPlayScreenTween.IsActive())
        {
            currentPlayScreenTween.Kill();
        }
        AudioSource source = Strafe_Utils.PlayAudioAt(playScreenOn, transform.position, 0.6f, 1000f, 0f, group, true, 1f, 1.01f, 0);
        PlayScreenAnimator.fps = 3;
        Material playMaterial = PlayScreenAnimator.GetComponent<Renderer>().sharedMaterial;
        float colorModifier = 1.0f - ((playMaterial.color.r - 0.13f) / 0.87f);
        currentPlayScreenTween = playMaterial.DOColor(Color.white, 0.5f * colorModifier);
    }

    /// <summary>
    /// This mirrors OnPlayHovered: the duration is proportional to how far red is above 0.13, so a
    /// fully white screen takes 0.5 s. Setting fps to 0 freezes the screen animation.
    /// </summary>
    public void OnPlayUnhovered()
    {
        if (currentPlayScreenTween != null && currentPlayScreenTween.IsActive())
        {
            currentPlayScreenTween.Kill();
        }
        AudioSource source = Strafe_Utils.PlayAudioAt(playScreenOff, transform.position, 0.15f, 1000f, 0f, group, true, 1f, 1.01f, 0);
        PlayScreenAnimator.fps = 0;
        Material playMaterial = PlayScreenAnimator.GetComponent<Renderer>().sharedMaterial;
        float colorModifier = (playMaterial.color.r - 0.13f) / 0.87f;
        currentPlayScreenTween = playMaterial.DOColor(Color.white * 0.13f, 0.5f * colorModifier);
    }

    public NGP_Controller NGP_Controller;

    public void OnNGPHovered ()
    {
        NGP_Controller.SetHovered(true);
    }

    public void OnNGPUnhovered ()
    {
        NGP_Controller.SetHovered(false);
    }

    /// <summary>
    /// In button mode the confirm also moves the selection to the current target's UpNav, repeating
    /// Update's unhover, hover and camera tween steps. It expects a selected target with an UpNav
    /// link.
    /// </summary>
    public void OnNGPConfirm ()
    {
        NGP_Controller.OnClick();

        if (usingMouseNav)
        {
            return;
        }

        MainMenuNavTarget oldTarget = currentSelectedTarget;
        

        currentSelectedTarget = currentSelectedTarget.UpNav;

        if (oldTarget != null && oldTarget.OnUnhovered != null)
        {
            oldTarget.OnUnhovered.Invoke();
        }
        if (currentSelectedTarget.OnHovered != null)
        {
            currentSelectedTarget.OnHovered.Invoke();
        }
        if (currentNavTween != null && currentNavTween.IsActive())
        {
            currentNavTween.Kill();
        }
        currentNavTween = MyCamera.transform.DOLocalRotate(currentSelectedTarget.LocalEulerTarget, 0.5f);
    }

    /// <summary>
    /// With a quick save, Play resumes it through a scene reload. Otherwise it pops the input
    /// restriction and plays the normal or easy confirm sound. That sound is parented to the player
    /// with doppler off so it follows them. Play then starts the game mixer snapshot over 4 s,
    /// hides the menu and runs the wipe, whose completion destroys this object.
    /// </summary>
    public void OnPlayConfirm()
    {
        if (STRAFESave.GetCachedSave().quickSave != null)
        {
            PerformQuickSaveLoad();
		}
		else
        {
            ControllerMapManager.PopRestriction();

            AudioSource confirmSource = null;

            if (!LevelGenManager.Easy)
            {
                confirmSource = Strafe_Utils.PlayAudioAt(playScreenConfirm, transform.position, 0.3f, 1000f, 0f, group, true, 1f, 1.01f, 0);
            }
            else if (easyConfirm != null)
            {
                confirmSource = Strafe_Utils.PlayAudioAt(easyConfirm, transform.position, 1.0f, 1000f, 0f, group, true, 1f, 1.01f, 0);
            }

            if (confirmSource != null)
            {
                confirmSource.dopplerLevel = 0f;
                confirmSource.transform.parent = StrafeMan_Controller.playerGameObject.transform;
            }

            enterGameSnap.TransitionTo(4f);

            gameObject.SetActive(false);
            MainMenuDoomWipe.OnComplete += OnDoomWipeComplete;
            MainMenuDoomWipe.DoIt(-1);
        }
	}

    /// <summary>
    /// The listener is muted, the QuickRestart resource is instantiated, scene 0 is reloaded, and
    /// then the pools are reset and unused assets released.
    /// </summary>
    public static void PerformQuickRestart()
    {
        AudioListener.volume = 0;
        GameObject.Instantiate(Resources.Load("QuickRestart"));
        SceneManager.LoadScene(0);
        Strafe_Pooling.resetPools();
        Resources.UnloadUnusedAssets();
    }

    /// <summary>
    /// The flag and weapon are set before the restart so the reloaded scene sees them; Start then
    /// destroys the new menu because LoadQuickSave is set.
    /// </summary>
    public static void PerformQuickSaveLoad()
    {
        LevelGenManager.LoadQuickSave = true;
        LevelGenManager.QuickWeapon = STRAFESave.GetCachedSave().quickSave.Primary; //store weapon
        PerformQuickRestart();
    }

    /// <summary>
    /// The handler unsubscribes itself so it runs once, then clears the static instance so
    /// ActiveAndEnabled no longer reports this menu.
    /// </summary>
    private void OnDoomWipeComplete()
    {
        MainMenuDoomWipe.OnComplete -= OnDoomWipeComplete;
        GameObject.Destroy(gameObject);
        TheMainMenuController = null;
        MenuManager.Instance.CleanUpDOSAssets();
    }

    /// <summary>
    /// Hovering Options switches the lamp light, its flicker and its material on; unhovering
    /// reverses all three.
    /// </summary>
    public void OnOptionsHovered()
    {
        AudioSource source = Strafe_Utils.PlayAudioAt(optionsOn, transform.position, 0.3f, 1000f, 0f, group, true);
        LampLightFlicker.MyLight.enabled = true;
        LampLightFlicker.enabled = true;
        LampLightFlicker.SetOnMaterial();
    }

    public void OnOptionsUnhovered()
    {
        AudioSource source = Strafe_Utils.PlayAudioAt(optionsOff, transform.position, 0.15f, 1000f, 0f, group, true);
        LampLightFlicker.SetOffMaterial();
        LampLightFlicker.MyLight.enabled = false;
        LampLightFlicker.enabled = false;
    }

    /// <summary>
    /// Input is handed to the options menu with a free, visible cursor; RegainControl gives it
    /// back.
    /// </summary>
    public void OnOptionsConfirm()
    {
        controlAvailable = false;
        Cursor.lockState = CursorLockMode.None;
        Cursor.visible = true;
        MenuManager.Instance.EnterFullOptionsMenu();
    }

    public void OnDOSHovered()
    {
    }

    public void OnDOSUnhovered()
    {
    }

    /// <summary>
    /// In a demo build the DOS screen opens only when AllowDos is set.
    /// </summary>
    public void OnDOSConfirm()
    {
        if (LevelGenManager.DemoBuild && !LevelGenManager.AllowDos)
        {
            return;
        }

        controlAvailable = false;
        Cursor.lockState = CursorLockMode.None;
        Cursor.visible = true;
        MenuManager.Instance.EnterDOSScreenMenu();
    }

    /// <summary>
    /// Every DOTweenAnimation on the book plays forward on hover and backward on unhover, so an
    /// interrupted hover reverses from where it stands.
    /// </summary>
    public void OnTutorialHovered()
    {
        AudioSource source = Strafe_Utils.PlayAudioAt(tutorialOn, transform.position, 0.3f, 1000f, 0f, group, true);
        for (int ii = 0; ii < tutorialBookAnimators.Length; ++ii)
        {
            tutorialBookAnimators[ii].DOPlayForward();
        }
    }

    public void OnTutorialUnhovered()
    {
        AudioSource source = Strafe_Utils.PlayAudioAt(tutorialOff, transform.position, 0.3f, 1000f, 0f, group, true);
        for (int ii = 0; ii < tutorialBookAnimators.Length; ++ii)
        {
            tutorialBookAnimators[ii].DOPlayBackwards();
        }
    }

    /// <summary>
    /// This does nothing in a demo build. Otherwise it pops the restriction, sets
    /// SceneLoader.overrideSceneToLoad to "Tutorial" and loads scene index 0.
    /// </summary>
    public void OnTutorialConfirm()
    {
        if (LevelGenManager.DemoBuild)
        {
            return;
        }

        ControllerMapManager.PopRestriction();
        SceneLoader.overrideSceneToLoad = "Tutorial";
        SceneManager.LoadScene(0);
    }

    /// <summary>
    /// The four quit tweens are always created together, so the handle tween's state stands for all
    /// of them. The loop sound starts only once and is tracked by exitLooping. Full tilt is euler
    /// 325, that is, 35 degrees from rest, and the duration is scaled by the tilt still left. At
    /// 342.5 the handle is halfway, so the tween takes 0.25 s.
    /// </summary>
    public void OnQuitHovered()
    {
        if (currentExitHandleTween != null && currentExitHandleTween.IsActive())
        {
            currentExitHandleTween.Kill();
            currentRightExitLightTween.Kill();
            currentLeftExitLightTween.Kill();
            currentMainLightTween.Kill();
        }
        AudioSource source = Strafe_Utils.PlayAudioAt(quitHandleDown, transform.position, 0.3f, 1000f, 0f, group, true);
        if (!exitLooping)
        {
            loopSource = Strafe_Utils.PlayAudioAt(quitHandleLoop, transform.position, 0.4f, 1000f, 0f, group, false);
            loopSource.loop = true;
            loopSource.dopplerLevel = 0f;
            exitLooping = true;
        }
        float rotationModifier = Mathf.Abs(ExitHandlePivot.localEulerAngles.x) < 0.001f ? 1f : 1.0f - Mathf.Clamp01((360f - ExitHandlePivot.localEulerAngles.x) / 35f);
        currentExitHandleTween = ExitHandlePivot.DOLocalRotate(new Vector3(325, 0, 0), 0.5f * rotationModifier);
        currentRightExitLightTween = RightExitLight.DOIntensity(4, 0.5f * rotationModifier);
        currentLeftExitLightTween = LeftExitLight.DOIntensity(4, 0.5f * rotationModifier);
        currentMainLightTween = MainLight.DOIntensity(0, 0.5f * rotationModifier);
    }

    /// <summary>
    /// The return duration is proportional to the current tilt, so from full tilt (325) it takes
    /// the full 0.5 s. The exit lights go dark and the main light returns to 6.
    /// </summary>
    public void OnQuitUnhovered()
    {
        if(currentExitHandleTween != null && currentExitHandleTween.IsActive())
        {
            currentExitHandleTween.Kill();
            currentRightExitLightTween.Kill();
            currentLeftExitLightTween.Kill();
            currentMainLightTween.Kill();
        }
        AudioSource source = Strafe_Utils.PlayAudioAt(quitHandleUp, transform.position, 0.4f, 1000f, 0f, group, true);
        if (exitLooping)
        {
            loopSource.Stop();
            exitLooping = false;
        }
        float rotationModifier = Mathf.Clamp01((360f - ExitHandlePivot.localEulerAngles.x) / 35f);
        currentExitHandleTween = ExitHandlePivot.DOLocalRotate(new Vector3(0, 0, 0), 0.5f * rotationModifier);
        currentRightExitLightTween = RightExitLight.DOIntensity(0, 0.5f * rotationModifier);
        currentLeftExitLightTween = LeftExitLight.DOIntensity(0, 0.5f * rotationModifier);
        currentMainLightTween = MainLight.DOIntensity(6, 0.5f * rotationModifier);
    }

    public void OnQuitConfirm()
    {
        Application.Quit();
    }

    /// <summary>
    /// A ray is cast from the camera through the in-world cursor, and each target's collider is
    /// tested up to 10 units away. The first hit in array order is returned, not the nearest; null
    /// means nothing is hit.
    /// </summary>
    private MainMenuNavTarget GetCurrentPointedAtNavTarget()
    {
        Ray ray = new Ray(MyCamera.transform.position, MainMenuMouseCursor.transform.position - MyCamera.transform.position);
        RaycastHit hit = new RaycastHit();
        for (int ii = 0; ii < navTargets.Length; ++ii)
        {
            MainMenuNavTarget target = navTargets[ii];
            if(target.TargetCollider.Raycast(ray, out hit, 10f))
            {
                return target;
            }
        }
        return null;
    }

    private enum NavButtons
    {
        None,
        Left,
        Right,
        Up,
        Down
    }

    /// <summary>
    /// Mouse-look tuning: BaseSensitivity is the multiplier at the start pose, and maxRot is the
    /// deviation in degrees where it reaches zero.
    /// </summary>
    private NavButtons currentButton = NavButtons.None;
    [SerializeField]
    public float BaseSensitivity = 1;
    [SerializeField]
    public float maxRot = 10;
    protected float startX;
    protected float startY;
    protected float startZ;
    protected float curSensitivity;
    protected float curSensitivityY;
    protected Vector2 frustumRectAtMouseCursor;
    protected Vector3 horizontalAngleLimits;
    protected Vector3 verticalAngleLimits;

    /// <summary>
    /// These are the seconds between repeated steps while a nav direction is held.
    /// </summary>
    [SerializeField]
    private float ButtonRepeatInterval = 0.5f;
    [SerializeField]
    private string HorizontalNavAxis = "Horizontal";
    [SerializeField]
    private string VerticalNavAxis = "Vertical";
    [SerializeField]
    private string ConfirmButton = "Submit";
    /// <summary>
    /// This is the deviation in degrees, per axis, at which the cursor reaches the edge of the
    /// view.
    /// </summary>
    [SerializeField]
    private Vector2 MaxRotationCursor;
    [SerializeField]
    private RenderTexture RenderTexture;
    [SerializeField]
    private GameObject Splash;
    [SerializeField]
    private GameObject MadeWithUnity;
    [SerializeField]
    private Sprite BadLogo;
    [SerializeField]
    private GameObject MainMenuMouseCursor;
    [SerializeField]
    private SimpleFlicker LampLightFlicker;
    [SerializeField]
    private Transform ExitHandlePivot;
    [SerializeField]
    private Light RightExitLight;
    [SerializeField]
    private Light LeftExitLight;
    [SerializeField]
    private Light MainLight;
    [SerializeField]
    private textureAnimator PlayScreenAnimator;
    [SerializeField]
    private GameObject TutorialBook;
    [SerializeField]
    private MainMenuNavTarget DefaultNavTarget;

    [SerializeField]
    public DoomStyleWipe MainMenuDoomWipe;

    /// <summary>
    /// When false, Update handles only the popup and the movie, and all navigation is ignored.
    /// </summary>
    protected bool controlAvailable = false;
    public AudioClip playScreenOn;
    public AudioClip playScreenOnShort;
    public AudioClip playScreenOff;
    public AudioClip optionsOn;
    public AudioClip optionsOff;
    public AudioClip tutorialOn;
    public AudioClip tutorialOff;
    public AudioClip playScreenBlip;
    public AudioClip playScreenConfirm;
    public AudioClip quitHandleDown;
    public AudioClip quitHandleUp;
    public AudioClip quitHandleLoop;
    public AudioClip easyConfirm;
    private AudioSource loopSource;
    public AudioMixerGroup group;
    public AudioMixer mixer;
    public AudioMixerSnapshot mainMenuSnap;
    public AudioMixerSnapshot enterGameSnap;
    /// <summary>
    /// transitioned ensures the mixer snapshot fades once, and exitLooping prevents the quit loop
    /// sound from stacking.
    /// </summary>
    bool transitioned = false;
    bool exitLooping = false;
    public GameObject ThankYouPopup;	

    private Camera MyCamera;
    private Vector3 DefaultForward;
    /// <summary>
    /// The menu starts in mouse mode, so the cursor object stays active unless this is changed.
    /// </summary>
    protected bool usingMouseNav = true;
    private MainMenuNavTarget[] navTargets;
    private MainMenuNavTarget currentSelectedTarget;
    private Tweener currentNavTween;
    private Tweener currentExitHandleTween;
    private Tweener currentPlayScreenTween;
    private DOTweenAnimation[] tutorialBookAnimators;
	public AudioSource MenuAmbience;
    public GameObject TorvovikIntro;
    public CrossPlatformMovie TorvovikMovie;
    public GameObject LevelGen;


    public Light TheSun;
    public Light TheRealSun;

    private float currentButtonTimePressed;
    private float currentButtonRepeatTime;
    private Tweener currentRightExitLightTween;
    private Tweener currentLeftExitLightTween;
    private Tweener currentMainLightTween;

    public static MainMenuController TheMainMenuController = null;

    /// <summary>
    /// This is true while this menu instance is alive and enabled, or while the speed-zone splash
    /// reports itself active.
    /// </summary>
    public static bool ActiveAndEnabled
    {
        get
        {
            return (TheMainMenuController != null && TheMainMenuController.isActiveAndEnabled) || E3SpeedZoneSplashController.ActiveAndEnabled;
        }
    }

    /// <summary>
    /// The exact float comparison works because unscaledTime stays the same within a frame and
    /// ProcessNavButtons stamps it in the same Update.
    /// </summary>
    private NavButtons ButtonDownThisFrame { get { return Time.unscaledTime == currentButtonTimePressed ? currentButton : NavButtons.None; } }
    
    /// <summary>
    /// This wraps any angle into 0..360; for example, -80 becomes 280.
    /// </summary>
    private float NormalizeAngle(float angle)
    {
        float positiveAngle = Mathf.Repeat(angle, 360f);
        return positiveAngle < 0 ? 360 - positiveAngle : positiveAngle;
    }

    /// <summary>
    /// This stops any running generation and keeps the Hub collider's bounds during unload. It then
    /// unloads the current level for a teleport, sets CurrentLevel to 12 and clears the used-level
    /// list. The seed comes from today's UTC date as a string, so runs on the same day share a
    /// seed. Then the next level is built.
    /// </summary>
    public void SpeedZoneStart()
    {
        LevelGenManager lvlgen = LevelGenManager.TheLevelGenManager;
        
        if (lvlgen.isGenerating)
        {
            lvlgen.ForceStopLevelGen();
        }
        LevelGenManager.ForceStayWhenUnloadingBounds = GameObject.Find("Hub").GetComponent<BoxCollider>().bounds;
        
        lvlgen.UnloadLevelForTeleport(false);
        LevelGenManager.CurrentLevel = 12;
        LevelGenManager.TheLevelGenManager.LevelsUsed.Clear();

        LevelGenManager.TheLevelGenManager.Seed = DateTime.UtcNow.Date.ToString();
        LevelGenManager.TheLevelGenManager.SetUpSeed();

        lvlgen.BuildNextLevel();
    }

    void OnSplashEnded()
    {
        EnableMenu();
    }

    /// <summary>
    /// The splash prefab is shown for two seconds, then destroyed, and the menu is enabled.
    /// </summary>
    void ShowMadeWithUnityScreen()
    {
        GameObject madeWithUnity = Instantiate(MadeWithUnity, new Vector3(0.5f, 0.5f, 0), Quaternion.identity) as GameObject;

        vp_Timer.In(2f, () =>
        {
            Destroy(madeWithUnity);

            EnableMenu();
            
        });
    }

	/// <summary>
	/// Control is set here, but ngPopCheck right after may clear it again to show the popup.
	/// </summary>
	void EnableMenu()
	{
		GetComponent<AudioSource>().Play();
        controlAvailable = true;
		ngPopCheck();
	}

	/// <summary>
	/// After at least one win, the popup is shown once. Control is blocked and ngPopup is marked in
	/// the cached save; it is written to disk when Update dismisses the popup. Otherwise control is
	/// granted.
	/// </summary>
	void ngPopCheck()
	{
		if(STRAFESave.GetCachedSave().TotalWins >=1 && !STRAFESave.GetCachedSave().ngPopup)
		{				
			controlAvailable = false;
			ThankYouPopup.SetActive(true);
			STRAFESave.GetCachedSave().ngPopup = true;
		}
		else
		{
			controlAvailable = true;
		}
	}
}
