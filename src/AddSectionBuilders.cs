/*
 * Editor-time tool: ticking AddSectionBuildersNow adds a child named "Section Builder" with a
 * LevelNodeSectionBuilder under every LevelNode1 in the scene. It then clears the flag, so it runs
 * once per tick.
 */
using UnityEngine;
using System;
using Random = UnityEngine.Random;

[ExecuteInEditMode]

public class AddSectionBuilders : MonoBehaviour {
	
	public bool AddSectionBuildersNow;

	void Update()
	{
		if (AddSectionBuildersNow)
		{
			AddSectionBuildersNow = false;

			var nodes = GameObject.FindObjectsOfType<LevelNode1>();
			foreach (var node in nodes)
			{
				var go = new GameObject("Section Builder");
				go.AddComponent<LevelNodeSectionBuilder>();
				go.transform.parent =node.transform;
				Debug.Log("Added Builder");
				go.transform.localPosition = Vector3.zero;
			}
		}
	}



}
