// Stand-in for the Brave/Dungeonator engine of the crossover levels: maths helpers, IntVector2, CircularBuffer, BraveTime, ShaderCache, vector extensions.
using System;
using System.Collections.Generic;
using UnityEngine;

public enum VectorConversions
{
	Round,
	Floor,
	Ceil
}

[Serializable]
public struct IntVector2 : IEquatable<IntVector2>
{
	public int x;
	public int y;

	public IntVector2(int x, int y) { this.x = x; this.y = y; }

	public static IntVector2 Zero { get { return new IntVector2(0, 0); } }
	public static IntVector2 One { get { return new IntVector2(1, 1); } }

	public Vector2 ToVector2() { return new Vector2(x, y); }

	public static IntVector2 operator +(IntVector2 a, IntVector2 b) { return new IntVector2(a.x + b.x, a.y + b.y); }
	public static IntVector2 operator -(IntVector2 a, IntVector2 b) { return new IntVector2(a.x - b.x, a.y - b.y); }
	public static IntVector2 operator *(IntVector2 a, int b) { return new IntVector2(a.x * b, a.y * b); }
	public static bool operator ==(IntVector2 a, IntVector2 b) { return a.x == b.x && a.y == b.y; }
	public static bool operator !=(IntVector2 a, IntVector2 b) { return !(a == b); }
	public bool Equals(IntVector2 other) { return this == other; }
	public override bool Equals(object obj) { return obj is IntVector2 && this == (IntVector2)obj; }
	public override int GetHashCode() { return x * 397 ^ y; }
	public override string ToString() { return "(" + x + ", " + y + ")"; }
}

public static class BraveVectorExtensions
{
	public static IntVector2 ToIntVector2(this Vector2 v, VectorConversions convertMethod = VectorConversions.Round)
	{
		switch (convertMethod)
		{
			case VectorConversions.Floor: return new IntVector2(Mathf.FloorToInt(v.x), Mathf.FloorToInt(v.y));
			case VectorConversions.Ceil: return new IntVector2(Mathf.CeilToInt(v.x), Mathf.CeilToInt(v.y));
			default: return new IntVector2(Mathf.RoundToInt(v.x), Mathf.RoundToInt(v.y));
		}
	}

	public static Vector2 XY(this Vector3 v) { return new Vector2(v.x, v.y); }

	// Top-down depth: z follows y, so what is lower on screen sorts in front.
	public static Vector3 ToVector3ZisY(this Vector2 v, float zOffset = 0f) { return new Vector3(v.x, v.y, v.y + zOffset); }
}

public static class BraveMathCollege
{
	public static float ClampAngle180(float angle)
	{
		angle %= 360f;
		if (angle > 180f) angle -= 360f;
		else if (angle <= -180f) angle += 360f;
		return angle;
	}

	public static Vector2 DegreesToVector(float angle, float magnitude = 1f)
	{
		float rad = angle * Mathf.Deg2Rad;
		return new Vector2(Mathf.Cos(rad), Mathf.Sin(rad)) * magnitude;
	}

	public static float AbsAngleBetween(float a, float b) { return Mathf.Abs(ClampAngle180(a - b)); }

}

public static class BraveTime
{
	public static float DeltaTime { get { return Time.deltaTime; } }
}

public static class ShaderCache
{
	private static readonly Dictionary<string, Shader> s_shaders = new Dictionary<string, Shader>();

	public static Shader Acquire(string shaderName)
	{
		Shader shader;
		if (!s_shaders.TryGetValue(shaderName, out shader) || shader == null)
			s_shaders[shaderName] = shader = Shader.Find(shaderName);
		return shader;
	}
}

// Fixed-size queue: once full, each Enqueue drops the oldest item; index 0 is the oldest.
public class CircularBuffer<T>
{
	private readonly T[] m_items;
	private int m_start;

	public CircularBuffer(int capacity) { m_items = new T[capacity]; }

	public int Count { get; private set; }
	public int Capacity { get { return m_items.Length; } }

	public T this[int index]
	{
		get
		{
			if (index < 0 || index >= Count) throw new ArgumentOutOfRangeException("index");
			return m_items[(m_start + index) % m_items.Length];
		}
	}

	public void Enqueue(T item)
	{
		if (m_items.Length == 0) return;
		if (Count < m_items.Length)
			m_items[(m_start + Count++) % m_items.Length] = item;
		else
		{
			m_items[m_start] = item;
			m_start = (m_start + 1) % m_items.Length;
		}
	}

	public void Clear() { m_start = 0; Count = 0; Array.Clear(m_items, 0, m_items.Length); }
}
