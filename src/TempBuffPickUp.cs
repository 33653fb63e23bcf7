/*
 * Grants a temporary buff once the player touches the trigger. The buff is DoubleDamage or
 * Berzerk, chosen by TypeOfBuff. The pickup then plays its optional clip through Mixer and
 * destroys itself.
 */
using UnityEngine;
using UnityEngine.Audio;

public class TempBuffPickUp : MonoBehaviour
{

    public enum BuffType { DoubleDamage, Berzerk };
    public BuffType TypeOfBuff;
    public AudioClip OnPickUp;
    public AudioMixerGroup Mixer;

    void OnTriggerStay(Collider other)
    {
        // Comparing the collider's root to the player's transform lets a collider on any child of
        // the player rig collect the pickup.
        if (other.transform.root == StrafeMan_Controller.playerComponent.transform)
        {
            if (TypeOfBuff == BuffType.DoubleDamage)
            {
                StrafeMan_Controller.playerComponent.GiveDoubleDamage();
            }

            if (TypeOfBuff == BuffType.Berzerk)
            {
                StrafeMan_Controller.playerComponent.GiveBerzerk();
            }

            //sound
            if (OnPickUp != null)
            {
                Strafe_Utils.PlayAudioAt(OnPickUp, transform.position, 1f, 1f, 0f, Mixer);
            }

            // Destroying the pickup right after the grant keeps it from applying the buff again on
            // later frames.
            Destroy(gameObject);
        }
    }
}
