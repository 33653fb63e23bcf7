/*
 * Drives a timed camera effect with three independent tracks: positional shake, rotational shake
 * and a field-of-view zoom. LoadSettings copies a parameter set and scales both shake intensities
 * by the user's modifier. StartShake resets the timer and the starting ease values. LateUpdate
 * advances the timer and applies each track while the timer is below that track's length. When
 * every track has run out, or ReturnToDefault is called, the field of view returns to the value
 * read at StartShake and the effect stops.
 */
using UnityEngine;

public class ScreenShaker : MonoBehaviour {
    protected float timer = 0;
    public float P_ShakeLength;
    public float P_ShakeIntensity;
    public float p_frequency;
    public bool p_EaseOut = false;
    public float p_EaseOutStart;
    public bool p_EaseIn = false;
    public float p_EaseInEnd;

    public float R_ShakeLength;
    public float R_ShakeIntensity;
    public float R_frequency;
    public bool R_EaseOut = false;
    public float R_EaseOutStart;
    public bool R_EaseIn = false;
    public float R_EaseInEnd;

    public float Z_ZoomLength;
    public float Z_FovChange;
    public float Z_EaseOutStart;
    public float Z_EaseInEnd;



    public Transform Target;
    protected bool run = false;
    protected float StartFov;

    protected float P_easePercent;
    protected float R_easePercent;
    protected float Z_easePercent;

    public int LatestID = 0;

    void LateUpdate( ) {
        // Nothing advances while the game is paused, so a shake resumes where it left off.
        if (Time.timeScale == 0) {
            return;
        }
        if (run) {
            if (timer < P_ShakeLength ||
                     timer < R_ShakeLength ||
                     timer < Z_ZoomLength) {
                timer += Time.deltaTime;
                //positional ease in and out
                if (timer < P_ShakeLength) {
                    if (p_EaseIn && timer < p_EaseInEnd) {
                        // Equals timer/p_EaseInEnd: an end of 0.5 s at timer 0.2 s gives 0.4.
                        // Between the ease windows, the percent keeps its last computed value.
                        P_easePercent = 1 - (p_EaseInEnd - timer) / p_EaseInEnd;
                        P_easePercent = Mathf.Clamp01(P_easePercent); 
                    }
                    if (p_EaseOut && timer > p_EaseOutStart) {
                        float Duration = P_ShakeLength - p_EaseOutStart;
                        // Falls linearly from 1 at p_EaseOutStart to 0 at P_ShakeLength: start
                        // 1.5, length 2 and timer 1.75 give 0.5.
                        P_easePercent = 1 - (timer - p_EaseOutStart) / Duration;
                        P_easePercent = Mathf.Clamp01(P_easePercent);
                    }
                    //DO POSITIONAL SHAKE ON TARGET
                    Target.position += Target.rotation * Vector3.Scale(vp_SmoothRandom.GetVector3CenteredZless(p_frequency), P_ShakeIntensity * P_easePercent * Vector3.one);
                }
                //rotational ease in and out
                if (timer < R_ShakeLength) {
                    if (R_EaseIn && timer < R_EaseInEnd) {
                        R_easePercent = 1 - (R_EaseInEnd - timer) / R_EaseInEnd;
                        R_easePercent = Mathf.Clamp01(R_easePercent);
                    } 
                    if (R_EaseOut && timer > R_EaseOutStart) {
                        float Duration = R_ShakeLength - R_EaseOutStart;
                        R_easePercent = 1 - (timer - R_EaseOutStart) / Duration;
                        R_easePercent = Mathf.Clamp01(R_easePercent);
                    }
                    //DO ROTATIONAL SHAKE ON TARGET
                    Target.rotation = Quaternion.Euler(Vector3.Scale(vp_SmoothRandom.GetVector3Centered(R_frequency), R_ShakeIntensity * R_easePercent * Vector3.one)) * Target.rotation;
                }
                // Unlike the shakes, the zoom has no ease flags, so both windows always apply; the
                // percent blends between StartFov and StartFov + Z_FovChange.
                if (timer < Z_ZoomLength) {
                    if (timer < Z_EaseInEnd) {
                        Z_easePercent = 1 - (Z_EaseInEnd - timer) / Z_EaseInEnd;
                        Z_easePercent = Mathf.Clamp01(Z_easePercent);
                    } 
                    if (timer > Z_EaseOutStart) {
                        float Duration = Z_ZoomLength - Z_EaseOutStart;
                        Z_easePercent = 1 - (timer - Z_EaseOutStart) / Duration;
                        Z_easePercent = Mathf.Clamp01(Z_easePercent);
                    }
                    //ACTUALLY ADJUST THE FOV TO CREATE THE ZOOM
                    StrafeMan_Controller.playerComponent.myCamera.mainCamera.fieldOfView = Mathf.Lerp(StartFov, StartFov + Z_FovChange, Z_easePercent);
                }
            }
            else   {
                //RESET Camera FovParameters
                StrafeMan_Controller.playerComponent.myCamera.mainCamera.fieldOfView = StartFov;
                timer = 0;
                run = false;
            }
        }
        
    }

