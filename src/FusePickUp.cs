/*
 * Fuse pickup: when the player touches it, it plays a sound, destroys itself and adds one to
 * KeyCardIcons.FuseCount.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Audio;

public class FusePickUp : MonoBehaviour
{
    public AudioClip pickup;
    public AudioMixerGroup group;
    public void OnTriggerEnter(Collider other)
    {
        // able blocks a second trigger before the deferred Destroy removes the object.
        if (other.transform.root == StrafeMan_Controller.playerComponent.transform && able)
        {
            able = false;
            var audSource = Strafe_Utils.PlayAudioAt(pickup, transform.position, .35f, 5f, 180f, group);
            Destroy(this.gameObject);
            KeyCardIcons.FuseCount++;
        }
    }
    bool able = true;
}
