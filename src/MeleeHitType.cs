/// <summary>
/// What a melee swing met; MeleeDamager keeps one sound group and one effect group per value, in this order.
/// </summary>
public enum MeleeHitType
{
	Whiff,
	Solid,
	Flesh,
	Reflect,
	Dissipate,
	Other
}
