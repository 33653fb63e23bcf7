using System;

// Token: 0x02001BBF RID: 7103
public enum DamageCategory
{
	// Token: 0x0400AA0A RID: 43530
	Normal,
	// Token: 0x0400AA0B RID: 43531
	DamageOverTime,
	// Token: 0x0400AA0C RID: 43532
	Collision,
	// Token: 0x0400AA0D RID: 43533
	Environment,
	// Token: 0x0400AA0E RID: 43534
	BlackBullet
}
