using System;

// Token: 0x02001BBA RID: 7098
[Flags]
public enum CoreActorTypes
{
	// Token: 0x0400A9E0 RID: 43488
	Ghost = 2,
	// Token: 0x0400A9E1 RID: 43489
	Robot = 4,
	// Token: 0x0400A9E2 RID: 43490
	Something = 8,
	// Token: 0x0400A9E3 RID: 43491
	Bullet = 16
}
