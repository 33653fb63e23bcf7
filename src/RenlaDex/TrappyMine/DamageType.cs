/*
 * Kind of hit passed with its amount to IDamageable.Damage.
 */
namespace RenlaDex.TrappyMine
{
	public enum DamageType
	{
		Pickaxe,
		Crush,
		Fall,
		Explosion
	}
}