    public void LoadSettings(ScreenShakeParams param) {
        float s = SettingsController.ScreenShakeIntensityModifier;
        // Any modifier other than 0, 1.01, 1.5 or 2 is written back as 1.5 before use. A modifier
        // of 0 zeroes both shake intensities, and the zoom is never scaled.
        if (s != 0 && s != 1.01f && s != 1.5f && s != 2f) {
            SettingsController.ScreenShakeIntensityModifier = 1.5f;
        }

        P_ShakeLength = param.P_ShakeLength;
        P_ShakeIntensity = param.P_ShakeIntensity * SettingsController.ScreenShakeIntensityModifier;
        p_frequency = param.p_frequency;
        this.p_EaseOut = param.p_EaseOut;
        this.p_EaseOutStart = param.p_EaseOutStart;
        this.p_EaseIn = param.p_EaseIn;
        this.p_EaseInEnd = param.p_EaseInEnd;

        R_ShakeLength = param.R_ShakeLength;
        R_ShakeIntensity = param.R_ShakeIntensity * SettingsController.ScreenShakeIntensityModifier;
        R_frequency = param.R_frequency;
        this.R_EaseOut = param.R_EaseOut;
        this.R_EaseOutStart = param.R_EaseOutStart;
        this.R_EaseIn = param.R_EaseIn;
        this.R_EaseInEnd = param.R_EaseInEnd;

        Z_ZoomLength = param.Z_ZoomLength;
        Z_FovChange = param.Z_FovChange;
        Z_EaseOutStart = param.Z_EaseOutStart;
        Z_EaseInEnd = param.Z_EaseInEnd;

        // LateUpdate moves and rotates this transform, so the parameters must supply one for any
        // shake track with a nonzero length.
        Target = param.Target;
    }

    /// <summary>
    /// Call after LoadSettings: this only resets timing and easing, so the lengths and Target
    /// loaded there decide what runs.
    /// </summary>
    public void StartShake() {
        run = true;
        // The setting, not the camera's current value, is the base for the zoom and the value
        // restored at the end.
        StartFov = SettingsController.FieldOfView;
        timer = 0;
        // p_EaseIn decides the starting ease for position and zoom, so zoom starts at 0 when
        // positional ease-in is on; rotation starts at 0 only when its own ease-in is on.
        if (p_EaseIn) {
            P_easePercent = 0;
            R_easePercent = R_EaseIn ? 0 : 1;
            Z_easePercent = 0;
        }
        else {
            P_easePercent = 1;
            R_easePercent = 1;
            Z_easePercent = 1;
        }
    }

    /// <summary>
    /// Stops at once and restores the field of view captured by the last StartShake.
    /// </summary>
    public void ReturnToDefault() {
        StrafeMan_Controller.playerComponent.myCamera.mainCamera.fieldOfView = StartFov;
        timer = 0;
        run = false;
    }
} // class ScreenShaker
