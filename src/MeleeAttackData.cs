using UnityEngine;

/// <summary>
/// One melee attack of an enemy (Enemy_Controller.MeleeAttacks): its animator trigger, reach, damage and sounds.
/// </summary>
[System.Serializable]
public class MeleeAttackData
{
	public string AnimatorTriggerName;
	public bool TriggerIsBool;
	public float DistanceRange = 2f;
	// Full cone in degrees; the target must be within half of it on either side.
	public float AngleRange = 90f;
	public float Damage = 10f;
	public bool Knockback;
	public float KnockbackAngle;
	public float KnockbackForce;
	// Damage waits for the AE_OnMeleeHitConfirm animation event.
	public bool UseHitConfirm;
	public AudioClip[] AttackSounds;
	public AudioClip AttackSound;
}
