// Token: 0x02001BB3 RID: 7091
public enum CharacterSpecificGungeonFlags
{
	// Token: 0x0400A9A4 RID: 43428
	NONE,
	// Token: 0x0400A9A5 RID: 43429
	KILLED_PAST = 1000,
	// Token: 0x0400A9A6 RID: 43430
	CLEARED_BULLET_HELL = 1100
}
