using System;

// Token: 0x020016A8 RID: 5800
[Serializable]
public struct ActorCompanionSettings
{
	// Token: 0x04008E51 RID: 36433
	public bool WarpsToRandomPoint;
}
