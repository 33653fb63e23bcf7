/// <summary>
/// Passes damage info by reference, so implementers can both inspect and change it.
/// </summary>
public interface IHandlesHealth
{
	void handleDamage(ref HealthHandler.DamageInfo damageInfo);
}
