using System;
using UnityEngine;

public static class CanyonSpawnHelper
{
	public static bool DoesRayHitUseMaterial(RaycastHit hit, Material[] Mats)
	{
		// Matches by reference against each entry of Mats; a null material from the lookup always
		// gives false.
		Material material = CanyonSpawnHelper.MaterialFromRayHit(hit);
		if (material != null)
		{
			for (int i = 0; i < Mats.Length; i++)
			{
				if (material == Mats[i])
				{
					return true;
				}
			}
		}
		return false;
	}

	public static Material MaterialFromRayHit(RaycastHit hit)
	{
		try
		{
			MeshRenderer component = hit.transform.gameObject.GetComponent<MeshRenderer>();
			// A renderer with exactly one material needs no triangle lookup, so this skips the
			// submesh search.
			if (component != null && component.sharedMaterials.Length == 1)
			{
				return component.sharedMaterial;
			}
		}
		catch (Exception message)
		{
			Debug.LogError(message);
		}
		try
		{
			Mesh mesh = CanyonSpawnHelper.GetMesh(hit.transform.gameObject);
			if (mesh)
			{
				// The hit triangle's three vertex indices, in order, are matched against each
				// submesh's triangle list to find which material slot it belongs to.
				int[] array = new int[]
				{
					mesh.triangles[hit.triangleIndex * 3],
					mesh.triangles[hit.triangleIndex * 3 + 1],
					mesh.triangles[hit.triangleIndex * 3 + 2]
				};
				for (int i = 0; i < mesh.subMeshCount; i++)
				{
					int[] triangles = mesh.GetTriangles(i);
					for (int j = 0; j < triangles.Length; j += 3)
					{
						if (triangles[j] == array[0] && triangles[j + 1] == array[1] && triangles[j + 2] == array[2])
						{
							MeshRenderer component2 = hit.transform.gameObject.GetComponent<MeshRenderer>();
							if (component2 != null)
							{
								// Submesh index i is used directly as the material slot index.
								return component2.sharedMaterials[i];
							}
						}
					}
				}
				return null;
			}
		}
		catch (Exception message2)
		{
			Debug.LogError(message2);
			return null;
		}
		return null;
	}

	private static Mesh GetMesh(GameObject go)
	{
		if (go)
		{
			MeshFilter component = go.GetComponent<MeshFilter>();
			if (component)
			{
				Mesh mesh = component.sharedMesh;
				// Falls back to the instance mesh when no shared mesh is assigned.
				if (!mesh)
				{
					mesh = component.mesh;
				}
				if (mesh)
				{
					return mesh;
				}
			}
		}
		return null;
	}
}
