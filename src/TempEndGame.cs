/*
 * Runs the ending once every scientist in ScientistsToKill is dead or has fallen below y -100.
 * Update recounts the remaining scientists each frame and refreshes the HostilesRemaining label
 * when the count changes. When the count reaches zero, it switches the panel to Materials[1] and
 * OpenMeTextures and changes the music. TryEnd ends the game only at a zero count. EndTheGame sets
 * Ended, pins the player through HoldPlayer and starts MovePlayerIntoPosition. That coroutine
 * glides the detached camera to CameraTarget, moves the scene root to FinalMenuPosition, opens the
 * door and schedules the tweens and credits.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;
using UnityEngine.UI;
using System.Collections.Generic;
using UnityEngine.Audio;

public class TempEndGame : MonoBehaviour
{

    public Enemy_Controller[] ScientistsToKill;
    public GameObject AnimToEnable;
    protected bool Ended;
    public Transform CameraTarget;
    public Transform NewCameraParent;
    public Transform rootObjectsToMove;
    public Transform FinalMenuPosition;
    public GameObject ClosedDoor;
    public GameObject OpenDoor;
    public GameObject CreditsPrefab;
    public Renderer ScreenToFade;
    public float TimeForDoTweens;
    public GameObject ReturningHomeDoTweens;
    protected bool HoldPlayer;
    protected Vector3 forcedPos;
    public Text HostilesRemaining;
    public bool debugAllowEndNoMatterWhat;

    /// <summary>
    /// Holds the count from the previous Update. Because it starts at 0, any live scientist on the
    /// first frame makes the counts differ, so the label gets written. The zero-count swap only
    /// fires on a change down to zero, for example 1 to 0.
    /// </summary>
    protected int lastCount;

    /// <summary>
    /// Index 1 is applied when the count reaches zero and index 2 when the game ends, so the array
    /// needs at least three entries.
    /// </summary>
    public Material[] Materials;
    public Texture[] OpenMeTextures;
    public Texture[] OpenTextures;
    public Renderer RenderToSwitchMatsOn;
    public TranslationHook Hook;
    public bool DebugPostBossString;
    public AudioClip ButtonPress;
    public AudioClip EndSFX;
    public AudioMixerGroup mixer;
    public float minFov = 60f;
    public float maxFov = 75f;

    void Start()
    {
        // Starts the post-boss strings track at load, for testing the ending music.
        if (DebugPostBossString)
        {
            MusicController.TheMusicController.PlayOneOffTrack(MusicController.TheMusicController.PostBossStrings, true);
        }
    }

    void Update()
    {
        int count = 0;
        for (int i = 0; i < ScientistsToKill.Length; i++)
        {
            Enemy_Controller esc = ScientistsToKill[i];
            if (esc == null)
            {
                continue;
            }
            if (!esc.isDead)
            {
                // A scientist that has dropped below y -100 stops counting as remaining, even if
                // it is not flagged dead.
                if (esc.transform.position.y > -100)
                {
                    count++;
                }
            }
        }
        if(lastCount != count)
        {
            HostilesRemaining.text = count.ToString();
            if (count == 0)
            {
                RenderToSwitchMatsOn.material = Materials[1];
                Hook.LocalizedTextures = OpenMeTextures;
                Hook.Refresh();
                HostilesRemaining.gameObject.SetActive(false);

                // On reaching zero, all music stops and the FirstKillImpact one-off plays.
                // CanSwitchToLoop is then cleared.
                MusicController.TheMusicController.StopAll();
                MusicController.TheMusicController.PlayOneOffTrack(MusicController.TheMusicController.FirstKillImpact, false);
                MusicController.TheMusicController.Play(false);
                MusicController.TheMusicController.CanSwitchToLoop = false;
            }
        }

        // After EndTheGame, the player body is pinned to forcedPos with FallSpeed zeroed every
        // frame, while the camera travels on its own.
        if (HoldPlayer)
        {
            StrafeMan_Controller.playerComponent.transform.position = forcedPos;
            StrafeMan_Controller.playerComponent.FallSpeed = 0;
        }

        lastCount = count;
    }

    public void TryEnd()
    {
        // The debug path ends the game immediately. The count below still runs, and the Ended
        // guard in EndTheGame stops the later call from repeating the sequence.
        if (debugAllowEndNoMatterWhat)
        {
            EndTheGame();
        }
        // Like Update, this count skips enemies below y -100, which are treated as gone.
        int count = 0;
        for(int i = 0; i < ScientistsToKill.Length; i++)
        {
            Enemy_Controller esc = ScientistsToKill[i];
            if(esc == null)
            {
                continue;
            }
            if (!esc.isDead && esc.transform.position.y > -100)
            {
                count++;
            }
        }
        if (lastCount != count)
        {
            HostilesRemaining.text = count.ToString();
            if (count == 0)
            {
                RenderToSwitchMatsOn.material = Materials[1];
                Hook.LocalizedTextures = OpenMeTextures;
                Hook.Refresh();
                HostilesRemaining.gameObject.SetActive(false);
            }
        }
        if (count > 0)
        {
            //still some people left
            Fail();
        }
        else
        {
            EndTheGame();
        }
    }

    public void Fail()
    {
    }

    public void EndTheGame()
    {
        // Ended makes the sequence run only once, however many times this is called.
        if (Ended)
        {
            return;
        }
        StrafeMan_Controller.playerComponent.UpdateStats(true);
        StrafeMan_Controller.playerComponent.AllowPause = false;
        if(ButtonPress != null)
        {
            Strafe_Utils.PlayAudioAt(ButtonPress, transform.position, 1f, 5f, 0f, mixer);
        }
        RenderToSwitchMatsOn.material = Materials[2];
        Hook.LocalizedTextures = OpenTextures;
        Hook.Refresh();
        Ended = true;
        // StartCoroutine runs MovePlayerIntoPosition up to its first yield straight away. That
        // captures forcedPos before HoldPlayer is raised on the next line.
        StartCoroutine(MovePlayerIntoPosition());
        HoldPlayer = true;
        StrafeMan_Controller.playerComponent.BeatTheGame();
    }

    /// <summary>
    /// Always returns false; it is protected virtual, so a subclass can override it.
    /// </summary>
    protected virtual bool CanStart_SetWeapon()
    {
        return false;
    }

    IEnumerator MovePlayerIntoPosition()
    {
        StrafeMan_Controller strafeman = StrafeMan_Controller.playerComponent;
        forcedPos = strafeman.transform.position;
        //killed everyone, start ending

        strafeman.StopMotor();
        strafeman.myInput.AllowGameplayInput = false;
        strafeman.m_MoveVector = Vector3.zero;

        // Switches the player to weapon ID 0 unless that weapon is already current.
        if(strafeman.myEventHandler.CurrentWeaponID.Get() != 0)
        {
            strafeman.myEventHandler.SetWeapon.TryStart(0);
        }

        StrafeMan_Controller.playerComponent.myEventHandler.Register(this);

        //grab player camera
        Camera playerCam = strafeman.myCameraComponent;
        
        // Disables the camera named WeaponCamera, detaches the player camera so it moves in world
        // space, and disables myCamera.
        GameObject.Find("WeaponCamera").GetComponent<Camera>().enabled = false;
        playerCam.transform.parent = null;
        strafeman.myCamera.enabled = false;

        // The final field of view is the current one clamped to minFov..maxFov. For example, 90
        // becomes 75 and 50 becomes 60.
        float targetFov = Mathf.Clamp(playerCam.fieldOfView, minFov, maxFov);

        bool incomplete = true;

        // Each end-of-frame step moves the camera 1 unit per second and turns it 25 degrees per
        // second. A camera 4 units and 50 degrees away therefore takes about 4 seconds. The loop
        // exits once the camera is within 1 degree and 0.1 units; the FOV eases at 20 degrees per
        // second in the same pass.
        while(incomplete)
        {
            yield return new WaitForEndOfFrame();

            //move camera fov down
            playerCam.fieldOfView = Mathf.MoveTowards(playerCam.fieldOfView, targetFov, 20 * Time.deltaTime);

            //move and rotate the camera towards its target
            playerCam.transform.position = Vector3.MoveTowards(playerCam.transform.position, CameraTarget.position, 1 * Time.deltaTime);
            playerCam.transform.rotation = Quaternion.RotateTowards(playerCam.transform.rotation, CameraTarget.rotation, 25 * Time.deltaTime);

            if (Quaternion.Angle(playerCam.transform.rotation, CameraTarget.rotation) < 1)
            {
                if (Vector3.Distance(playerCam.transform.position, CameraTarget.position) < .1f)
                {
                    incomplete = false;
                }
            }
        }

        //we're done, set the far clip far
        playerCam.farClipPlane = 1500;
        AnimToEnable.SetActive(true);

        // Parents the camera under NewCameraParent only after it has arrived, so it follows that
        // object from CameraTarget's pose.
        playerCam.transform.parent = NewCameraParent;

        //now set the root parent to our end position
        rootObjectsToMove.position = FinalMenuPosition.position;
        rootObjectsToMove.rotation = FinalMenuPosition.rotation;
        ClosedDoor.SetActive(false);
        OpenDoor.SetActive(true);
        // Plays every DOTween animation under ReturningHomeDoTweens TimeForDoTweens seconds after
        // the camera arrives.
        vp_Timer.In(TimeForDoTweens, delegate ()
        {
            DG.Tweening.DOTweenAnimation[] doTweens = ReturningHomeDoTweens.GetComponentsInChildren<DG.Tweening.DOTweenAnimation>();
            foreach (DG.Tweening.DOTweenAnimation doTween in doTweens)
            {
                doTween.DOPlay();
            }
        });

        // Twenty-three seconds after arrival, spawns the credits 1000 units below the origin,
        // starts the credits track, and tints ScreenToFade white at 0.4 alpha over half a second.
        vp_Timer.In(23, delegate ()
        {
            Instantiate(CreditsPrefab, Vector3.down * 1000, Quaternion.identity);
            MusicController.TheMusicController.PlayOneOffTrack(MusicController.TheMusicController.Credits, true);
            ScreenToFade.material.DOColor(new Color(1, 1, 1, .4f), .5f).SetEase(Ease.OutBack);
        });

        // Finish easing the FOV if the camera arrived before it reached the target.
        while(!Mathf.Approximately(playerCam.fieldOfView, targetFov))
        {
            yield return new WaitForEndOfFrame();

            //move camera fov down
            playerCam.fieldOfView = Mathf.MoveTowards(playerCam.fieldOfView, targetFov, 20 * Time.deltaTime);
        }
    }
}
