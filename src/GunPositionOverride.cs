// Token: 0x02001B1E RID: 6942
public enum GunPositionOverride
{
	// Token: 0x0400A575 RID: 42357
	AutoDetect,
	// Token: 0x0400A576 RID: 42358
	Forward,
	// Token: 0x0400A577 RID: 42359
	Back
}
