/*
 * Ammo pickup that is collected once the player comes within 2 units. Update checks the distance
 * every frame, and Consume plays the pickup feedback, adds count under "Ammo" through the player's
 * event handler and destroys the object. The static TempHealthAnimator is shared by every instance
 * and looked up lazily.
 */
using UnityEngine;
using UnityEngine.Audio;

public class Ammo : MonoBehaviour
{
    public int count = 25;
    public StrafeMan_Controller.primaryGun AmmoType;
    public AudioClip PickUpNoise;
    public AudioMixerGroup group;
    protected bool Consumed;
    private static TempHealthAnimator tempHealthAnimator;

    private void Awake()
    {
        if(tempHealthAnimator==null)
        {
            tempHealthAnimator = GameObject.FindObjectOfType<TempHealthAnimator>();
        }
    }
    private void Update()
    {
        if(Vector3.Distance(StrafeMan_Controller.playerComponent.transform.position,this.transform.position)<2f)
        {
            this.Consume();
        }
    }
    private void Consume()
    {
        // Guards against granting ammo twice if Consume runs again before the deferred Destroy
        // removes the object.
        if(Consumed)
            return;

        // Looked up again here in case none existed when Awake ran.
        if(tempHealthAnimator==null)
            tempHealthAnimator= FindObjectOfType<TempHealthAnimator>();
        tempHealthAnimator.getAmmo();
        StrafeMan_Controller.playerComponent.DoPickUpPulse();
        Consumed = true;
        StrafeMan_Controller.playerComponent.myEventHandler.AddItem.Try("Ammo", count);
        if(PickUpNoise!=null)
        {
            AudioSource playAudioAt = Strafe_Utils.PlayAudioAt(this.PickUpNoise, base.transform.position, 0.6f, 3f, 0f, this.group, true, 1f, 1.01f, 0uL);
        }
        Destroy(this.gameObject);
    }

}
