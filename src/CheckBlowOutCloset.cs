/*
 * Editor check for monster closets, run once whenever Check is set to true, in edit mode or play
 * mode. Each MonsterClosetCanyon in the scene is checked against a fixed child layout and logged.
 * Child 0 should carry only its Transform. With more than three children, child 2 should hold a
 * MeshFilter that has a mesh. Each closet needs at least one light somewhere under it.
 */
using System;
using UnityEngine;

[ExecuteInEditMode]
public class CheckBlowOutCloset : MonoBehaviour
{
	private void Update()
	{
		if (this.Check)
		{
			// Cleared before the scan so each tick of the Check box runs exactly one pass.
			this.Check = false;
			MonsterClosetCanyon[] closets = UnityEngine.Object.FindObjectsOfType<MonsterClosetCanyon>();
			foreach (MonsterCloset monsterCloset in closets)
			{
				if (monsterCloset.transform.childCount > 0)
				{
					Transform child = monsterCloset.transform.GetChild(0);
					Component[] components = child.GetComponents<Component>();
					// Every object has a Transform, so more than one component means something
					// beyond the Transform is attached.
					if (components.Length > 1)
					{
						Debug.LogError(monsterCloset + " Top gameobject in a monster closet hierachy should be empty to define the point of explosion", monsterCloset.gameObject);
					}
				}
				if (monsterCloset.transform.childCount > 3)
				{
					Transform child2 = monsterCloset.transform.GetChild(2);
					// Passing true includes inactive children, so hidden debris pieces are still
					// found.
					MeshFilter componentInChildren = child2.GetComponentInChildren<MeshFilter>(true);
					if (componentInChildren != null)
					{
						if (componentInChildren.sharedMesh == null)
						{
							Debug.LogError(monsterCloset + " Monster closet blow out likely doesn't work", monsterCloset.gameObject);
						}
						else
						{
							Debug.Log(monsterCloset + " Monster closet blow out should work", monsterCloset.gameObject);
						}
					}
					else
					{
						Debug.LogError(monsterCloset + " Monster closet exploding bits seem to not have mesh components at all? ", monsterCloset.gameObject);
					}
				}
				else
				{
					// Reached whenever the closet has three children or fewer.
					Debug.LogError(monsterCloset + " Monster closet has never been set up for blow out?", monsterCloset.gameObject);
				}
				Light[] componentsInChildren = monsterCloset.GetComponentsInChildren<Light>(true);
				if (componentsInChildren.Length == 0)
				{
					Debug.LogError(monsterCloset + " Monster closet does not have a light inside it", monsterCloset.gameObject);
				}
			}
		}
	}

	public bool Check;
}
