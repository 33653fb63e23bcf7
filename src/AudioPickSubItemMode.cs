using System;

// Token: 0x0200196F RID: 6511
public enum AudioPickSubItemMode
{
	// Token: 0x04009DDF RID: 40415
	Disabled,
	// Token: 0x04009DE0 RID: 40416
	Random,
	// Token: 0x04009DE1 RID: 40417
	RandomNotSameTwice,
	// Token: 0x04009DE2 RID: 40418
	Sequence,
	// Token: 0x04009DE3 RID: 40419
	SequenceWithRandomStart,
	// Token: 0x04009DE4 RID: 40420
	AllSimultaneously,
	// Token: 0x04009DE5 RID: 40421
	TwoSimultaneously,
	// Token: 0x04009DE6 RID: 40422
	StartLoopSequenceWithFirst,
	// Token: 0x04009DE7 RID: 40423
	RandomNotSameTwiceOddsEvens
}
