using UnityEngine;

/// <summary>
/// One ranged attack of an enemy (Enemy_Controller.RangedAttacks): its animator trigger, emitter, aim limits,
/// projectile and sounds.
/// </summary>
[System.Serializable]
public class RangedAttackData
{
	public string AnimatorTriggerName;
	public bool TriggerIsBool;
	public bool IgnoreAnimatorTransitionCheck;
	public Transform ProjectileEmitter;
	public float AngleLimit = 45f;
	// 0 falls back to AngleLimit for that axis.
	public float PitchAngleLimit;
	public float YawAngleLimit;
	public GameObject ProjectilePrefab;
	public bool UseOnRangedAttackEnd;
	public AudioClip[] AttackSounds;
	public AudioClip AttackSound;
}
