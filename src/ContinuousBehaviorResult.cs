// Token: 0x02001BB5 RID: 7093
public enum ContinuousBehaviorResult
{
	// Token: 0x0400A9AC RID: 43436
	Continue,
	// Token: 0x0400A9AD RID: 43437
	Finished
}
