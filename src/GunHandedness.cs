// Token: 0x02001B1D RID: 6941
public enum GunHandedness
{
	// Token: 0x0400A56F RID: 42351
	AutoDetect,
	// Token: 0x0400A570 RID: 42352
	TwoHanded,
	// Token: 0x0400A571 RID: 42353
	OneHanded,
	// Token: 0x0400A572 RID: 42354
	HiddenOneHanded,
	// Token: 0x0400A573 RID: 42355
	NoHanded
}
