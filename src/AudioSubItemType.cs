// Token: 0x0200196E RID: 6510
public enum AudioSubItemType
{
	// Token: 0x04009DDB RID: 40411
	Clip,
	// Token: 0x04009DDC RID: 40412
	Item
}
