using UnityEngine;

/// <summary>
/// A colour as hue, saturation, brightness and alpha, each from 0 to 1.
/// </summary>
[System.Serializable]
public struct HSBColor
{
	public float h;
	public float s;
	public float b;
	public float a;

	public HSBColor(float h, float s, float b, float a)
	{
		this.h = h;
		this.s = s;
		this.b = b;
		this.a = a;
	}

	public static Color ToColor(HSBColor hsbColor)
	{
		Color c = Color.HSVToRGB(Mathf.Repeat(hsbColor.h, 1f), Mathf.Clamp01(hsbColor.s), Mathf.Clamp01(hsbColor.b));
		c.a = hsbColor.a;
		return c;
	}
}
