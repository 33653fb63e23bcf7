// Token: 0x020018BF RID: 6335
public enum AdditionalHandState
{
	// Token: 0x040098F6 RID: 39158
	None,
	// Token: 0x040098F7 RID: 39159
	HidePrimary,
	// Token: 0x040098F8 RID: 39160
	HideSecondary,
	// Token: 0x040098F9 RID: 39161
	HideBoth
}
