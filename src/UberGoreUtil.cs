using UnityEngine;

/// <summary>
/// Throws meat chunks (MeatChunk prefabs) as MeatChunkSpawnParams say.
/// </summary>
public static class UberGoreUtil
{
	// Chunks used when the params name none; loaded from Resources/MeatChunks when first needed.
	public static MeatChunk[] ChunkPrefabs;

	public static void SpawnChunks(ref MeatChunkSpawnParams p)
	{
		MeatChunk[] prefabs = p.Prefabs;
		if (prefabs == null || prefabs.Length == 0)
		{
			if (ChunkPrefabs == null)
				ChunkPrefabs = Resources.LoadAll<MeatChunk>("MeatChunks");
			prefabs = ChunkPrefabs;
		}
		if (prefabs == null || prefabs.Length == 0)
			return;
		Vector3 normal = p.Rotation * Vector3.up;
		for (int i = 0; i < p.Count; i++)
		{
			MeatChunk prefab = prefabs[Random.Range(0, prefabs.Length)];
			if (prefab == null)
				continue;
			float speed = Random.Range(p.SpawnVelocityRange.x, p.SpawnVelocityRange.y);
			// A random heading inside the cone of AngleSpread degrees around the forward.
			Quaternion rotation = p.Rotation * Quaternion.AngleAxis(Random.Range(0f, 360f), Vector3.forward) * Quaternion.AngleAxis(Random.Range(0f, p.AngleSpread), Vector3.right);
			MeatChunk chunk = Object.Instantiate(prefab, p.Position, rotation);
			if (p.ScaleRange.y > 0f)
				chunk.transform.localScale = prefab.transform.localScale * Random.Range(p.ScaleRange.x, p.ScaleRange.y);
			if (p.FloorSlideDecelRange.y > 0f)
				chunk.SlideDecceleration = Random.Range(p.FloorSlideDecelRange.x, p.FloorSlideDecelRange.y);
			chunk.InitialVelocity = speed;
			if (p.OnFloor)
			{
				chunk.SetupFloorSlide(p.Position, normal, Random.Range(0f, 360f));
			}
			else
			{
				Rigidbody body = chunk.GetComponent<Rigidbody>();
				if (body != null)
					body.velocity = chunk.transform.forward * speed;
			}
		}
	}

	// A stomp: chunks slide out over the ground and others fly up from the body.
	public static void StompGib(ref MeatChunkSpawnParams ground, ref MeatChunkSpawnParams chunks)
	{
		SpawnChunks(ref ground);
		SpawnChunks(ref chunks);
	}
}
