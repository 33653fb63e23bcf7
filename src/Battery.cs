/*
 * Grants shield on pickup: when the player's hierarchy enters the trigger while shield is below
 * max, adds count to shield, plays pickup feedback and destroys the battery.
 */
using UnityEngine;
using UnityEngine.Audio;

public class Battery : MonoBehaviour
{

    protected bool Consumed;

    public AudioClip PickUpNoise;
    public AudioMixerGroup group;

    public int count = 25;



    void OnTriggerEnter(Collider c)
    {
        // Consumed blocks a second grant from another player collider entering before the deferred
        // Destroy takes effect.
        if (StrafeMan_Controller.playerComponent.myEventHandler.Shield.Get() < StrafeMan_Controller.playerComponent.myEventHandler.MaxShield.Get() && c.transform.root == StrafeMan_Controller.playerGameObject.transform && !Consumed)
        {
            StrafeMan_Controller.HealedOrShielded();
            StrafeMan_Controller.playerGameObject.GetComponentInChildren<TempHealthAnimator>().getSheild();
            StrafeMan_Controller.playerComponent.DoPickUpPulse();
            Consumed = true;
            // No cap is applied here: at 90 of 100 shield, the setter receives 115.
            StrafeMan_Controller.playerComponent.myEventHandler.Shield.Set.Invoke(StrafeMan_Controller.playerComponent.myEventHandler.Shield.Get() + count);


            if (PickUpNoise != null)
            {
                Strafe_Utils.PlayAudioAt(PickUpNoise, transform.position, 0.6f, 3, 0, group);
            }
            Destroy(gameObject);
        }
    }

}
