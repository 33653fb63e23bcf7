using UnityEngine;

/// <summary>
/// A projectile that an enemy's ranged attack sets up with its shooter and target when it is fired.
/// </summary>
public interface IRangedEnemyProjectile
{
	void InitProjectile(Enemy_Controller owner, Transform target);
}
