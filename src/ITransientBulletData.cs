using UnityEngine;

/// <summary>
/// Per-shot data an enemy hands a bullet before it flies: what it aims at and where on it.
/// </summary>
public interface ITransientBulletData
{
	Transform BulletTarget { set; }
	Vector3 BulletTargetOffset { set; }
}
