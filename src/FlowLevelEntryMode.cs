// Token: 0x02001B1B RID: 6939
public enum FlowLevelEntryMode
{
	// Token: 0x0400A561 RID: 42337
	NONE,
	// Token: 0x0400A562 RID: 42338
	ALL_MIMICS
}
