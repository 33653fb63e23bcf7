namespace RenlaDex.TrappyMine
{
	/// <summary>
	/// Something a pickaxe, an explosion or a falling tile can hurt; answers whether the hit was taken.
	/// </summary>
	public interface IDamageable
	{
		bool Damage(int damageAmount, DamageType damageType);
	}
}
