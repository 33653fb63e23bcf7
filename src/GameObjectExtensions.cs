using UnityEngine;

/// <summary>
/// Layer helpers for whole hierarchies.
/// </summary>
public static class GameObjectExtensions
{
	public static void SetLayerRecursively(this GameObject go, int layer)
	{
		go.layer = layer;
		foreach (Transform child in go.transform)
			SetLayerRecursively(child.gameObject, layer);
	}

	// Moves to layer only the objects of the hierarchy that are on onlyIfLayer.
	public static void SetLayerRecursivelyIf(this GameObject go, int layer, int onlyIfLayer)
	{
		if (go.layer == onlyIfLayer)
			go.layer = layer;
		foreach (Transform child in go.transform)
			SetLayerRecursivelyIf(child.gameObject, layer, onlyIfLayer);
	}
}
