// Stand-in for vp_Utility (UFPS): spawning and destroying through the pool manager, list helpers, vector and sound helpers.
using System.Collections.Generic;
using UnityEngine;

public static class vp_Utility
{
	public static Object Instantiate(Object original) { return Instantiate(original, Vector3.zero, Quaternion.identity); }

	public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
	{
		if (original == null) return null;
		if (vp_PoolManager.Instance != null && vp_PoolManager.Instance.enabled && original is GameObject)
			return vp_PoolManager.Spawn((GameObject)original, position, rotation);
		return Object.Instantiate(original, position, rotation);
	}

	public static void Destroy(Object obj) { Destroy(obj, 0.0f); }

	public static void Destroy(Object obj, float t)
	{
		if (obj == null) return;
		if (vp_PoolManager.Instance != null && vp_PoolManager.Instance.enabled && obj is GameObject)
			vp_PoolManager.Despawn((GameObject)obj, t);
		else
			Object.Destroy(obj, t);
	}

	public static Vector3 NaNSafeVector3(Vector3 vector, Vector3 prevVector = default(Vector3))
	{
		return new Vector3(float.IsNaN(vector.x) ? prevVector.x : vector.x, float.IsNaN(vector.y) ? prevVector.y : vector.y, float.IsNaN(vector.z) ? prevVector.z : vector.z);
	}

	public static Vector2 NaNSafeVector2(Vector2 vector, Vector2 prevVector = default(Vector2))
	{
		return new Vector2(float.IsNaN(vector.x) ? prevVector.x : vector.x, float.IsNaN(vector.y) ? prevVector.y : vector.y);
	}

	public static float NaNSafeFloat(float value, float prevValue = 0.0f) { return float.IsNaN(value) ? prevValue : value; }

	public static T RandomObject<T>(this List<T> list)
	{
		if (list == null || list.Count == 0) return default(T);
		return list[Random.Range(0, list.Count)];
	}

	public static T RandomObject<T>(this T[] array)
	{
		if (array == null || array.Length == 0) return default(T);
		return array[Random.Range(0, array.Length)];
	}

	public static List<T> RandomizeList<T>(this List<T> list)
	{
		if (list == null) return null;
		for (int i = list.Count - 1; i > 0; i--)
		{
			int j = Random.Range(0, i + 1);
			T tmp = list[i]; list[i] = list[j]; list[j] = tmp;
		}
		return list;
	}

	public static List<T> SeededRandomizeList<T>(this List<T> list, int seed)
	{
		if (list == null) return null;
		System.Random rng = new System.Random(seed);
		for (int i = list.Count - 1; i > 0; i--)
		{
			int j = rng.Next(i + 1);
			T tmp = list[i]; list[i] = list[j]; list[j] = tmp;
		}
		return list;
	}

	public static void PlayRandomSound(AudioSource audioSource, List<AudioClip> sounds, Vector2 pitchRange)
	{
		if (audioSource == null || sounds == null || sounds.Count == 0) return;
		AudioClip clip = sounds[Random.Range(0, sounds.Count)];
		if (clip == null) return;
		audioSource.pitch = pitchRange == Vector2.one ? Time.timeScale : Random.Range(pitchRange.x, pitchRange.y) * Time.timeScale;
		audioSource.PlayOneShot(clip);
	}

	public static void PlayRandomSound(AudioSource audioSource, List<AudioClip> sounds) { PlayRandomSound(audioSource, sounds, Vector2.one); }

	public static void Activate(GameObject obj, bool activate = true) { if (obj != null) obj.SetActive(activate); }
	public static bool IsActive(GameObject obj) { return obj != null && obj.activeSelf; }
	public static Transform GetParent(Transform t) { return t == null ? null : t.parent; }
	public static Transform GetTransformByNameInChildren(Transform trans, string name, bool includeInactive = false)
	{
		if (trans == null) return null;
		foreach (Transform t in trans.GetComponentsInChildren<Transform>(includeInactive))
			if (t.name.ToLowerInvariant().Contains(name.ToLowerInvariant())) return t;
		return null;
	}
}
