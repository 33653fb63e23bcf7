// Stand-in for vp_Layer (UFPS): the layer numbers UFPS assigns.
public static class vp_Layer
{
	public const int Default = 0;
	public const int Ragdoll = 22;
	public const int Enemy = 25;
	public const int Pickup = 26;
	public const int Trigger = 27;
	public const int MovingPlatform = 28;
	public const int Debris = 29;
	public const int LocalPlayer = 30;
	public const int Weapon = 31;
}
