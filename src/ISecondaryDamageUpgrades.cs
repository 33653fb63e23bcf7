/// <summary>
/// A secondary-fire projectile whose damage and duration the weapon's upgrades scale.
/// </summary>
public interface ISecondaryDamageUpgrades
{
	float DamageMultiplier { get; }
	float DurationMultiplier { get; }
	void MultiplyDamage(float Multiplier);
	void MultiplyDuration(float Multiplier);
}
