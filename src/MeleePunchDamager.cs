/*
 * Specialises the melee damager for uppercuts. While MeleePunch has set NextHitIsUpperCut, hits
 * play a dedicated sound, deal UpperCutDamageMultiplier times the damage and launch targets at a
 * fixed upward angle. Normal punches fall through to the base behaviour.
 */
using UnityEngine;
using UnityEngine.Audio;


public class MeleePunchDamager : MeleeDamager {

    [SerializeField]
    private AudioClip UpperCutSound;

    public AudioMixerGroup upperCutAudiogroup;

    [SerializeField]
    private float UpperCutDamageMultiplier = 2.0f;
    [SerializeField]
    private float UpperCutForceMultiplier = 3.0f;
    [SerializeField]
    private float UpperCutStaticVelocityAngle = 55.0f;

    /// <summary>
    /// Only this class and subclasses can read this; MeleePunch sets it before each punch.
    /// </summary>
    public bool NextHitIsUpperCut { protected get; set; }

    protected override void PlayHitSoundEffects(Enemy_Controller hitEnemy)
    {
        if (NextHitIsUpperCut)
        {
            // play sound at this transform
            Strafe_Utils.PlayAudioAt(UpperCutSound, transform.position, 1.0f, 1.0f, 0.0f, upperCutAudiogroup, true, 0.85f, 1.0f);
        }
        else
        {
            base.PlayHitSoundEffects(hitEnemy); //Normal Punch
        }
    }

    protected override void ApplyDamage(HealthHandler healthHandler)
    {
        if (LevelGenManager.CurrentMod == LevelGenManager.RunMod.PunchOut)
        {
            // In PunchOut the base damage is raised, and it stays raised on this component.
            MeleeDamage = 100000f;
        }

        // The default multiplier of 2 doubles uppercut damage, and each applied hit adds one to
        // the level's hit count.
        healthHandler.sendDamage(this.gameObject, healthHandler, "MeleeFists", MeleeDamage * (NextHitIsUpperCut ? UpperCutDamageMultiplier : 1.0f));
        StrafeMan_Controller.playerComponent.myEventHandler.HitsThisLevel.Set(StrafeMan_Controller.playerComponent.myEventHandler.HitsThisLevel.Get() + 1);
    }

    protected override void ApplyForce(Rigidbody rigidbody, Vector3 point, Vector3 velocity, bool checkVelocity = true)
    {
        Transform playerTransform = StrafeMan_Controller.playerComponent.Transform;
        // Replaces the incoming velocity with the player's forward, tilted 55 degrees upward
        // around the player's right axis and scaled by Force times 3.
        velocity = NextHitIsUpperCut ? Quaternion.AngleAxis(-UpperCutStaticVelocityAngle, playerTransform.right)
            * playerTransform.forward * Force * UpperCutForceMultiplier : velocity;

        // Uppercuts skip the velocity check.
        base.ApplyForce(rigidbody, point, velocity, (!NextHitIsUpperCut) && checkVelocity);
    }

}
