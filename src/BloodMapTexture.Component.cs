using UnityEngine;
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

// The component half of BloodMapTexture: the packed pixel buffer and its texture. Each byte holds
// a 2x2 block of BloodMapPixels, 2 bits each (bit pair dx + 2*dy), so a map of Resolution pixels
// a side is RealResolution = Resolution / 2 bytes a side, uploaded as an Alpha8 texture.
[DisallowMultipleComponent]
public partial class BloodMapTexture : MonoBehaviour
{
	// Which of the renderer's materials this map paints.
	public int MaterialIndex;
	// Pixels a side that the map is set up with (rounded up to a power of two).
	public int DesiredResolution = BloodMapUtil._BloodMapResolution; // the stamps are sized and rastered for it

	public static BloodMapTexture[] GetAllBloodMapTexturesInActiveChildren(GameObject root)
	{
		List<BloodMapTexture> found = new List<BloodMapTexture>();
		foreach (BloodMapTexture tex in root.GetComponentsInChildren<BloodMapTexture>())
		{
			if (tex.gameObject.activeInHierarchy)
				found.Add(tex);
		}
		return found.ToArray();
	}

	/// <summary>
	/// Allocates the 16-byte aligned pixel buffer and its texture, hands the texture to the
	/// material and the map to the mesh's helper, and tracks the map. An existing buffer is kept
	/// unless <paramref name="reallocate"/>.
	/// </summary>
	public void SetupOptimalShader(BloodMapUVHelper helper, Material material, bool reallocate)
	{
		if (allocatedPixels == IntPtr.Zero || reallocate)
		{
			if (allocatedPixels != IntPtr.Zero)
				Marshal.FreeHGlobal(allocatedPixels);
			bppResolution = Mathf.NextPowerOfTwo(Mathf.Max(2, DesiredResolution));
			realResolution = bppResolution / 2;
			int size = realResolution * realResolution;
			allocatedPixels = Marshal.AllocHGlobal(size + 15);
			alignedPixels = new IntPtr((allocatedPixels.ToInt64() + 15) & ~15L);
			Marshal.Copy(new byte[size], 0, alignedPixels, size);
			bloodMapTexture = new Texture2D(realResolution, realResolution, TextureFormat.Alpha8, false);
			ApplyTextureChanges();
		}
		if (material != null)
			material.SetTexture("_BloodMap", bloodMapTexture);
		if (helper != null)
			helper.BloodMap = this;
		if (!bloodMaps.Contains(this))
			bloodMaps.Add(this);
	}

	public void SetPixel(int x, int y, BloodMapPixel pixel)
	{
		if (x < 0 || y < 0 || x >= bppResolution || y >= bppResolution)
			return;
		SetPixels(x, y, pixel, 1 << (2 * ((x & 1) + 2 * (y & 1))));
	}

	public BloodMapPixel GetPixel(int x, int y)
	{
		if (x < 0 || y < 0 || x >= bppResolution || y >= bppResolution)
			return BloodMapPixel.None;
		byte block = Marshal.ReadByte(alignedPixels, (y >> 1) * realResolution + (x >> 1));
		return (BloodMapPixel)((block >> (2 * ((x & 1) + 2 * (y & 1)))) & 3);
	}

	/// <summary>
	/// Writes the 2x2 block holding pixel (x, y): each sub-pixel whose low mask bit (0x55 pattern)
	/// is set takes <paramref name="pixel"/>.
	/// </summary>
	public void SetPixels(int x, int y, BloodMapPixel pixel, int mask)
	{
		if (x < 0 || y < 0 || x >= bppResolution || y >= bppResolution)
			return;
		int offset = (y >> 1) * realResolution + (x >> 1);
		int block = Marshal.ReadByte(alignedPixels, offset);
		for (int k = 0; k < 4; k++)
		{
			if ((mask & (1 << (2 * k))) != 0)
				block = (block & ~(3 << (2 * k))) | ((int)pixel << (2 * k));
		}
		Marshal.WriteByte(alignedPixels, offset, (byte)block);
		Dirty = true;
	}
}
