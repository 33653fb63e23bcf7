/*
 * Interactable button: when the player presses Interact close by and facing it, it plays a sound,
 * restarts its DOTween animation and marks the linked MerchantTriggers as happy and robbed.
 */
using UnityEngine;
using UnityEngine.Audio;



public class BurbsDoorUnlock : MonoBehaviour {
    public AudioClip buttonAudio;
    public AudioClip buttonSuccessAudio;
    public AudioMixerGroup mixer;
    public MerchantTriggers door;
    bool used = false;

    DG.Tweening.DOTweenAnimation tween;

    public bool Reusable = false;
    /// <summary>
    /// When set, a press marks the merchant only if its RobberyAttempted is already true; otherwise
    /// every press marks it.
    /// </summary>
    public bool BurbsMerchant = false;

    float cooldown = 0;



    void Start() {
        tween = GetComponent<DG.Tweening.DOTweenAnimation>();

    }
    public void PressButton() {
        Strafe_Utils.PlayAudioAt(buttonAudio, transform.position, 1, 1, 0, mixer, true, 1, 1.01f);
        tween.DORestart();
          
        if (!BurbsMerchant) {
            door.MerchantHappy = true;
            door.SuccessfullyRobbed = true;
        }
        else
        {
            if(door.RobberyAttempted)
            {
                door.MerchantHappy = true;
                door.SuccessfullyRobbed = true;
            }
        }

    }

    public void ButtonSuccess() {
       

    }



    // Update is called once per frame
    void Update() {
        cooldown -= Time.deltaTime;

        if (Reusable || !used) {
            // Needs the player within 5 world units and the 0.4-second cooldown from the last
            // press to have run out.
            if (Input.GetButtonDown("Interact") && cooldown <= 0 && Vector3.Distance(StrafeMan_Controller.playerComponent.transform.position, this.transform.position) < 5) {
                // A positive screen-space z means the button lies in front of the player's camera,
                // so presses from behind it are ignored.
                if (StrafeMan_Controller.playerComponent.myCameraComponent.WorldToScreenPoint(transform.position).z > 0) {
                    PressButton();
                    used = true;
                    cooldown = 0.4f;
                }
            }

        }
    }
}
