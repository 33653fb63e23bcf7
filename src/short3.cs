/*
 * Packs a Vector3 into three shorts holding hundredths, for a range of ±327 with 0.01 steps.
 */
using UnityEngine;
using System;

[Serializable]
public struct short3
{
	private short x;
	private short y;
	private short z;

	public short3 (float X, float Y, float Z) {
		x = convertToShort(X);
		y = convertToShort(Y);
		z = convertToShort(Z);
	}

	public Vector3 asVector3 {
		get {
			return new Vector3 ((float)x/100.0f, (float)y/100.0f, (float)z/100.0f);
		} set {
			x = convertToShort(value.x);
			y = convertToShort(value.y);
			z = convertToShort(value.z);
		}
	}

	private static short convertToShort (float f) {
		if (f > 327.0f) {
			// Values are clamped to ±327, so the result times 100 fits in a short (at most 32767).
			f -= f - 327.0f;
		}
		if (f < -327.0f) {
			f += -327.0f - f;
		}
		f *= 100.0f;
		// The cast truncates toward zero, so 1.239 becomes 123 and reads back as 1.23.
		return (short)f;
	}

	public static implicit operator Vector3 (short3 s) {
		return new Vector3 ((float)s.x/100.0f, (float)s.y/100.0f, (float)s.z/100.0f);
	}

	public static implicit operator short3 (Vector3 s) {
		return new short3 (s.x, s.y, s.z);
	}
}
