/*
 * Finds which material a raycast hit, and whether it is one of a given set. A renderer with a
 * single shared material answers directly. Otherwise the hit triangle's three vertex indices are
 * read from the mesh and matched against each submesh's triangle list, and the matching submesh
 * index selects the renderer's material. Any exception is logged, and the result is then null.
 */
using System;
using UnityEngine;

public static class CanyonSpawnHelper
{
	/// <summary>
	/// Compares by reference against each entry of Mats; a null material from the lookup gives
	/// false without reading Mats.
	/// </summary>
	public static bool DoesRayHitUseMaterial(RaycastHit hit, Material[] Mats)
	{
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
			MeshRenderer meshRenderer = hit.transform.gameObject.GetComponent<MeshRenderer>();
			// Exactly one material means every triangle uses it, so the submesh search is skipped.
			if (meshRenderer != null && meshRenderer.sharedMaterials.Length == 1)
			{
				return meshRenderer.sharedMaterial;
			}
		}
		catch (Exception exception)
		{
			Debug.LogError(exception);
		}
		try
		{
			Mesh mesh = CanyonSpawnHelper.GetMesh(hit.transform.gameObject);
			if (mesh)
			{
				// RaycastHit.triangleIndex is -1 for non-mesh colliders, so indexing then throws
				// and the catch returns null; for index 5 the entries read are 15, 16 and 17.
				int[] hitTriangle = new int[]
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
						// The index triple must match in the same order; the first submesh
						// containing it wins.
						if (triangles[j] == hitTriangle[0] && triangles[j + 1] == hitTriangle[1] && triangles[j + 2] == hitTriangle[2])
						{
							MeshRenderer meshRenderer = hit.transform.gameObject.GetComponent<MeshRenderer>();
							if (meshRenderer != null)
							{
								return meshRenderer.sharedMaterials[i];
							}
						}
					}
				}
				return null;
			}
		}
		catch (Exception exception)
		{
			Debug.LogError(exception);
			return null;
		}
		return null;
	}

	private static Mesh GetMesh(GameObject go)
	{
		if (go)
		{
			MeshFilter meshFilter = go.GetComponent<MeshFilter>();
			if (meshFilter)
			{
				// Prefers the shared mesh and falls back to MeshFilter.mesh only when no shared
				// mesh is assigned.
				Mesh mesh = meshFilter.sharedMesh;
				if (!mesh)
				{
					mesh = meshFilter.mesh;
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
