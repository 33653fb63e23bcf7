// Stand-in for vp_PoolManager (UFPS): keeps despawned objects inactive and hands them out again on spawn.
using System.Collections.Generic;
using UnityEngine;

public class vp_PoolManager : MonoBehaviour
{
	public int MaxAmount = 25;
	public bool PoolOnDestroy = true;
	public List<GameObject> IgnoredPrefabs = new List<GameObject>();
	public string ResourcesPath = "";

	protected Dictionary<string, List<Object>> m_AvailableObjects = new Dictionary<string, List<Object>>();
	protected Dictionary<string, List<Object>> m_UniqueObjects = new Dictionary<string, List<Object>>();
	protected Transform m_Transform;

	static vp_PoolManager m_Instance;
	public static vp_PoolManager Instance { get { return m_Instance; } }

	protected virtual void Awake()
	{
		m_Instance = this;
		m_Transform = transform;
		m_AvailableObjects = new Dictionary<string, List<Object>>();
		m_UniqueObjects = new Dictionary<string, List<Object>>();
	}

	protected virtual void OnDestroy() { if (m_Instance == this) m_Instance = null; }

	public static GameObject Spawn(GameObject original, Vector3 position, Quaternion rotation)
	{
		vp_PoolManager pm = m_Instance;
		if (pm == null || !pm.enabled || pm.IgnoredPrefabs.Contains(original))
			return Object.Instantiate(original, position, rotation);
		List<Object> list;
		if (pm.m_AvailableObjects.TryGetValue(original.name, out list))
		{
			list.RemoveAll(o => o == null);
			if (list.Count > 0)
			{
				GameObject go = (GameObject)list[0];
				list.RemoveAt(0);
				go.transform.parent = null;
				go.transform.position = position;
				go.transform.rotation = rotation;
				go.SetActive(true);
				return go;
			}
		}
		GameObject made = Object.Instantiate(original, position, rotation);
		made.name = original.name;
		List<Object> unique;
		if (!pm.m_UniqueObjects.TryGetValue(original.name, out unique)) pm.m_UniqueObjects[original.name] = unique = new List<Object>();
		unique.Add(made);
		return made;
	}

	public static void Despawn(GameObject obj, float delay = 0.0f)
	{
		if (obj == null) return;
		if (delay > 0.0f) { vp_Timer.In(delay, () => Despawn(obj, 0.0f)); return; }
		vp_PoolManager pm = m_Instance;
		List<Object> unique;
		if (pm == null || !pm.enabled || !pm.PoolOnDestroy || !pm.m_UniqueObjects.TryGetValue(obj.name, out unique) || !unique.Contains(obj))
		{
			Object.Destroy(obj);
			return;
		}
		List<Object> list;
		if (!pm.m_AvailableObjects.TryGetValue(obj.name, out list)) pm.m_AvailableObjects[obj.name] = list = new List<Object>();
		if (list.Contains(obj)) return;
		if (list.Count >= pm.MaxAmount) { unique.Remove(obj); Object.Destroy(obj); return; }
		obj.SetActive(false);
		obj.transform.parent = pm.m_Transform;
		list.Add(obj);
	}

	public virtual void CleanPool()
	{
		foreach (List<Object> list in m_AvailableObjects.Values)
			foreach (Object o in list)
			{
				if (o == null) continue;
				foreach (List<Object> u in m_UniqueObjects.Values) u.Remove(o);
				Object.Destroy(o);
			}
		m_AvailableObjects.Clear();
	}
}
