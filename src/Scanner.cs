/*
 * A head keycard scanner. Start caches the player's event handler, this collider, and the original
 * tint and light colours, and can force a face for debugging. SetFace selects one of three faces
 * by shifting the material's texture offset. Each frame, pressing Interact while holding
 * HeadKeyCards sphere-casts from the camera. If the cast hits this collider, the card's head ID is
 * compared with ChosenFace. A match succeeds once: green blink, door open and card dropped. A
 * mismatch blinks red.
 */
using UnityEngine;
using UnityEngine.Audio;
using System.Collections;

public class Scanner : MonoBehaviour {
    public Material MatToOffset;
    public AudioMixerGroup mixer;
    public AudioClip Scanning, Failed, Success;

    public Light myLight;

    public int ChosenFace = -1;
    public int DebugForceHead = -1;

    vp_FPPlayerEventHandler player;

    protected bool activated;
    protected Collider MyCol;
    protected Color MatColor;
    protected Color OriginalLightColor;

	// Use this for initialization
	void Start () {
        player = StrafeMan_Controller.playerComponent.myEventHandler;
        MyCol = GetComponent<Collider>();

        if (DebugForceHead != -1) {
            SetFace(DebugForceHead);
        }
        // These originals are what BlinkGreen and BlinkRed restore when they finish.
        MatColor = MatToOffset.GetColor("_TintColor");
        OriginalLightColor = myLight.color;
    }

    void SetFace(int index) {
        ChosenFace = index;
        // Offset x is -0.22 + 0.33 * index, so index 0, 1 and 2 give -0.22, 0.11 and 0.44. The y
        // offset is kept.
        MatToOffset.mainTextureOffset = new Vector2(-0.22f + 0.33f * (float)index, MatToOffset.mainTextureOffset.y);
    }

    public void SetFace() {
        // The upper bound of Next is exclusive, so the face is 0, 1 or 2.
        SetFace(LevelGenManager.Random.Next(0, 3));
    }
	
	// Update is called once per frame
	void Update () {
        if (Input.GetButtonDown("Interact") && player.CurrentWeaponName.Get() == "HeadKeyCards") {
            RaycastHit HitInfo;
            // The sphere has radius 0.5 and reaches 2 units along the camera's forward direction.
            if (Physics.SphereCast(new Ray(StrafeMan_Controller.playerComponent.myCameraComponent.transform.position, StrafeMan_Controller.playerComponent.CameraForward), 0.5f, out HitInfo, 2f)) {
                // The scan sound plays for any hit within reach, before the check that the hit is
                // this scanner.
                Strafe_Utils.PlayAudioAt(Scanning, this.transform.position, 1f, 1f, 0f, mixer, true, 1f, 1.01f, 0ul);
                if (HitInfo.collider == MyCol) {
                    if (StrafeMan_Controller.playerComponent.GetComponentInChildren<HeadKeyCardController>()._CurrentHeadID == ChosenFace) {
                        // activated latches, so repeat presses with the right card never reopen
                        // the door or drop the card again. A wrong card blinks red on every press.
                        if(!activated) {
                            activated = true;
                            StartCoroutine(SuccessOpen());
                            StrafeMan_Controller.playerComponent.GetComponentInChildren<HeadKeyCardController>().SuccessfulDrop();
                        }
                    }
                    else {
                        StartCoroutine(BlinkRed());
                    }
                }
            }
        }
	}

    IEnumerator BlinkGreen() {
        yield return new WaitForEndOfFrame();
        MatToOffset.SetColor("_TintColor", Color.green);
        myLight.color = Color.green;
        yield return new WaitForSeconds(0.5f);
        MatToOffset.SetColor("_TintColor", MatColor);
        myLight.color = OriginalLightColor;
    }

    private IEnumerator BlinkRed() {
        // This wait equals the 1.2 second delay SuccessOpen uses before its sound, so failure and
        // success feedback come equally long after the scan.
        yield return new WaitForSeconds(1.2f);
        Strafe_Utils.PlayAudioAt(Failed, this.transform.position, 1f, 1f, 0f, mixer, true, 1f, 1.01f, 0ul);
        yield return new WaitForEndOfFrame();
        MatToOffset.SetColor("_TintColor", Color.red);
        myLight.color = Color.red;
        yield return new WaitForSeconds(0.2f);
        MatToOffset.SetColor("_TintColor", MatColor);
        myLight.color = OriginalLightColor;
        yield return new WaitForSeconds(0.1f);
        MatToOffset.SetColor("_TintColor", Color.red);
        myLight.color = Color.red;
        yield return new WaitForSeconds(0.2f);
        MatToOffset.SetColor("_TintColor", MatColor);
        myLight.color = OriginalLightColor;
    }

    private IEnumerator SuccessOpen() {
        yield return new WaitForEndOfFrame();
        vp_Timer.In(1.2f, () => {
            Strafe_Utils.PlayAudioAt(Success, this.transform.position, 1f, 1f, 0f, mixer, true, 1f, 1.01f, 0ul);
            StartCoroutine(BlinkGreen());
        });
        // The door opens 1.5 seconds after success, 0.3 seconds after the success sound. This is
        // skipped when no HeadKeyDoor is set.
        if (KeyDoor.HeadKeyDoor != null) {
            vp_Timer.In(1.5f, () => {
                KeyDoor.HeadKeyDoor.Open();
            });
        }
    }
}
