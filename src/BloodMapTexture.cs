using UnityEngine;
using System.Collections.Generic;
using System;
using System.Runtime.InteropServices;

public partial class BloodMapTexture
{
	protected Texture2D bloodMapTexture = null;

	//Pointer to the Allocated HGlobal memory that holds the raw bitmap data
	protected IntPtr allocatedPixels = IntPtr.Zero;

	//Aligned Pointer into the Allocated HGlobal memory that holds the raw bitmap data
	protected IntPtr alignedPixels = IntPtr.Zero;

	protected int realResolution = -1;

	protected int bppResolution = -1;

	/// <summary>
	/// Every tracked map lives here until ClearTrackedBloodMaps; lookups by texture scan linearly
	/// and return null when none matches.
	/// </summary>
	protected static List<BloodMapTexture> bloodMaps = new List<BloodMapTexture>();

	public static BloodMapTexture GetBloodMapTextureByTex(Texture2D tex)
	{
		for (int i = 0; i < bloodMaps.Count; i++)
		{
			if (bloodMaps[i].Texture == tex)
				return bloodMaps[i];
		}
		return null;
	}

	public static BloodMapTexture GetBloodMapTextureByIndex(int ndx)
	{
		return bloodMaps[ndx];
	}

	public static void ClearTrackedBloodMaps()
	{
		bloodMaps.Clear();
	}

	public static int Count
	{
		get { return bloodMaps.Count; }
	}

	public Texture2D Texture
	{
		get { return bloodMapTexture; }
	}
	public int Resolution
	{
		get { return bppResolution; }
	}
	public int RealResolution
	{
		get { return realResolution; }
	}
	//Actual Pointer to the memory
	public IntPtr DataPtr
	{
		get { return alignedPixels; }
	}
	public bool Dirty { get; set; }

	public int LastApplied { get; protected set; }

	/// <summary>
	/// The texture is queued on ToDispose rather than destroyed, since the finalizer runs off the
	/// main thread; the raw buffer is then freed.
	/// </summary>
	~BloodMapTexture()
	{
		if (LevelBloodMapGenerator.Instance != null) // none left once the level is gone: nothing to queue it on
			LevelBloodMapGenerator.Instance.ToDispose.Add(bloodMapTexture);

		Marshal.FreeHGlobal(allocatedPixels);
	}

	#region API

	/// <summary>
	/// Modifies a pixel on the texture, but does not change the GPU copy.
	/// Be sure to call ApplyTextureChanges
	/// </summary>
	/// <param name="uvCoords"></param>
	/// <param name="bloodBit"></param>
	public void SetPixel(UnityEngine.Vector2 uvCoords, BloodMapPixel bloodBit)
	{
		// Clamping first keeps out-of-range UVs on the edge texel instead of indexing outside the
		// buffer; with 512, UV 1.0 maps to 511, not 512.
		Vector2 clampedUVs = new Vector2(Mathf.Clamp01(uvCoords.x), Mathf.Clamp01(uvCoords.y));
		SetPixel((int)((bppResolution - 1) * clampedUVs.x), (int)((bppResolution - 1) * clampedUVs.y), bloodBit);
	}

	public BloodMapPixel GetPixel(UnityEngine.Vector2 uvCoords)
	{
		Vector2 clampedUVs = new Vector2(Mathf.Clamp01(uvCoords.x), Mathf.Clamp01(uvCoords.y));
		return GetPixel((int)(clampedUVs.x * (bppResolution - 1)), (int)(clampedUVs.y * (bppResolution - 1)));
	}
	#endregion

	public void ApplyTextureChanges()
	{
		// Uploads realResolution squared bytes, one byte per texel, from the aligned pointer
		// rather than the allocated one.
		bloodMapTexture.LoadRawTextureData(alignedPixels, realResolution * realResolution);
		bloodMapTexture.Apply();

		Dirty = false;
		// Records the frame of the last upload so callers can compare frames and know how stale
		// the GPU copy is.
		LastApplied = Time.frameCount;
	}
}
