using UnityEngine;

/// <summary>
/// What UberGoreUtil.SpawnChunks throws: Count chunks from Position, spread by AngleSpread degrees around
/// Rotation's forward (or, OnFloor, sliding over the floor whose normal is Rotation's up).
/// </summary>
public struct MeatChunkSpawnParams
{
	public Vector3 Position;
	public Quaternion Rotation;
	public int Count;
	public bool OnFloor;
	public Vector2 ScaleRange;
	public Vector2 SpawnVelocityRange;
	// 0 keeps each prefab's own SlideDecceleration.
	public Vector2 FloorSlideDecelRange;
	public float AngleSpread;
	// Chunk prefabs to draw from; when empty, UberGoreUtil.ChunkPrefabs.
	public MeatChunk[] Prefabs;

	public MeatChunkSpawnParams(Vector3 position, Quaternion rotation, int count, bool onFloor)
	{
		Position = position;
		Rotation = rotation;
		Count = count;
		OnFloor = onFloor;
		ScaleRange = Vector2.one;
		SpawnVelocityRange = new Vector2(5f, 10f);
		FloorSlideDecelRange = Vector2.zero;
		AngleSpread = 30f;
		Prefabs = null;
	}
}
