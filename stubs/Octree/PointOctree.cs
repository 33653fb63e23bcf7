// Stand-in for PointOctree<T> (UnityOctree): stores objects at points and answers nearby queries (flat store, same answers).
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Objects sit in two parallel lists and every query scans all of them, unlike UnityOctree, which
/// splits space into nodes. minNodeSize is stored but never read.
/// </summary>
public class PointOctree<T>
{
    readonly List<T> objects = new List<T>();
    readonly List<Vector3> positions = new List<Vector3>();
    float worldSize;
    Vector3 center;
    readonly float minNodeSize;

    public PointOctree(float initialWorldSize, Vector3 initialWorldPos, float minNodeSize)
    {
        worldSize = initialWorldSize;
        center = initialWorldPos;
        this.minNodeSize = minNodeSize;
    }

    public int Count { get { return objects.Count; } }

    public void Add(T obj, Vector3 objPos)
    {
        objects.Add(obj);
        positions.Add(objPos);
        float half = worldSize * 0.5f;
        Vector3 d = objPos - center;
        // grow like the real tree does when an object falls outside the root
        while (Mathf.Abs(d.x) > half || Mathf.Abs(d.y) > half || Mathf.Abs(d.z) > half) { worldSize *= 2f; half = worldSize * 0.5f; }
    }

    public bool Remove(T obj)
    {
        int i = objects.IndexOf(obj);
        if (i < 0) return false;
        objects.RemoveAt(i);
        positions.RemoveAt(i);
        return true;
    }

    public T[] GetNearby(Vector3 position, float maxDistance)
    {
        var result = new List<T>();
        float sq = maxDistance * maxDistance;
        for (int i = 0; i < objects.Count; i++)
            if ((positions[i] - position).sqrMagnitude <= sq) result.Add(objects[i]);
        return result.ToArray();
    }

    public T[] GetNearby(Ray ray, float maxDistance)
    {
        var result = new List<T>();
        Vector3 dir = ray.direction.normalized;
        float sq = maxDistance * maxDistance;
        for (int i = 0; i < objects.Count; i++)
        {
            Vector3 v = positions[i] - ray.origin;
            float t = Vector3.Dot(v, dir);
            Vector3 closest = t > 0 ? ray.origin + dir * t : ray.origin;
            if ((positions[i] - closest).sqrMagnitude <= sq) result.Add(objects[i]);
        }
        return result.ToArray();
    }

    public ICollection<T> GetAll() { return new List<T>(objects); }
}
