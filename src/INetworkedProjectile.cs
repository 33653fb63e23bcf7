using UnityEngine;

/// <summary>
/// A projectile fired in a networked game: which weapon and player fired it and when, and the damage it deals.
/// </summary>
public interface INetworkedProjectile
{
	int WeaponID { get; set; }
	GameObject NetworkOwner { get; set; }
	int FiringTime { get; set; }
	void EnableNetworked();
	string ProjectileDamageName();
	float ProjectileDamage();
}
