// Token: 0x02001AC6 RID: 6854
public enum BehaviorResult
{
	// Token: 0x0400A372 RID: 41842
	Continue,
	// Token: 0x0400A373 RID: 41843
	SkipRemainingClassBehaviors,
	// Token: 0x0400A374 RID: 41844
	SkipAllRemainingBehaviors,
	// Token: 0x0400A375 RID: 41845
	RunContinuousInClass,
	// Token: 0x0400A376 RID: 41846
	RunContinuous
}
