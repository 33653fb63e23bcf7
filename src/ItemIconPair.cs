using System;
using UnityEngine;

/// <summary>
/// An item's name with the icon the HUD and the stats screen show for it.
/// </summary>
[Serializable]
public struct ItemIconPair {
	public string ItemName;
	public Sprite Image;
}
