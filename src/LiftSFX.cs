/*
 * Plays lift movement audio and runs a one-time look-at prompt. Start prepares two stopped audio
 * sources parented to the lift. Update loops one clip while the sibling ScriptedMovement reports
 * isPlaying, and plays the stop clip on the frame that flag turns false. Until the save's
 * elevatorUsed flag is set, Update also shows text "0009" while the player aims at this collider.
 * It sets and saves that flag once the lift leaves its recorded position.
 */
using UnityEngine;
using UnityEngine.Audio;

public class LiftSFX : MonoBehaviour
{
    public AudioClip LoopingClip;
    public AudioClip StopClip;
    public AudioMixerGroup Mixer;

    AudioSource Looping;
    AudioSource Stop;

    protected bool WasPlaying;
    protected ScriptedMovement MovementScript;

    private Renderer rend;
    private Vector3 position;
    private bool finalPositionLocked;

    void Start()
    {
        // Required, since Update reads MovementScript.isPlaying without a null check.
        MovementScript = GetComponent<ScriptedMovement>();
        WasPlaying = false;

        if (LoopingClip != null)
        {
            // Each source is created at the lift and reparented so it follows the lift. It is
            // stopped at once, so it only sounds when Update calls Play.
            Looping = Strafe_Utils.PlayAudioAt(LoopingClip, transform.position, 1, 1, 0, Mixer, false, 1, 1, 0);
            Looping.transform.parent = transform;
            Looping.Stop();
        }

        if (StopClip != null)
        {
            Stop = Strafe_Utils.PlayAudioAt(StopClip, transform.position, 1, 1, 0, Mixer, false, 1, 1, 0);
            Stop.transform.parent = transform;
            Stop.Stop();
            Stop.loop = false;
        }

        rend = GetComponent<Renderer>();
    }

    void Update()
    {
        // The resting position is captured once, on the first frame with no generator or with
        // generation finished. Before that, Update does nothing else.
        if (LevelGenManager.TheLevelGenManager == null || !LevelGenManager.TheLevelGenManager.isGenerating)
        {
            if (!finalPositionLocked)
            {
                finalPositionLocked = true;
                position = transform.position;
            }
        }

        if (!finalPositionLocked)
        {
            return;
        }

        if (!STRAFESave.GetCachedSave().elevatorUsed)
        {
            // Exact comparison, so any movement at all counts as the lift having been used.
            if (transform.position == position)
            {
                if (Vector3.Distance(StrafeMan_Controller.playerComponent.myCamera.transform.position, transform.position) < 25)
                {
                    Ray ray = new Ray(StrafeMan_Controller.playerComponent.transform.position, StrafeMan_Controller.playerComponent.CameraForward);

                    RaycastHit hit;
                    // Cast from the player's body along the camera's forward direction for 9
                    // units. Beyond 25 units from the camera, the prompt is left in whatever state
                    // it had.
                    if (Physics.Raycast(ray, out hit, 9))
                    {
                        if (hit.collider == GetComponent<Collider>())
                        {
                            StrafeMan_Controller.playerComponent.MyDescriptionText.ShowText("0009", false);
                        }
                        else
                        {
                            StrafeMan_Controller.playerComponent.MyDescriptionText.StopShowingMyText("0009");
                        }
                    }
                    else
                    {
                        StrafeMan_Controller.playerComponent.MyDescriptionText.StopShowingMyText("0009");
                    }
                }
            }
            else
            {
                StrafeMan_Controller.playerComponent.MyDescriptionText.StopShowingMyText("0009");
                // Once the flag is saved, this whole prompt block is skipped on every later frame.
                STRAFESave.GetCachedSave().elevatorUsed = true;
                STRAFESave.SaveCachedSave();
            }
        }

        // Falling-edge check: WasPlaying still holds last frame's state here because it is updated
        // below.
        if (!MovementScript.isPlaying && WasPlaying)
        {
            if (Looping != null && Looping.isPlaying)
            {
                Looping.Stop();
            }

            if (StopClip != null)
            {
                Stop.Play();
            }
        }

        if (LoopingClip != null)
        {
            if (MovementScript.isPlaying && !Looping.isPlaying)
            {
                Looping.Play();
            }

            // Only refreshed when a LoopingClip exists, so without one WasPlaying stays false and
            // the stop clip never plays.
            WasPlaying = MovementScript.isPlaying;
        }
    }
}
