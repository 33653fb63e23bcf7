// Stand-in for vp_SmoothRandom (UFPS): smooth pseudo-random vectors over time (value noise), for shakes and sway.
using UnityEngine;

public static class vp_SmoothRandom
{
	/// <summary>
	/// The noise here is a hashed value noise, not the Perlin-based fractal noise of UFPS, so the
	/// exact shake and sway curves differ.
	/// </summary>
	static float Hash(int n) { n = (n << 13) ^ n; return 1.0f - ((n * (n * n * 15731 + 789221) + 1376312589) & 0x7fffffff) / 1073741824.0f; }

	static float Noise(float x, int seed)
	{
		int i = Mathf.FloorToInt(x);
		float f = x - i, u = f * f * (3.0f - 2.0f * f);
		return Mathf.Lerp(Hash(i + seed * 7919), Hash(i + 1 + seed * 7919), u);
	}

	static float Fractal(float x, int seed) { return (Noise(x, seed) + 0.5f * Noise(x * 2.0f, seed + 1) + 0.25f * Noise(x * 4.0f, seed + 2)) / 1.75f; }

	// components in 0..1
	public static Vector3 GetVector3(float speed)
	{
		float t = Time.time * 0.01f * speed;
		return new Vector3(Fractal(t, 1) * 0.5f + 0.5f, Fractal(t, 2) * 0.5f + 0.5f, Fractal(t, 3) * 0.5f + 0.5f);
	}

	// components in -1..1
	public static Vector3 GetVector3Centered(float speed)
	{
		float t = Time.time * 0.01f * speed;
		return new Vector3(Fractal(t, 1), Fractal(t, 2), Fractal(t, 3));
	}

	public static Vector3 GetVector3CenteredZless(float speed) { Vector3 v = GetVector3Centered(speed); v.z = 0.0f; return v; }

	public static Vector3 GetVector3Centered(float speed, float offset) { Vector3 v = GetVector3Centered(speed); return v * offset; }

	public static float Get(float speed) { return Fractal(Time.time * 0.01f * speed, 4) * 0.5f + 0.5f; }
}
