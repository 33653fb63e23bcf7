/*
 * Editor tool: setting RemoveClosets in the inspector runs one pass and clears the flag. The pass
 * immediately destroys both components on every FracturedObject that also has a MonsterCloset, and
 * logs each one.
 */
using UnityEngine;

[ExecuteInEditMode]
public class StripBlowOutClosets : MonoBehaviour
{
	public bool RemoveClosets;

	void Update()
	{
		if (RemoveClosets)
		{
			RemoveClosets = false;
			FracturedObject[] FO = FindObjectsOfType<FracturedObject>();
			foreach (FracturedObject Shard in FO)
			{
				MonsterCloset MC = Shard.GetComponent<MonsterCloset>();
				if (MC != null && Shard != null)
				{
					Debug.Log("Stripped use of monstercloset " + MC.name);
					DestroyImmediate(MC);
					DestroyImmediate(Shard);
				}
			}
		}
	}
}
