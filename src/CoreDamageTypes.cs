using System;

// Token: 0x02001BBE RID: 7102
[Flags]
public enum CoreDamageTypes
{
	// Token: 0x0400AA00 RID: 43520
	None = 0,
	// Token: 0x0400AA01 RID: 43521
	Void = 1,
	// Token: 0x0400AA02 RID: 43522
	Magic = 2,
	// Token: 0x0400AA03 RID: 43523
	Fire = 4,
	// Token: 0x0400AA04 RID: 43524
	Ice = 8,
	// Token: 0x0400AA05 RID: 43525
	Poison = 16,
	// Token: 0x0400AA06 RID: 43526
	Water = 32,
	// Token: 0x0400AA07 RID: 43527
	Electric = 64,
	// Token: 0x0400AA08 RID: 43528
	SpecialBossDamage = 128
}
