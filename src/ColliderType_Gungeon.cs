// Token: 0x02001AEF RID: 6895
public enum ColliderType_Gungeon
{
	// Token: 0x0400A450 RID: 42064
	Any,
	// Token: 0x0400A451 RID: 42065
	Ground,
	// Token: 0x0400A452 RID: 42066
	HitBox
}
