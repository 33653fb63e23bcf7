/*
 * Gives every listed renderer the material for the current zone; zoneLevel 1 picks Mats[0].
 */
using UnityEngine;

public class DoorNumbers : MonoBehaviour
{
	public MeshRenderer[] MeshRenderers;
	public Material[] Mats;
	void Start()
	{
		for(int i = 0; i < MeshRenderers.Length; i ++)
			MeshRenderers[i].material = Mats[LevelGenManager.zoneLevel-1];
	}
}
