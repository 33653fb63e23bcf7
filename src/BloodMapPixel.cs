// Token: 0x02001AD3 RID: 6867
public enum BloodMapPixel
{
	// Token: 0x0400A3E3 RID: 41955
	None,
	// Token: 0x0400A3E4 RID: 41956
	Blood,
	// Token: 0x0400A3E5 RID: 41957
	Acid,
	// Token: 0x0400A3E6 RID: 41958
	Toxic
}
