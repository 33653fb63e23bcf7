/// <summary>
/// What a ranged enemy reads of its projectile to lead a moving target.
/// </summary>
public interface IProjectileProperties
{
	float ProjectileSpeed { get; }
}
