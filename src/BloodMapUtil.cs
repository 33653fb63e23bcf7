using System.Collections.Generic;
using UnityEngine;
using Mono.Simd;
using Tilde;
using System.Runtime.InteropServices;
using System;

public class BloodMapUtil
{
	public enum SplatSize
	{
		_32,
		_64,
		All
	}
	public enum RowIndex
	{
		Right = 0,
		Up = 1,
		Forward = 2,
		Position = 3
	}
	////////////////////////////////////////////////////
	#region Programming API
	/// <summary>
	/// Creates the transform matrix from the particle collision's intersection point and its surface normal
	/// </summary>
	/// <returns>The transform matrix from particle collision.</returns>
	/// <param name="colEvent">Col event.</param>
	public static Matrix4x4 CreateTransformMatrixFromParticleCollision(ParticleCollisionEvent colEvent)
	{
		Matrix4x4 mat = new Matrix4x4();
		// The stamp ray starts one unit back along the incoming velocity, so its direction points
		// toward the hit.
		Vector3 intersectionBackTowardsSourceAmount = colEvent.intersection - colEvent.velocity.normalized;
		Vector3 intersectionNormal = (colEvent.intersection - intersectionBackTowardsSourceAmount).normalized;
		mat.SetRow((int)RowIndex.Forward, new Vector4(intersectionNormal.x, intersectionNormal.y, intersectionNormal.z, 1f));
		mat.SetRow((int)RowIndex.Position, new Vector4(intersectionBackTowardsSourceAmount.x, intersectionBackTowardsSourceAmount.y, intersectionBackTowardsSourceAmount.z, 1));
		
		return mat;
	}
	
	/// <summary>
	/// Creates the transform matrix from contact point.
	/// </summary>
	/// <returns>The transform matrix from contact point.</returns>
	/// <param name="contact">Contact.</param>
	public static Matrix4x4 CreateTransformMatrixFromContactPoint(ContactPoint contact)
	{
		Matrix4x4 mat = new Matrix4x4();
		// The ray starts one unit off the surface and points into it along the negated normal.
		Vector3 intersectionBackTowardsSourceAmount =  contact.point + contact.normal;
		Vector3 intersectionNormal = -contact.normal;
		mat.SetRow((int)RowIndex.Forward, new Vector4(intersectionNormal.x, intersectionNormal.y, intersectionNormal.z, 1f));
		mat.SetRow((int)RowIndex.Position, new Vector4(intersectionBackTowardsSourceAmount.x, intersectionBackTowardsSourceAmount.y, intersectionBackTowardsSourceAmount.z, 1));
		
		return mat;
	}
	
	private static bool splatPoolInitialized = false;
	/// <summary>
	/// Preloads the blood splat stamps.
	/// </summary>
	public static void InitializeSplatStampPools()
	{
		if(splatPoolInitialized)
			return;
		// Each loaded image adds four entries, one per 90-degree rotation. The next file name is
		// based on the count, so the files must be numbered 1, 2, 3, … with no gaps.
		List<byte[,]> stampList = new List<byte[, ]>();
		
		List<byte[,]> stamp32List = new List<byte[,]>();

		List<byte[,]> stamp64List = new List<byte[,]>();
		
		Texture2D image = Resources.Load<Texture2D>("GIBS/Splats/Splat32-1");
		
		while(image != null)
		{
			byte[,] splat = ConvertImageToBitmap(image);
			
			stamp32List.Add(splat);
			for(int i = 0; i < 3; i++)
			{
				splat = RotateBitmap90Degrees(splat);
				stamp32List.Add(splat);
			}
			
			UnityEngine.Object.DestroyImmediate(image);
			// The count is four times the number of images loaded, so it is divided by four to
			// get the next file number.
			image = Resources.Load<Texture2D>("GIBS/Splats/Splat32-" + (stamp32List.Count / 4 + 1));
		}
		
		image = Resources.Load<Texture2D>("GIBS/Splats/Splat64-1");
		
		while(image != null)
		{
			byte[,] splat = ConvertImageToBitmap(image);
			
			stamp64List.Add(splat);
			for(int i = 0; i < 3; i++)
			{
				splat = RotateBitmap90Degrees(splat);
				stamp64List.Add(splat);
			}
			
			UnityEngine.Object.DestroyImmediate(image);
			image = Resources.Load<Texture2D>("GIBS/Splats/Splat64-" + (stamp64List.Count / 4 + 1));
		}
		
		image = Resources.Load<Texture2D>("GIBS/blood/LeftFootstep");
		if(image != null)
		{
			byte[,] stamp = ConvertImageToBitmap(image);
			_LeftFootStep = FlipBitmapVertically(stamp);
			
			UnityEngine.Object.DestroyImmediate(image);
		}
		
		image = Resources.Load<Texture2D>("GIBS/blood/RightFootstep");
		if(image != null)
		{
			byte[,] stamp = ConvertImageToBitmap(image);
			_RightFootStep = FlipBitmapVertically(stamp);

			UnityEngine.Object.DestroyImmediate(image);
		}
		
		
		stampList.AddRange(stamp32List);
		stampList.AddRange(stamp64List);
		
		_SplatStampPool = stampList.AsReadOnly();
		
		_32SplatStampPool = stamp32List.AsReadOnly();
		
		_64SplatStampPool = stamp64List.AsReadOnly();
		
		// The flag is set only after the pools are published. If no images are found, the pools
		// are empty and the random getters will index out of range.
		splatPoolInitialized = true;
	}
	
	/// <summary>
	/// Gets the random splat.
	/// </summary>
	/// <returns>The random splat.</returns>
	public static byte[,] GetRandomSplat()
	{
		if(!splatPoolInitialized)
			InitializeSplatStampPools();
		return _SplatStampPool[UnityEngine.Random.Range(0, _SplatStampPool.Count)];
	}
	
	/// <summary>
	/// Gets the random splat.
	/// </summary>
	/// <returns>The random splat.</returns>
	public static byte[,] GetRandomSplat(SplatSize splatSize)
	{
		switch(splatSize)
		{
		case SplatSize._32:
			return GetRandom32Splat();
		case SplatSize._64:
			return GetRandom64Splat();
		case SplatSize.All:
			return GetRandomSplat();
		default:
			return null;
		}
	}
	
	/// <summary>
	/// Gets the random 32x32 splat.
	/// </summary>
	/// <returns>The random 32x32 splat.</returns>
	public static byte[,] GetRandom32Splat()
	{
		if(!splatPoolInitialized)
			InitializeSplatStampPools();
		return _32SplatStampPool[UnityEngine.Random.Range(0, _32SplatStampPool.Count)];
	}
	
	/// <summary>
	/// Gets the random 64x64 splat.
	/// </summary>
	/// <returns>The random 64x64 splat.</returns>
	public static byte[,] GetRandom64Splat()
	{
		if(!splatPoolInitialized)
			InitializeSplatStampPools();
		return _64SplatStampPool[UnityEngine.Random.Range(0, _64SplatStampPool.Count)];
	}
	
	/// <summary>
	/// Places the stamp at ray.
	/// </summary>
	/// <param name="ray">Ray.</param>
	/// <param name="splatSize">Splat size.</param>
	public static void PlaceStampAtRay(Ray ray, SplatSize splatSize, BloodMapPixel pixelType = BloodMapPixel.Blood)
	{
		Matrix4x4 mat = Matrix4x4.identity;
		
		Vector3 origin = ray.origin;
		Vector3 normal = ray.direction.normalized;
		
		mat.SetRow((int)RowIndex.Right, Vector4.zero);
		mat.SetRow((int)RowIndex.Up, Vector4.zero);
		mat.SetRow((int)RowIndex.Forward, new Vector4(normal.x, normal.y, normal.z, 1f));
		mat.SetRow((int)RowIndex.Position, new Vector4(origin.x, origin.y, origin.z, 1));
		
		byte[,] splat = GetRandomSplat(splatSize);
		
		Draw_Image(ref mat, splat, null, pixelType);
	}

	#endregion

	public const int _BloodMapResolution = 2048;
	public const int _BloodMapTexelSpace = 24;
	public const float _BloodMapPerPixelUnit = 0.00048828125f; // should be 24/(2048*24)
	public const float _BloodMapUVUnit = 0.01171875f; // should be 1.0/(2048/24)
	public const bool bm_native = true;
	
	// read only so the internals can't be swapped out
	public static System.Collections.ObjectModel.ReadOnlyCollection<byte[,]> _SplatStampPool;
	
	public static System.Collections.ObjectModel.ReadOnlyCollection<byte[,]> _32SplatStampPool;
	
	public static System.Collections.ObjectModel.ReadOnlyCollection<byte[,]> _64SplatStampPool;
	
	static byte[,] _LeftFootStep;
	static byte[,] _RightFootStep;
	/// <summary>
	/// Gets the left foot step.
	/// </summary>
	/// <value>The left foot step.</value>
	public static byte[,] LeftFootStepStamp
	{
		get
		{
			if(!splatPoolInitialized)
				InitializeSplatStampPools();
			return _LeftFootStep;
		}
	}

	/// <summary>
	/// Gets the right foot step.
	/// </summary>
	/// <value>The right foot step.</value>
	public static byte[,] RightFootStepStamp
	{
		get
		{
			if(!splatPoolInitialized)
				InitializeSplatStampPools();
			return _RightFootStep;
		}
	}
	public static int _BloodCollisionMask = Strafe_Utils.AllLayersExcept(new int[]{(int)Strafe.Layers.DebrisBouncer, (int)Strafe.Layers.Gibs, (int)Strafe.Layers.Enemies, (int)Strafe.Layers.Items, (int)Strafe.Layers.IgnorePlayerWeapons});
	public static ulong _GallonsOfBloodSpilled = 0;
	public static uint GallonsOfBloodSpilled
	{
		get
		{
			// The high bits are whole units and the low 16 bits a fraction; 65536 raw counts make
			// one unit.
			return (uint)(_GallonsOfBloodSpilled >> 16);
		}
	}
	
	public static Dictionary<Shader, Shader>  _ShaderToBloodMapShader = new Dictionary<Shader, Shader>
	{
		{Shader.Find("Legacy Shaders/Diffuse"), Shader.Find("Custom/BloodMap24_Diffuse")},
		{Shader.Find("Legacy Shaders/Transparent/Diffuse"), Shader.Find("Custom/BloodMap24_Transparent")},
		{Shader.Find("Legacy Shaders/Transparent/Cutout/Diffuse"), Shader.Find("Custom/BloodMap24_CutoutDiffuse")},
		{Shader.Find("Transparent/Cutout/Diffuse_DoubleSided"), Shader.Find("Custom/BloodMap24_CutoutDiffuse_DoubleSided")},
		{Shader.Find("Masked Tint"), Shader.Find("Custom/BloodMap24_MaskedTintDiffuse")}
	}; 
	
	[Flags]
	public enum BloodMapFlags
	{
		None = 	   0,
		DripThrough =   1 << 0,

	}
	
	public static Dictionary<string, BloodMapFlags> _MaterialToBloodMapFlags = new Dictionary<string, BloodMapFlags>
	{
		{"Complex_Grate_B", 	BloodMapFlags.DripThrough},
		{"icarus_grates_alpha",	BloodMapFlags.DripThrough}
	};
	
	public static List<string> _IgnoreMaterialsForBloodMapping = new List<string>
	{
		"Default_Prototype"
	};
	
	[ConsoleVariable]
	public static bool bm_useRefactoredStamping = true;

	[ConsoleVariable]
	public static float	bm_orthographicStampProjectionHalfDepth = 1f;
	
	[ConsoleVariable]
	public static bool	bm_bruteForceOffMeshStampChecking = true;
	
	[ConsoleVariable]
	public static float	bm_bruteForceOffMeshHalfDepthCheck = 0.3f;
	
	[ConsoleVariable]
	public static float bm_dripThroughHeightOffset = 0.035f;
	[ConsoleVariable]
	public static float bm_ceilingDripRateScale = 0.4f;
	[ConsoleVariable]
	public static float bm_ceilingDripRadiusScale = 0.75f;
	
	[ConsoleVariable]
	public static bool		bm_nativeTestAgainstManaged = false; // Do the managed stamping, then do native and test for equality
	[ConsoleVariable]
	public static int 		bm_wBias = 1;
	[ConsoleVariable]
	public static int		bm_triExpansionPixelOffset = 1;

	[DllImport ("PTNative", EntryPoint="RasterStampTriSIMD")]	
	static extern bool RasterStampTriSIMD(ref RasterTri rasterTri, byte[,] stamp, int stampWidth, int stampHeight, System.IntPtr bloodMap, int bloodMapResolution, BloodMapPixel pixelType);
	// Returns true if the bloodmap changed, lets the caller know to update it

	// These simple lists are meant to be kept persistent because the memory of drawing many stamps per frame makes them costly to create
	private static List<ClipPoly>[] polyClippingLists = new List<ClipPoly>[2]{new List<ClipPoly>(64), new List<ClipPoly>(64)};
	private static List<ClipPoly> offMeshClipList = new List<ClipPoly>(16); // For 'pushing out' polys that are off mesh
	private static List<Collider> offMeshClippedColliderList = new List<Collider>(16); // Used to track which colliders we have already re-stamped ourselves during off-mesh clipping so we don't re-stamp again
	private static List<int>[] trisToClipAgainstLists = new List<int>[2]{new List<int>(16), new List<int>(16)};
	private static List<RasterTri>[] rasterTriLists = new List<RasterTri>[2]{new List<RasterTri>(128), new List<RasterTri>(128)};
	
	// no bleeding walls or floors
	readonly static float WALL_ANGLE_LIMIT = Mathf.Cos(Mathf.Deg2Rad * 45.5f); // must be within this angular ratio from being parallel to the horizontal plane
	readonly static float FLOOR_CEILING_ANGLE_LIMIT = Mathf.Cos(Mathf.Deg2Rad * 45f); // must be within this angular ratio from being parallel to the horizontal plane

	public static void Draw_Image(ref Matrix4x4 tr, byte[,] bitmap, BloodMapUVHelper bloodMapBlock, BloodMapPixel pixelType, bool skipCeilingCheck = false)
	{
		if(bm_useRefactoredStamping)
		{
			DrawStamp(ref tr, bitmap, bloodMapBlock, pixelType, true, new ClipPoly(), skipCeilingCheck);
		}
		else
		{
			DEPRECATED_Draw_Image(ref tr, bitmap, bloodMapBlock, pixelType);
		}
	}

	public static void DrawStamp(ref Matrix4x4 tr, byte[,] bitmap, BloodMapUVHelper bloodMapBlock, BloodMapPixel pixelType)
	{
		BloodMapUtil.DrawStamp(ref tr, bitmap, bloodMapBlock, pixelType, true);
	}

	/// <summary>
	/// Recursive stamp entry point. The main call may fan out through offMeshClipList into
	/// secondary calls, which use the second set of static lists so the main call's lists stay
	/// intact. Not reentrant beyond that one level, and not thread-safe.
	/// </summary>
	static void DrawStamp(ref Matrix4x4 tr, byte[,] bitmap, BloodMapUVHelper bloodMapBlock, BloodMapPixel pixelType, bool mainStampToCrossMeshStampFrom, ClipPoly customBaseQuad = new ClipPoly(), bool skipCeilingCheck = false)
	{
		// Where we are trying to stamp is defined by the transform
		float raycastDist = -1;
		Ray stampCenter = new Ray();
		if(customBaseQuad.type == ClipPolyType.INVALID)
		{
			Vector3 surfaceNormal = (Vector3)tr.GetRow((int)RowIndex.Forward);
			Vector3 position = (Vector3)tr.GetRow((int)RowIndex.Position);
			stampCenter.origin = position;
			stampCenter.direction = surfaceNormal;
			raycastDist = 20;
		}
		else
		{
			stampCenter = customBaseQuad.customRaycast;
			raycastDist = customBaseQuad.customRaycastDepth;
		}
		RaycastHit hit;
		if(Physics.Raycast(stampCenter, out hit, raycastDist, _BloodCollisionMask))
		{
			// A negative triangle index means the collider isn't a mesh collider, so there are no
			// triangles to stamp.
			if(hit.triangleIndex < 0)
				return;
			
			// fetch the BloodMapUVHelper
			if(bloodMapBlock == null)
			{
				bloodMapBlock = hit.collider.GetComponent<BloodMapUVHelper>();
				if(bloodMapBlock == null)
				{
					return;
				}
			}
				
			
			// get the required data
			Vector3[] verts = bloodMapBlock.Vertices;
			if(verts == null)
			{
				return;
			}
			
			Vector2[] uvs = bloodMapBlock.UVs;
			int[] tris = bloodMapBlock.Triangles;
			Vector3[] normalsPerTriangle = bloodMapBlock.NormalsPerTriangle;

			// These are persistent and kept as statics to avoid list creation overhead per stamp
			List<ClipPoly> clippingPolys = polyClippingLists[mainStampToCrossMeshStampFrom ? 0 : 1];
			List<int> trisToClipAgainst = trisToClipAgainstLists[mainStampToCrossMeshStampFrom ? 0 : 1];
			List<RasterTri> rasterTris = rasterTriLists[mainStampToCrossMeshStampFrom ? 0 : 1];

			// Clear out previous state
			clippingPolys.Clear();
			trisToClipAgainst.Clear();
			rasterTris.Clear();

			// Clear out off mesh stamping data, only the main stamp gets to control this
			if(mainStampToCrossMeshStampFrom)
			{
				offMeshClipList.Clear();
				offMeshClippedColliderList.Clear();
				// The struck collider is recorded first, so off-mesh re-stamps never land back on
				// it.
				offMeshClippedColliderList.Add(hit.collider); // Always skip the root collided collider
			}
			else
			{
				// An off-mesh stamp that reaches a collider already stamped in this pass is
				// dropped. This stops the stamp from bouncing between colliders.
				for(int i = 0; i < offMeshClippedColliderList.Count; i++)
				{
					if(offMeshClippedColliderList[i] == hit.collider)
					{
						return;
					}
				}
				// If we make it this far, cache this collider so we know not to push stamps out back onto it
				offMeshClippedColliderList.Add(hit.collider);
			}
			
			// Find the bounds we want to stamp between
			int stampWidth = bitmap.GetLength(0) * 8; // Bitmap dimensions are stored as largeX * 8 and largeY so conversion must happen here, eg a 16x15 bitmap is 128x16
			int stampHeight = bitmap.GetLength(1);
			// A stamp pixel count over the texel space gives its world size. For example, 64 / 24
			// ≈ 2.67 world units wide, and times _BloodMapUVUnit that is 0.03125 in UV, which is
			// 64 pixels of a 2048 map.
			float widthPerStampPixel = (float)stampWidth/_BloodMapTexelSpace;
			float heightPerStampPixel = (float)stampHeight/_BloodMapTexelSpace;
			float uvUnitPerStampPixelX = widthPerStampPixel * _BloodMapUVUnit;
			float uvUnitPerStampPixelY = heightPerStampPixel * _BloodMapUVUnit;
			
			// Find bloodmap to stamp into
			BloodMapTexture bloodMap = null;
			if(pixelType == BloodMapPixel.Blood && LevelBloodMapGenerator.Instance != null)
			{
				bloodMap = bloodMapBlock.GetBloodMapForTriangle(hit.triangleIndex);
				
				// Spawn ceiling drips if necessary
				if(bloodMap != null && bloodMap.GetPixel(hit.textureCoord2) != BloodMapPixel.Blood)
				{
					GameObject ceilingDrip = null;
					if(!skipCeilingCheck && bloodMapBlock.FlagsPerTri != null && hit.triangleIndex < bloodMapBlock.FlagsPerTri.Length && (bloodMapBlock.FlagsPerTri[hit.triangleIndex] & BloodMapFlags.DripThrough) == BloodMapFlags.DripThrough)
					{
						ceilingDrip = LevelBloodMapGenerator.Instance.AttemptSpawnCeilingDrip(hit.point - (hit.normal * bm_dripThroughHeightOffset));
					}
					// A downward-facing hit also spawns a drip. It runs after the drip-through
					// case and may replace its result.
					if(!skipCeilingCheck && MMath.VectorApproximately(hit.normal, Vector3.down))
					{
						ceilingDrip = LevelBloodMapGenerator.Instance.AttemptSpawnCeilingDrip(hit.point);
					}
					if(ceilingDrip != null)
					{
						ceilingDrip.transform.SetParent(hit.collider.transform, true);
						// The emitter radius and rate grow with the stamp width. For example, a 64
						// stamp gives 2.67 × 0.5 × 0.75 ≈ 1.0, and a rate of about 0.4.
						float radius = widthPerStampPixel * 0.5f * bm_ceilingDripRadiusScale;
						ParticleSystem system = ceilingDrip.GetComponentInChildren<ParticleSystem>();
						ParticleSystem.ShapeModule shapeModule = system.shape;
						shapeModule.radius = radius;
						ParticleSystem.EmissionModule emissionModule = system.emission;
						emissionModule.rate = new ParticleSystem.MinMaxCurve(radius * bm_ceilingDripRateScale);
					}
				}
			}
			
			if(pixelType == BloodMapPixel.Toxic && LevelBloodMapGenerator.Instance != null)
			{
				bloodMap = bloodMapBlock.GetBloodMapForTriangle(hit.triangleIndex);
				
				// Spawn the toxic effect if necessary
				if(bloodMap != null && bloodMap.GetPixel(hit.textureCoord2) != BloodMapPixel.Toxic)
				{
					GameObject toxicSplat = null;
					if(MMath.VectorApproximately(hit.normal, Vector3.up, 0.2f))
					{
						toxicSplat = LevelBloodMapGenerator.Instance.AttemptSpawnToxicEffect(hit.point);
					}
				}
			}
			
			// Safety checks in case any of the vertex data disappeared
			if(tris == null || tris.Length <= hit.triangleIndex * 3 + 2)
			{
				return;
			}
			if(verts == null || verts.Length <= tris[hit.triangleIndex * 3 + 2])
			{
				return;
			}
			if(uvs == null || uvs.Length <= tris[hit.triangleIndex * 3 + 2])
			{
				return;
			}
			
			// First cache the data
			Vector3 baseTriP0 = verts[tris[hit.triangleIndex * 3]];
			Vector3 baseTriP1 = verts[tris[hit.triangleIndex * 3 + 1]];
			Vector3 baseTriP2 = verts[tris[hit.triangleIndex * 3 + 2]];
			Vector2 baseTriUV0 = uvs[tris[hit.triangleIndex * 3]];
			Vector2 baseTriUV1 = uvs[tris[hit.triangleIndex * 3 + 1]];
			Vector2 baseTriUV2 = uvs[tris[hit.triangleIndex * 3 + 2]];
			
			// Determine whether the mesh is flipped or not
			bool meshXPositive = bloodMapBlock.transform.root.localScale.x > 0;
			
			Vector3 baryCoord = Vector3.zero;
			
			// Construct the stamp clip poly, original if constructed from scratch, and we copy the original for cross meshing against other colliders
			ClipPoly baseClipPoly = new ClipPoly(ClipPolyType.QUAD);
			bool customQuad = customBaseQuad.type != ClipPolyType.INVALID;
			if(customBaseQuad.type == ClipPolyType.INVALID)
			{
				// Get the forward 
				Vector3 stampForward = (Vector3)tr.GetRow((int)RowIndex.Up);
				// A non-zero Up row gives an oriented stamp, which is forced through the clipping
				// path rather than the quick quad raster.
				customQuad = customQuad || stampForward != Vector3.zero;
				if(stampForward == Vector3.zero)
				{
					// If no forward was provided, we will naively orthographically project the stamp out onto the surface, can create towering stamps
					baseClipPoly.uvSpaceVec0 = hit.textureCoord2 + Vector2.left * uvUnitPerStampPixelX * 0.5f + Vector2.up * uvUnitPerStampPixelY * 0.5f;
					if(!meshXPositive)
					{
						Vector3 gBaryCoord = hit.barycentricCoordinate;
						// The y and z weights are swapped on purpose, matching the mirrored
						// winding.
						Vector2 gUVCoord = baseTriUV0 * gBaryCoord.x + baseTriUV1 * gBaryCoord.z + baseTriUV2 * gBaryCoord.y;
						baseClipPoly.uvSpaceVec0 = gUVCoord + Vector2.left * uvUnitPerStampPixelX * 0.5f + Vector2.up * uvUnitPerStampPixelY * 0.5f;
					}
					baseClipPoly.texCoord0 = new Vector2(0, 0);
					baryCoord = MMath.GetBarycentricCoord2(baseTriUV0, baseTriUV1, baseTriUV2, baseClipPoly.uvSpaceVec0);
					baseClipPoly.worldVec0 = new Vector3(
						baryCoord.x * baseTriP0.x + 
						baryCoord.y * baseTriP1.x + 
						baryCoord.z * baseTriP2.x, 
						baryCoord.x * baseTriP0.y + 
						baryCoord.y * baseTriP1.y + 
						baryCoord.z * baseTriP2.y, 
						baryCoord.x * baseTriP0.z + 
						baryCoord.y * baseTriP1.z + 
						baryCoord.z * baseTriP2.z);
					
					baseClipPoly.uvSpaceVec1 = baseClipPoly.uvSpaceVec0 + Vector2.right * uvUnitPerStampPixelX;
					baseClipPoly.texCoord1 = new Vector2(1, 0);
					baryCoord = MMath.GetBarycentricCoord2(baseTriUV0, baseTriUV1, baseTriUV2, baseClipPoly.uvSpaceVec1);
					baseClipPoly.worldVec1 = new Vector3(
						baryCoord.x * baseTriP0.x + 
						baryCoord.y * baseTriP1.x + 
						baryCoord.z * baseTriP2.x, 
						baryCoord.x * baseTriP0.y + 
						baryCoord.y * baseTriP1.y + 
						baryCoord.z * baseTriP2.y, 
						baryCoord.x * baseTriP0.z + 
						baryCoord.y * baseTriP1.z + 
						baryCoord.z * baseTriP2.z);
					
					baseClipPoly.uvSpaceVec2 = baseClipPoly.uvSpaceVec1 + Vector2.down * uvUnitPerStampPixelY;
					baseClipPoly.texCoord2 = new Vector2(1, 1);
					baryCoord = MMath.GetBarycentricCoord2(baseTriUV0, baseTriUV1, baseTriUV2, baseClipPoly.uvSpaceVec2);
					baseClipPoly.worldVec2 = new Vector3(
						baryCoord.x * baseTriP0.x + 
						baryCoord.y * baseTriP1.x + 
						baryCoord.z * baseTriP2.x, 
						baryCoord.x * baseTriP0.y + 
						baryCoord.y * baseTriP1.y + 
						baryCoord.z * baseTriP2.y, 
						baryCoord.x * baseTriP0.z + 
						baryCoord.y * baseTriP1.z + 
						baryCoord.z * baseTriP2.z);
					
					baseClipPoly.uvSpaceVec3 = baseClipPoly.uvSpaceVec2 + Vector2.left * uvUnitPerStampPixelX;
					baseClipPoly.texCoord3 = new Vector2(0, 1);
					baryCoord = MMath.GetBarycentricCoord2(baseTriUV0, baseTriUV1, baseTriUV2, baseClipPoly.uvSpaceVec3);
					baseClipPoly.worldVec3 = new Vector3(
						baryCoord.x * baseTriP0.x + 
						baryCoord.y * baseTriP1.x + 
						baryCoord.z * baseTriP2.x, 
						baryCoord.x * baseTriP0.y + 
						baryCoord.y * baseTriP1.y + 
						baryCoord.z * baseTriP2.y, 
						baryCoord.x * baseTriP0.z + 
						baryCoord.y * baseTriP1.z + 
						baryCoord.z * baseTriP2.z);
				}
				else
				{
					// Get the forward for the mesh root
					Vector3 stampRight = (Vector3)tr.GetRow((int)RowIndex.Right);
					stampRight = bloodMapBlock.transform.InverseTransformDirection(stampRight);
					stampForward = bloodMapBlock.transform.InverseTransformDirection(stampForward);
					Vector3 aimPosition = bloodMapBlock.transform.InverseTransformPoint(hit.point);
					
					baseClipPoly.texCoord0 = new Vector2(0, 0);
					baseClipPoly.worldVec0 = aimPosition - stampRight * widthPerStampPixel * 0.5f + stampForward * heightPerStampPixel * 0.5f;
					baryCoord = MMath.GetBarycentricCoord3(baseTriP0, baseTriP1, baseTriP2, baseClipPoly.worldVec0);
					baseClipPoly.uvSpaceVec0 = new Vector2(
						baryCoord.x * baseTriUV0.x + 
						baryCoord.y * baseTriUV1.x + 
						baryCoord.z * baseTriUV2.x, 
						baryCoord.x * baseTriUV0.y + 
						baryCoord.y * baseTriUV1.y + 
						baryCoord.z * baseTriUV2.y);
					
					baseClipPoly.texCoord1 = new Vector2(1, 0);
					baseClipPoly.worldVec1 = baseClipPoly.worldVec0 + stampRight * widthPerStampPixel;
					baryCoord = MMath.GetBarycentricCoord3(baseTriP0, baseTriP1, baseTriP2, baseClipPoly.worldVec1);
					baseClipPoly.uvSpaceVec1 = new Vector2(
						baryCoord.x * baseTriUV0.x + 
						baryCoord.y * baseTriUV1.x + 
						baryCoord.z * baseTriUV2.x, 
						baryCoord.x * baseTriUV0.y + 
						baryCoord.y * baseTriUV1.y + 
						baryCoord.z * baseTriUV2.y);
					
					baseClipPoly.texCoord2 = new Vector2(1, 1);
					baseClipPoly.worldVec2 = baseClipPoly.worldVec1 - stampForward * heightPerStampPixel;
					baryCoord = MMath.GetBarycentricCoord3(baseTriP0, baseTriP1, baseTriP2, baseClipPoly.worldVec2);
					baseClipPoly.uvSpaceVec2 = new Vector2(
						baryCoord.x * baseTriUV0.x + 
						baryCoord.y * baseTriUV1.x + 
						baryCoord.z * baseTriUV2.x, 
						baryCoord.x * baseTriUV0.y + 
						baryCoord.y * baseTriUV1.y + 
						baryCoord.z * baseTriUV2.y);
					
					baseClipPoly.texCoord3 = new Vector2(0, 1);
					baseClipPoly.worldVec3 = baseClipPoly.worldVec2 - stampRight * widthPerStampPixel;
					baryCoord = MMath.GetBarycentricCoord3(baseTriP0, baseTriP1, baseTriP2, baseClipPoly.worldVec3);
					baseClipPoly.uvSpaceVec3 = new Vector2(
						baryCoord.x * baseTriUV0.x + 
						baryCoord.y * baseTriUV1.x + 
						baryCoord.z * baseTriUV2.x, 
						baryCoord.x * baseTriUV0.y + 
						baryCoord.y * baseTriUV1.y + 
						baryCoord.z * baseTriUV2.y);
				}
			}
			else
			{
				baseClipPoly = customBaseQuad;
				Vector3 p0 = baseTriP0;
				Vector3 p1 = baseTriP1;
				Vector3 p2 = baseTriP2;
				
				// Off mesh clipping call, we have to recalc based on that mesh's coordinates
				if(!mainStampToCrossMeshStampFrom)
				{
					p0 = bloodMapBlock.transform.TransformPoint(baseTriP0);
					p1 = bloodMapBlock.transform.TransformPoint(baseTriP1);
					p2 = bloodMapBlock.transform.TransformPoint(baseTriP2);
				}
				
				// Project the clip triangle onto the hit poly for better stamping behavior despite the transform possibly not lining up neatly, given in MESH-SPACE for the mesh we use as our 'main', and WORLD-SPACE if we off-mesh track
				Vector3 hitNormal = normalsPerTriangle[hit.triangleIndex];
				// The corners are flattened onto the hit triangle's plane so the barycentric-to-UV
				// conversion stays within that triangle's plane.
				baseClipPoly.worldVec0 -= Vector3.Dot(baseClipPoly.worldVec0 - p0, hitNormal) * hitNormal;
				baseClipPoly.worldVec1 -= Vector3.Dot(baseClipPoly.worldVec1 - p0, hitNormal) * hitNormal;
				baseClipPoly.worldVec2 -= Vector3.Dot(baseClipPoly.worldVec2 - p0, hitNormal) * hitNormal;
				baseClipPoly.worldVec3 -= Vector3.Dot(baseClipPoly.worldVec3 - p0, hitNormal) * hitNormal;
				
				baryCoord = MMath.GetBarycentricCoord3(p0, p1, p2, baseClipPoly.worldVec0);
				baseClipPoly.uvSpaceVec0 = new Vector2(
					baryCoord.x * baseTriUV0.x + 
					baryCoord.y * baseTriUV1.x + 
					baryCoord.z * baseTriUV2.x,
					baryCoord.x * baseTriUV0.y + 
					baryCoord.y * baseTriUV1.y + 
					baryCoord.z * baseTriUV2.y);
				
				baryCoord = MMath.GetBarycentricCoord3(p0, p1, p2, baseClipPoly.worldVec1);
				baseClipPoly.uvSpaceVec1 = new Vector2(
					baryCoord.x * baseTriUV0.x +
					baryCoord.y * baseTriUV1.x +
					baryCoord.z * baseTriUV2.x,
					baryCoord.x * baseTriUV0.y +
					baryCoord.y * baseTriUV1.y +
					baryCoord.z * baseTriUV2.y);
				
				baryCoord = MMath.GetBarycentricCoord3(p0, p1, p2, baseClipPoly.worldVec2);
				baseClipPoly.uvSpaceVec2 = new Vector2(
					baryCoord.x * baseTriUV0.x +
					baryCoord.y * baseTriUV1.x +
					baryCoord.z * baseTriUV2.x,
					baryCoord.x * baseTriUV0.y +
					baryCoord.y * baseTriUV1.y +
					baryCoord.z * baseTriUV2.y);
				
				baryCoord = MMath.GetBarycentricCoord3(p0, p1, p2, baseClipPoly.worldVec3);
				baseClipPoly.uvSpaceVec3 = new Vector2(
					baryCoord.x * baseTriUV0.x +
					baryCoord.y * baseTriUV1.x +
					baryCoord.z * baseTriUV2.x,
					baryCoord.x * baseTriUV0.y +
					baryCoord.y * baseTriUV1.y +
					baryCoord.z * baseTriUV2.y);
				
				// Convert back to mesh space for consistency sake (shared code assumes stamp data is from mesh object)
				if(!mainStampToCrossMeshStampFrom)
				{
					baseClipPoly.worldVec0 = bloodMapBlock.transform.InverseTransformPoint(baseClipPoly.worldVec0);
					baseClipPoly.worldVec1 = bloodMapBlock.transform.InverseTransformPoint(baseClipPoly.worldVec1);
					baseClipPoly.worldVec2 = bloodMapBlock.transform.InverseTransformPoint(baseClipPoly.worldVec2);
					baseClipPoly.worldVec3 = bloodMapBlock.transform.InverseTransformPoint(baseClipPoly.worldVec3);
				}
			}
			baseClipPoly.triToClipAgainst = hit.triangleIndex;
			
			// This is where the stamp hits the actual mesh surface
			trisToClipAgainst.Add(hit.triangleIndex);

			// Check to see if the stamp cut off to the collider it was stamped against or not, if we have canceled stamping and it's not cut, we can probably early-out
			bool anyHardClips = false;
			GatherTrisToClipAgainst(ref baseClipPoly, clippingPolys, trisToClipAgainst, bloodMapBlock, out anyHardClips, mainStampToCrossMeshStampFrom ? offMeshClipList : null);
			// The quick path needs the stamp to stay on this collider and be axis-aligned in UV. A
			// quad spanning several UV islands would smear across unrelated texture areas.
			if(!anyHardClips && !customQuad)
			{
				// Make sure the clip islands are all in the same uv space
				bool allClipPartsInTheSameUVIsland = true;
				int firstIslandCheckTri = trisToClipAgainst[0];
				UVIsland firstIsland = bloodMapBlock.GetUVIslandForTriangle(firstIslandCheckTri);
				for(int i = 1; i < trisToClipAgainst.Count; i++)
				{
					if(!firstIsland.ContainsTriangle(trisToClipAgainst[i]))
					{
						allClipPartsInTheSameUVIsland = false;
						break;
					}
				}

				// If the stamp clips against a single plane, use the basic rasterizer instead
				if(allClipPartsInTheSameUVIsland)
				{
					if(pixelType == BloodMapPixel.Blood && LevelBloodMapGenerator.Instance != null && bloodMap != null)
					{
						// blood floor drips currently handled in a seperate pass that can handle the varying UV distribution across the mesh
						if(DidHitWall(hit.normal))
						{
							//Get a vector2 of the hit location
							Vector2 localHit = hit.textureCoord2;
							//If the mesh is flipped in x, we need to readjust the uvs
							if(hit.collider.transform.root.localScale.x < 0)
							{
								Vector3 barynew = hit.barycentricCoordinate;
								localHit = baseTriUV0 * barynew.x + baseTriUV1 * barynew.z + baseTriUV2 * barynew.y;
							}
							
							SpawnDripsOnLineSpan(bloodMapBlock, bloodMap, bitmap, hit.triangleIndex, localHit, stampWidth, stampHeight);
						}
					}

					// The quick raster writes the bitmap straight at the quad's top-left UV and
					// ignores triangle bounds.
					RasterStampQuad(baseClipPoly.uvSpaceVec0, bitmap, hit.triangleIndex, bloodMapBlock, pixelType);
					return;
				}
			}

			// General flow goes like this:
			// if we clipped against triangles off our mesh (a hard clip) then we stamp ourself out to clip to that mesh instead,
			// which means that every stamp introduced outside our mesh from this clip gets stamped again until no clips occur,
			// at which point we will eventually end up back on our original collider where the main stamp was stamped against
			if(mainStampToCrossMeshStampFrom)
			{
				// Off-mesh pieces are stamped before this mesh is rastered. Each re-stamp uses the
				// second static list set, so this call's lists stay intact.
				for(int i = 0; i < offMeshClipList.Count; i++)
				{
					ClipPoly otherPoly = offMeshClipList[i];
					DrawStamp(ref tr, bitmap, null, pixelType, false, otherPoly);
				}
			}
			
			// If we are here we have gathered all the triangles we need to clip against and we in the list now
			// We cut the clip poly along each of those triangles & their links, if their links uv's overlap:
			// Foreach triangle we are clipping against, 
			// NOTE: we don't need the actual plane, for UVs we can just assume the polyshapes are lying on the same plane using 2d clipping against the edge in 2D
			// Iteration N, get the starting clip poly, the first time through it is a quad rect, then split up into many triangles once the poly is clipped against a surface
			
			// Gather all new triangles to raster against after the clipping occurs
			for(int i = 1; i < trisToClipAgainst.Count; i++)
			{
				int trisToClipVSIndex = trisToClipAgainst[i];
				Vector3 aVertex = verts[tris[trisToClipVSIndex * 3]];
				Vector3 bVertex = verts[tris[trisToClipVSIndex * 3 + 1]];
				Vector3 cVertex = verts[tris[trisToClipVSIndex * 3 + 2]];
				Vector2 auvCoord = uvs[tris[trisToClipVSIndex * 3]];
				Vector2 buvCoord = uvs[tris[trisToClipVSIndex * 3 + 1]];
				Vector2 cuvCoord = uvs[tris[trisToClipVSIndex * 3 + 2]];
				
				// Calculate new intersected points for this triangle
				Vector3 planePoint = aVertex;
				Vector3 planeNormal = normalsPerTriangle[trisToClipVSIndex];
				Vector3 baryPos0 = baseClipPoly.worldVec0 - 
					Vector3.Dot(baseClipPoly.worldVec0 - planePoint, planeNormal) * planeNormal;
				Vector3 baryPos1 = baseClipPoly.worldVec1 - 
					Vector3.Dot(baseClipPoly.worldVec1 - planePoint, planeNormal) * planeNormal;
				Vector3 baryPos2 = baseClipPoly.worldVec2 - 
					Vector3.Dot(baseClipPoly.worldVec2 - planePoint, planeNormal) * planeNormal;
				Vector3 baryPos3 = baseClipPoly.worldVec3 - 
					Vector3.Dot(baseClipPoly.worldVec3 - planePoint, planeNormal) * planeNormal;
				
				Vector3 baryCoord0 = MMath.GetBarycentricCoord3(aVertex, bVertex, cVertex, baryPos0);
				Vector2 newUV0 = new Vector2(
					baryCoord0.x * auvCoord.x + 
					baryCoord0.y * buvCoord.x + 
					baryCoord0.z * cuvCoord.x,
					baryCoord0.x * auvCoord.y + 
					baryCoord0.y * buvCoord.y + 
					baryCoord0.z * cuvCoord.y);
				
				Vector3 baryCoord1 = MMath.GetBarycentricCoord3(aVertex, bVertex, cVertex, baryPos1);
				Vector2 newUV1 = new Vector2(
					baryCoord1.x * auvCoord.x +
					baryCoord1.y * buvCoord.x +
					baryCoord1.z * cuvCoord.x,
					baryCoord1.x * auvCoord.y +
					baryCoord1.y * buvCoord.y +
					baryCoord1.z * cuvCoord.y);
				
				Vector3 baryCoord2 = MMath.GetBarycentricCoord3(aVertex, bVertex, cVertex, baryPos2);
				Vector2 newUV2 = new Vector2(
					baryCoord2.x * auvCoord.x +
					baryCoord2.y * buvCoord.x +
					baryCoord2.z * cuvCoord.x,
					baryCoord2.x * auvCoord.y +
					baryCoord2.y * buvCoord.y +
					baryCoord2.z * cuvCoord.y);


				Vector3 baryCoord3 = MMath.GetBarycentricCoord3(aVertex, bVertex, cVertex, baryPos3);
				Vector2 newUV3 = new Vector2(
					baryCoord3.x * auvCoord.x +
					baryCoord3.y * buvCoord.x +
					baryCoord3.z * cuvCoord.x,
					baryCoord3.x * auvCoord.y +
					baryCoord3.y * buvCoord.y +
					baryCoord3.z * cuvCoord.y);
				
				// The projected quad is split into the two triangles 0-1-2 and 0-2-3, each tagged
				// with the triangle it must be clipped to.
				ClipPoly tri1 = new ClipPoly(ClipPolyType.TRI);
				tri1.uvSpaceVec0 = newUV0;
				tri1.texCoord0 = baseClipPoly.texCoord0;
				tri1.uvSpaceVec1 = newUV1;
				tri1.texCoord1 = baseClipPoly.texCoord1;
				tri1.uvSpaceVec2 = newUV2;
				tri1.texCoord2 = baseClipPoly.texCoord2;
				tri1.triToClipAgainst = trisToClipVSIndex;
				
				ClipPoly tri2 = new ClipPoly(ClipPolyType.TRI);
				tri2.uvSpaceVec0 = newUV0;
				tri2.texCoord0 = baseClipPoly.texCoord0;
				tri2.uvSpaceVec1 = newUV2;
				tri2.texCoord1 = baseClipPoly.texCoord2;
				tri2.uvSpaceVec2 = newUV3;
				tri2.texCoord2 = baseClipPoly.texCoord3;
				tri2.triToClipAgainst = trisToClipVSIndex;

				clippingPolys.Add(tri1);
				clippingPolys.Add(tri2);
			}
			
			// add the base triangle
			ClipPoly baseTriQuad = new ClipPoly(ClipPolyType.TRI);
			baseTriQuad.uvSpaceVec0 = baseClipPoly.uvSpaceVec0;
			baseTriQuad.texCoord0 = baseClipPoly.texCoord0;
			baseTriQuad.uvSpaceVec1 = baseClipPoly.uvSpaceVec1;
			baseTriQuad.texCoord1 = baseClipPoly.texCoord1;
			baseTriQuad.uvSpaceVec2 = baseClipPoly.uvSpaceVec2;
			baseTriQuad.texCoord2 = baseClipPoly.texCoord2;
			baseTriQuad.triToClipAgainst = baseClipPoly.triToClipAgainst;
			
			ClipPoly baseTriQuad2 = new ClipPoly(ClipPolyType.TRI);
			baseTriQuad2.uvSpaceVec0 = baseClipPoly.uvSpaceVec0;
			baseTriQuad2.texCoord0 = baseClipPoly.texCoord0;
			baseTriQuad2.uvSpaceVec1 = baseClipPoly.uvSpaceVec2;
			baseTriQuad2.texCoord1 = baseClipPoly.texCoord2;
			baseTriQuad2.uvSpaceVec2 = baseClipPoly.uvSpaceVec3;
			baseTriQuad2.texCoord2 = baseClipPoly.texCoord3;
			baseTriQuad2.triToClipAgainst = baseClipPoly.triToClipAgainst;
			
			clippingPolys.Add(baseTriQuad);
			clippingPolys.Add(baseTriQuad2);
			
			
			ClipPolysIntoRasterTris(clippingPolys, rasterTris, bitmap, bloodMapBlock);

			for(int i = 0; i < rasterTris.Count; i++)
			{
				RasterTri tri = rasterTris[i];
				BloodMapTexture otherBloodMap = bloodMapBlock.GetBloodMapForTriangle(tri.triToRasterIn);
				if(otherBloodMap == null)
				{
					continue;
				}
				bool madeDrips = RasterStampTriSIMD(ref tri, bitmap, stampWidth, stampHeight, otherBloodMap.DataPtr, otherBloodMap.RealResolution, pixelType);

				// Dirty is only ever set here, never cleared, so an earlier change is not lost.
				otherBloodMap.Dirty = otherBloodMap.Dirty || madeDrips;

				if(bm_nativeTestAgainstManaged)
				{
					RasterStampTriMonoSIMD(tri, bitmap, bloodMapBlock, pixelType);
				}
			}

		}
	}

	static void ClipPolysIntoRasterTris(List<ClipPoly> clippingPolys, List<RasterTri> rasterTris, byte[,] bitmap, BloodMapUVHelper bloodMapBlock)
	{
		Vector2[] uvs = bloodMapBlock.UVs;
		int[] tris = bloodMapBlock.Triangles;

		// This is a work stack: clipped pieces are pushed back and clipped again against the
		// remaining edges. The clippedFromEdge flags keep an edge from being clipped twice, so the
		// loop ends.
		while(clippingPolys.Count > 0)
		{
			ClipPoly clippingPoly = clippingPolys[clippingPolys.Count - 1];
			clippingPolys.RemoveAt(clippingPolys.Count - 1);
			
			
			// We will split all these up into multiple planes to do the clipping against, doing repeated clipping calls for this clip shape in uv space
			Vector2 auvCoord = uvs[tris[clippingPoly.triToClipAgainst * 3]];
			Vector2 buvCoord = uvs[tris[clippingPoly.triToClipAgainst * 3 + 1]];
			Vector2 cuvCoord = uvs[tris[clippingPoly.triToClipAgainst * 3 + 2]];
			
			Vector2 baseTriCenter = (auvCoord + buvCoord + cuvCoord)/3;
			float pc = 0;
			bool anyClipOccured = false;
			bool treatAsTriangle = true;
			for(int i = 0; i <= 2; i++)
			{
				if((i == 0 && clippingPoly.clippedFromEdge0) || (i == 1 && clippingPoly.clippedFromEdge1) || (i == 2 && clippingPoly.clippedFromEdge2))
					continue;
				
				Vector2 v0 = Vector2.zero;
				Vector2 v1 = Vector2.zero;
				switch(i)
				{
				case 0:
					v0 = auvCoord;
					v1 = buvCoord;
					break;
				case 1:
					v0 = buvCoord;
					v1 = cuvCoord;
					break;
				case 2:
					v0 = cuvCoord;
					v1 = auvCoord;
					break;
				}
				
				Vector2 vertsMidPoint = (v0 + v1) * 0.5f;
				Vector2 dirFromAB = baseTriCenter - vertsMidPoint;
				Vector2 dirABOrthoNormalized = v1 - v0;
				pc = dirABOrthoNormalized.x;
				dirABOrthoNormalized.x = dirABOrthoNormalized.y;
				dirABOrthoNormalized.y = -pc;
				// The edge normal is flipped to point toward the triangle's centroid, so positive
				// distance means inside the UV triangle whatever the winding.
				dirABOrthoNormalized *= Mathf.Sign(Vector2.Dot(dirABOrthoNormalized, dirFromAB));
				
				dirABOrthoNormalized.Normalize();
				
				Vector2 placeHolderUV0 = clippingPoly.uvSpaceVec0;
				Vector2 placeHolderUV1 = clippingPoly.uvSpaceVec1;
				Vector2 placeHolderUV2 = clippingPoly.uvSpaceVec2;
				
				Vector2 splitPolyUV3 = clippingPoly.uvSpaceVec0;
				Vector2 splitPolyUV0 = clippingPoly.texCoord0;
				Vector2 splitPolyUV1 = clippingPoly.texCoord1;
				Vector2 splitPolyUV2 = clippingPoly.texCoord2;
				Vector2 splitPolyUV3_ = clippingPoly.texCoord0;
				
				int vertShift = 0;
				int newVertStatus = ClipTriangleAgainst2DPlaneWithUVs(vertsMidPoint, dirABOrthoNormalized, ref placeHolderUV0, ref placeHolderUV1, ref placeHolderUV2, out splitPolyUV3, ref splitPolyUV0, ref splitPolyUV1, ref splitPolyUV2, out splitPolyUV3_, out vertShift);
				// The piece lies fully outside this triangle's UV area, so it is discarded rather
				// than rastered.
				if(newVertStatus == 0)
				{
					// Then the clip poly ended up being out of this uv-shape
					treatAsTriangle = false;
					break;
				}
				else
				{
					TriLink link = bloodMapBlock.TriLinks[clippingPoly.triToClipAgainst];
					
					int linkEdgeIndex = link.GetEdge(i);
					
					if(newVertStatus == 3)
					{
						anyClipOccured = true;
						ClipPoly otherPoly = new ClipPoly(ClipPolyType.TRI);
						otherPoly.uvSpaceVec0 = placeHolderUV0;
						otherPoly.texCoord0 = splitPolyUV0;
						otherPoly.uvSpaceVec1 = placeHolderUV1;
						otherPoly.texCoord1 = splitPolyUV1;
						otherPoly.uvSpaceVec2 = placeHolderUV2;
						otherPoly.texCoord2 = splitPolyUV2;
						otherPoly.triToClipAgainst = clippingPoly.triToClipAgainst;
						otherPoly.clippedFromEdge0 = clippingPoly.clippedFromEdge0;
						otherPoly.clippedFromEdge1 = clippingPoly.clippedFromEdge1;
						otherPoly.clippedFromEdge2 = clippingPoly.clippedFromEdge2;
						
						switch(i)
						{
						case 0:
							otherPoly.clippedFromEdge0 = true;
							break;
						case 1:
							otherPoly.clippedFromEdge1 = true;
							break;
						case 2:
							otherPoly.clippedFromEdge2 = true;
							break;
						}
						
						clippingPolys.Add(otherPoly);
						// After a split, the new pieces go back on the stack and this piece is not
						// rastered itself.
						break;
					}
					else if(newVertStatus == 4)
					{
						anyClipOccured = true;
						ClipPoly otherPoly0 = new ClipPoly(ClipPolyType.TRI);
						otherPoly0.uvSpaceVec0 = placeHolderUV0;
						otherPoly0.texCoord0 = splitPolyUV0;
						otherPoly0.uvSpaceVec1 = placeHolderUV1;
						otherPoly0.texCoord1 = splitPolyUV1;
						otherPoly0.uvSpaceVec2 = placeHolderUV2;
						otherPoly0.texCoord2 = splitPolyUV2;
						otherPoly0.triToClipAgainst = clippingPoly.triToClipAgainst;
						otherPoly0.clippedFromEdge0 = clippingPoly.clippedFromEdge0;
						otherPoly0.clippedFromEdge1 = clippingPoly.clippedFromEdge1;
						otherPoly0.clippedFromEdge2 = clippingPoly.clippedFromEdge2;
						
						ClipPoly otherPoly1 = new ClipPoly(ClipPolyType.TRI);
						otherPoly1.uvSpaceVec0 = placeHolderUV0;
						otherPoly1.texCoord0 = splitPolyUV0;
						otherPoly1.uvSpaceVec1 = placeHolderUV2;
						otherPoly1.texCoord1 = splitPolyUV2;
						otherPoly1.uvSpaceVec2 = splitPolyUV3;
						otherPoly1.texCoord2 = splitPolyUV3_;
						otherPoly1.triToClipAgainst = clippingPoly.triToClipAgainst;
						otherPoly1.clippedFromEdge0 = clippingPoly.clippedFromEdge0;
						otherPoly1.clippedFromEdge1 = clippingPoly.clippedFromEdge1;
						otherPoly1.clippedFromEdge2 = clippingPoly.clippedFromEdge2;
						
						switch(i)
						{
						case 0:
							otherPoly0.clippedFromEdge0 = true;
							otherPoly1.clippedFromEdge0 = true;
							break;
						case 1:
							otherPoly0.clippedFromEdge1 = true;
							otherPoly1.clippedFromEdge1 = true;
							break;
						case 2:
							otherPoly0.clippedFromEdge2 = true;
							otherPoly1.clippedFromEdge2 = true;
							break;
						}
						clippingPolys.Add(otherPoly0);
						clippingPolys.Add(otherPoly1);
						break;
					}
				}
			}
			if(!anyClipOccured && treatAsTriangle)
			{
				RasterTri otherRasterTri = new RasterTri(clippingPoly, bitmap);
				// Zero-area triangles are dropped; the rasterizers scale by 1/doubleTriArea.
				if(otherRasterTri.doubleTriArea > 0)
					rasterTris.Add(otherRasterTri);
			}
		}
	}

	static int ClipTriangleAgainst2DPlaneWithUVs(Vector2 planePoint, Vector2 planeNormal, ref Vector2 v0, ref Vector2 v1, ref Vector2 v2, out Vector2 v3, ref Vector2 uv0, ref Vector2 uv1, ref Vector2 uv2, out Vector2 uv3, out int vertShift)
	{
		v3 = Vector2.zero;
		uv3 = Vector2.zero;
		vertShift = 0;
		// Find distance of each triangle vertex to the plane
		Vector2 planeToV0 = v0 - planePoint;
		Vector2 planeToV1 = v1 - planePoint;
		Vector2 planeToV2 = v2 - planePoint;
		
		float distanceToV0 = Vector2.Dot(planeToV0, planeNormal);
		float distanceToV1 = Vector2.Dot(planeToV1, planeNormal);
		float distanceToV2 = Vector2.Dot(planeToV2, planeNormal);
		
		// Handle the real no tri case
		float planarDistEpsilon = 0.000001f;
		// Return 0 means every vertex is at or behind the plane, so nothing is left. Return 1
		// means all vertices pass. Return 3 means one triangle results, and 4 means a quad
		// results, split by the caller.
		if(distanceToV0 < planarDistEpsilon && distanceToV1 < planarDistEpsilon && distanceToV2 < planarDistEpsilon)
		{
			return 0;
		}
		// Handle the full pass through case
		planarDistEpsilon = -0.0000001f;
		if(distanceToV0 >= planarDistEpsilon && distanceToV1 >= planarDistEpsilon && distanceToV2 >= planarDistEpsilon)
		{
			v3 = v0;
			return 1;
		}
		
		// Then we have to actually clip some geometry, generate new verts from dividing the tri
		
		bool v0in = distanceToV0 > 0;
		bool v1in = distanceToV1 > 0;
		bool v2in = distanceToV2 > 0;
		
		bool v2belowFullQuad = false;
		
		// Sample 1 vert is below, sample 2 verts are above
		if(v1in && !v0in)
		{
			v2belowFullQuad = v2in;
			v3 = planeToV0;
			v0 = planeToV1;
			v1 = planeToV2;
			v2 = v3;
			uv3 = uv0;
			uv0 = uv1;
			uv1 = uv2;
			uv2 = uv3;
			planarDistEpsilon = distanceToV0;
			distanceToV0 = distanceToV1;
			distanceToV1 = distanceToV2;
			distanceToV2 = planarDistEpsilon;
			vertShift = 1;
		}
		// Sample 2 verts are below, 1 vert is above
		else if(v2in && !v1in)
		{
			v2belowFullQuad = v0in;
			v3 = planeToV2;
			v2 = planeToV1;
			v1 = planeToV0;
			v0 = v3;
			uv3 = uv2;
			uv2 = uv1;
			uv1 = uv0;
			uv0 = uv3;
			planarDistEpsilon = distanceToV2;
			distanceToV2 = distanceToV1;
			distanceToV1 = distanceToV0;
			distanceToV0 = planarDistEpsilon;
			vertShift = -1;
		}
		else
		{
			v0 = planeToV0;
			v1 = planeToV1;
			v2 = planeToV2;
			v2belowFullQuad = v1in;
			vertShift = 0;
		}
		
		
		// Distances on either side of the plane have opposite signs, so the ratio lies in 0..1.
		// For example, d0 = 2 and d2 = -1 gives 2/3, two thirds of the way from v0 to v2.
		float ratio0 = distanceToV0 / (distanceToV0 - distanceToV2);
		v3 = Vector2.Lerp(v0, v2, ratio0);
		uv3 = Vector2.Lerp(uv0, uv2, ratio0);
		
		int vertsChanged = 0;
		if(v2belowFullQuad)
		{
			ratio0 = distanceToV1 / (distanceToV1 - distanceToV2);
			v2 = Vector2.Lerp(v1, v2, ratio0);
			uv2 = Vector2.Lerp(uv1, uv2, ratio0);
			vertsChanged = 4;
		}
		else
		{
			ratio0 = distanceToV0 / (distanceToV0 - distanceToV1);
			v1 = Vector2.Lerp(v0, v1, ratio0);
			uv1 = Vector2.Lerp(uv0, uv1, ratio0);
			// v2 is already where v3 should be but we need v3 to hold it before overwrite...
			v2 = v3;
			uv2 = uv3;
			v3 = v0;
			uv3 = uv0;
			vertsChanged = 3;
		}
		// The working vertices were shifted relative to planePoint, so they are moved back to
		// absolute UV space.
		v0 = v0 + planePoint;
		v1 = v1 + planePoint;
		v2 = v2 + planePoint;
		v3 = v3 + planePoint;
		
		return vertsChanged;
	}

	// by prepping/cutting off the actual mesh triangles and making them line up on UV's we can have objects overlap visually
	// without having us have a single bloodmap spanning the entire object, which is required to avoid seams because we have to always
	// make sure that the UV layout on the second UV channel consumes 100% of space and doesn't share space so we can avoid running out of resoluion
	// on the meshes
	static void GatherTrisToClipAgainst(ref ClipPoly baseClipPoly, List<ClipPoly> clippingPolys, List<int> clippingTris, BloodMapUVHelper bloodMapBlock, out bool anyHardClips, List<ClipPoly> offMeshClippingPolys = null)
	{
		anyHardClips = false;
		Vector3[] verts = bloodMapBlock.Vertices;
		Vector2[] uvs = bloodMapBlock.UVs;
		int[] tris = bloodMapBlock.Triangles;
		Vector3[] normalsPerTriangle = bloodMapBlock.NormalsPerTriangle;
		
		// First add the polygon that starts on the mesh we collided with... this is actually the important one we absolutely always stamp for sure
		clippingPolys.Add(baseClipPoly);
		
		// Then we start checking each one against the nearby triangles
		while(clippingPolys.Count > 0)
		{
			ClipPoly clippingPoly = clippingPolys[clippingPolys.Count - 1];
			clippingPolys.RemoveAt(clippingPolys.Count - 1);
			
			// Get the triangle we clipped against
			Vector3 aVertex = verts[tris[clippingPoly.triToClipAgainst * 3]];
			Vector3 bVertex = verts[tris[clippingPoly.triToClipAgainst * 3 + 1]];
			Vector3 cVertex = verts[tris[clippingPoly.triToClipAgainst * 3 + 2]];
			Vector3 clippedToNormal = normalsPerTriangle[clippingPoly.triToClipAgainst];
			
			// Find the TriLinks for this triangle
			TriLink link = bloodMapBlock.TriLinks[clippingPoly.triToClipAgainst];
			
			for(int linkEdgeIndex = 0; linkEdgeIndex <= 2; linkEdgeIndex++)
			{
				// First we skip edges that are already linked in, 
				// note: this check would be all that is needed if we didn't care about backside stamping
				// but we do so this must occur
				int triLink = link.GetEdge(linkEdgeIndex);
				// -1 marks an open edge with no linked triangle, which is where the mesh ends.
				if(triLink != -1)
				{
					// check if we have already stamped out onto this edge triangle during previous recursion and skip if so, else allow it to go forward and it will get stamped onto next pass
					bool linkAlreadyCovered = false;
					for(int i = 0; i < clippingTris.Count; i++)
					{
						if(clippingTris[i] == triLink)
						{
							linkAlreadyCovered = true;
							break;
						}
					}
					
					if(linkAlreadyCovered)
					{
						continue;
					}
				}
				
				
				if((linkEdgeIndex == 0 && clippingPoly.clippedFromEdge0)
				   || (linkEdgeIndex == 1 && clippingPoly.clippedFromEdge1)
				   || (linkEdgeIndex == 2 && clippingPoly.clippedFromEdge2))
					continue;
				
				
				Vector3 l0 = Vector3.zero;
				Vector3 l1 = Vector3.zero;
				switch(linkEdgeIndex)
				{
				case 0:
					l0 = aVertex;
					l1 = bVertex;
					break;
				case 1:
					l0 = bVertex;
					l1 = cVertex;
					break;
				case 2:
					l0 = cVertex;
					l1 = aVertex;
					break;
				}
				
				Vector3 baseTriCenter = (aVertex + bVertex + cVertex)/3f;
				Vector3 l0l1MidPoint = (l0 + l1) * 0.5f;
				Vector3 dirFromAToLink = baseTriCenter - l0l1MidPoint;
				
				// The cross product with the face normal gives an in-plane vector perpendicular to
				// the edge. It is signed toward the centroid, so a negative dot means the corner
				// lies past this edge.
				Vector3 dirToClipAlong = Vector3.Cross(l1 - l0, clippedToNormal).normalized;
				
				// Make sure the split normal lines up with the direction from clip
				dirToClipAlong = dirToClipAlong * Mathf.Sign(Vector3.Dot(dirToClipAlong, dirFromAToLink));
				
				// This is the tri we clipped against if we have no links on this edge
				Vector3 clipAgainstNormal = Vector3.up;
				
				// We have already projected the clippingPoly onto the surface in the caller so no need to do so again down here (the worldVec[0-3] vars)
				
				if(triLink == -1)
				{
					clipAgainstNormal = normalsPerTriangle[clippingPoly.triToClipAgainst];
				}
				else
				{
					clipAgainstNormal = normalsPerTriangle[triLink];
				}
				
				Vector3 quadSelfToCorner0 = clippingPoly.worldVec0 - l0;
				Vector3 quadSelfToCorner1 = clippingPoly.worldVec1 - l0;
				Vector3 quadSelfToCorner2 = clippingPoly.worldVec2 - l0;
				Vector3 quadSelfToCorner3 = clippingPoly.worldVec3 - l0;
				
				// Off-mesh ortho projection safety net test
				float halfDepth = bm_orthographicStampProjectionHalfDepth;
				float shortestDist0 = Vector3.Dot(quadSelfToCorner0, clipAgainstNormal);
				float shortestDist1 = Vector3.Dot(quadSelfToCorner1, clipAgainstNormal);
				float shortestDist2 = Vector3.Dot(quadSelfToCorner2, clipAgainstNormal);
				float shortestDist3 = Vector3.Dot(quadSelfToCorner3, clipAgainstNormal);
				// A corner more than halfDepth off the neighbour's plane is not treated as lying
				// on that surface, which limits stamps wrapping around sharp far-away geometry.
				bool stupidityCutoff0 = Mathf.Abs(shortestDist0) < halfDepth;
				bool stupidityCutoff1 = Mathf.Abs(shortestDist1) < halfDepth;
				bool stupidityCutoff2 = Mathf.Abs(shortestDist2) < halfDepth;
				bool stupidityCutoff3 = Mathf.Abs(shortestDist3) < halfDepth;
				
				// CutOffs with tolerance for miss test
				float z = -0.00001f;
				shortestDist0 = Vector3.Dot(quadSelfToCorner0, dirToClipAlong);
				shortestDist1 = Vector3.Dot(quadSelfToCorner1, dirToClipAlong);
				shortestDist2 = Vector3.Dot(quadSelfToCorner2, dirToClipAlong);
				shortestDist3 = Vector3.Dot(quadSelfToCorner3, dirToClipAlong);
				bool cutOccursAt0 = shortestDist0 < z;
				bool cutOccursAt1 = shortestDist1 < z;
				bool cutOccursAt2 = shortestDist2 < z;
				bool cutOccursAt3 = shortestDist3 < z;
				
				// True if any corner is cut off
				bool cutOccursOnAtLeastTwoCorners = cutOccursAt0 || cutOccursAt1 || cutOccursAt2 || cutOccursAt3;
				
				// Also test if all of them are above...
				bool wallInFront = (!cutOccursAt0 || stupidityCutoff0) 
					&& (!cutOccursAt1 || stupidityCutoff1) 
						&& (!cutOccursAt2 || stupidityCutoff2) 
							&& (!cutOccursAt3 || stupidityCutoff3);
				
				bool noneCutOff = cutOccursAt0 && cutOccursAt1 && cutOccursAt2 && cutOccursAt3;
				
				// Despite the names, noneCutOff is true when every corner lies past the edge; that
				// case, and the case where no corner does, are both skipped.
				if(!noneCutOff && cutOccursOnAtLeastTwoCorners && wallInFront)
				{
					// Only edges 0 and 1 re-queue this poly with the edge marked; edge 2 is the
					// last edge checked in the loop, so the poly is not pushed back.
					if(linkEdgeIndex < 2)
					{
						if(linkEdgeIndex == 0)
						{
							clippingPoly.clippedFromEdge0 = true;
						}
						else if(linkEdgeIndex == 1)
						{
							clippingPoly.clippedFromEdge1 = true;
						}
						clippingPolys.Add(clippingPoly);
					}
					
					
					// Store off mesh clips to stamp back onto surface
					if(triLink == -1)
					{
						anyHardClips = true;
						
						if(offMeshClippingPolys != null)
						{
							ClipPoly pushedOut = clippingPoly;
							pushedOut.triToClipAgainst = -1;
							
							// Here we use the mesh-space vertices to generate a ray for the quad to cast from so it can
							// be ortho projected to match the clipping surface, which it doesn't come in alignment with because it's the 
							// 'pushed out' one
							if(cutOccursAt0)
							{
								// The ray starts halfDepth above the surface, at the first corner
								// past the edge, and is cast back down through twice that depth so
								// it can hit the neighbouring collider.
								pushedOut.customRaycast.origin = bloodMapBlock.transform.TransformPoint(pushedOut.worldVec0 + clippedToNormal *bm_orthographicStampProjectionHalfDepth);
							}
							else if(cutOccursAt1)
							{
								pushedOut.customRaycast.origin = bloodMapBlock.transform.TransformPoint(pushedOut.worldVec1 + clippedToNormal *bm_orthographicStampProjectionHalfDepth);
							}
							else if(cutOccursAt2)
							{
								pushedOut.customRaycast.origin = bloodMapBlock.transform.TransformPoint(pushedOut.worldVec2 + clippedToNormal *bm_orthographicStampProjectionHalfDepth);
							}
							else if(cutOccursAt3)
							{
								pushedOut.customRaycast.origin = bloodMapBlock.transform.TransformPoint(pushedOut.worldVec3 + clippedToNormal *bm_orthographicStampProjectionHalfDepth);
							}
							
							// Then back all the way up along the direction such that the opposing hit collider should occur
							pushedOut.customRaycast.direction = bloodMapBlock.transform.TransformDirection(-clippedToNormal);
							pushedOut.customRaycastDepth = bm_orthographicStampProjectionHalfDepth * 2f;
							
							// And convert all the verts to WORLD-Space so we can finally feed this off to the caller, 
							// which assumes worldSpace vars come from the root-mesh where quad construction assumes them in MESH-SPACE
							pushedOut.worldVec0 = bloodMapBlock.transform.TransformPoint(pushedOut.worldVec0);
							pushedOut.worldVec1 = bloodMapBlock.transform.TransformPoint(pushedOut.worldVec1);
							pushedOut.worldVec2 = bloodMapBlock.transform.TransformPoint(pushedOut.worldVec2);
							pushedOut.worldVec3 = bloodMapBlock.transform.TransformPoint(pushedOut.worldVec3);

							

							// Push out the clip poly for cross-mesh raycasting
							offMeshClippingPolys.Add(pushedOut);
						}
					}
					else
					{
						// Add each off mesh corner to it's own brute force raycast
						if(bm_bruteForceOffMeshStampChecking && offMeshClippingPolys != null)
						{
							ClipPoly bruteForcePerCorner = clippingPoly;
							bruteForcePerCorner.triToClipAgainst = -1;
							bruteForcePerCorner.worldVec0 = bloodMapBlock.transform.TransformPoint(bruteForcePerCorner.worldVec0);
							bruteForcePerCorner.worldVec1 = bloodMapBlock.transform.TransformPoint(bruteForcePerCorner.worldVec1);
							bruteForcePerCorner.worldVec2 = bloodMapBlock.transform.TransformPoint(bruteForcePerCorner.worldVec2);
							bruteForcePerCorner.worldVec3 = bloodMapBlock.transform.TransformPoint(bruteForcePerCorner.worldVec3);
							bruteForcePerCorner.customRaycast.direction = bloodMapBlock.transform.TransformDirection(-clippedToNormal);
							bruteForcePerCorner.customRaycastDepth = bm_bruteForceOffMeshHalfDepthCheck * 2f;

							if(cutOccursAt0)
							{
								ClipPoly bruteForce = bruteForcePerCorner;
								bruteForce.customRaycast.origin = bruteForcePerCorner.worldVec0 - bruteForcePerCorner.customRaycast.direction * bm_bruteForceOffMeshHalfDepthCheck;
								offMeshClippingPolys.Add(bruteForce);
							}
							if(cutOccursAt1)
							{
								ClipPoly bruteForce = bruteForcePerCorner;
								bruteForce.customRaycast.origin = bruteForcePerCorner.worldVec1 - bruteForcePerCorner.customRaycast.direction * bm_bruteForceOffMeshHalfDepthCheck;
								offMeshClippingPolys.Add(bruteForce);
							}
							if(cutOccursAt2)
							{
								ClipPoly bruteForce = bruteForcePerCorner;
								bruteForce.customRaycast.origin = bruteForcePerCorner.worldVec2 - bruteForcePerCorner.customRaycast.direction * bm_bruteForceOffMeshHalfDepthCheck;
								offMeshClippingPolys.Add(bruteForce);
							}
							if(cutOccursAt3)
							{
								ClipPoly bruteForce = bruteForcePerCorner;
								bruteForce.customRaycast.origin = bruteForcePerCorner.worldVec3 - bruteForcePerCorner.customRaycast.direction * bm_bruteForceOffMeshHalfDepthCheck;
								offMeshClippingPolys.Add(bruteForce);
							}
						}
					

						clippingTris.Add(triLink);
						
						ClipPoly newClipPoly = new ClipPoly();
						newClipPoly.type = ClipPolyType.QUAD;
						newClipPoly.worldVec0 = clippingPoly.worldVec0;
						newClipPoly.worldVec1 = clippingPoly.worldVec1;
						newClipPoly.worldVec2 = clippingPoly.worldVec2;
						newClipPoly.worldVec3 = clippingPoly.worldVec3;
						newClipPoly.triToClipAgainst = triLink;
						// The neighbour's shared edge is marked as already clipped, so the stamp
						// isn't clipped back across the edge it came through.
						int otherEdge = link.GetOtherEdgeLink(linkEdgeIndex);
						switch(otherEdge)
						{
						case 0:
							newClipPoly.clippedFromEdge0 = true;
							break;
						case 1:
							newClipPoly.clippedFromEdge1 = true;
							break;
						case 2:
							newClipPoly.clippedFromEdge2 = true;
							break;
						}
						clippingPolys.Add(newClipPoly);
					}
				}
				
			}
		}
	}

	static void RasterStampQuad(Vector2 startingUV, byte[,] stamp, int initialTri, BloodMapUVHelper bloodMapBlock, BloodMapPixel pixelType)
	{
		BloodMapTexture bloodMap = bloodMapBlock.GetBloodMapForTriangle(initialTri);
		if(bloodMap == null)
		{
			return;
		}
		int stampWidth = stamp.GetLength(0) * 8; // Bitmap dimensions are stored as largeX * 8 and largeY so conversion must happen here, eg a 16x15 bitmap is 128x16
		int stampHeight = stamp.GetLength(1);
		
		// The stamp is drawn downward from the start row (y decreases) because UV v grows upward.
		int stampPixelX = (int)(startingUV.x * (_BloodMapResolution - 1));
		int stampPixelY = (int)(startingUV.y * (_BloodMapResolution - 1));
		
		for(int y = 0; y < stampHeight; y++)
		{
			for(int x = 0; x < stampWidth; x++)
			{
				bool bitFlipped = IsBitSet(stamp, x, y);
				
				if(bitFlipped)
				{
					bloodMap.SetPixel(stampPixelX + x, stampPixelY - y, pixelType);
				}
			}
		}
	}

	static void RasterStampTri(RasterTri rasterTri, byte[,] stamp, BloodMapUVHelper bloodMapBlock, BloodMapPixel pixelType)
	{
		if(rasterTri.doubleTriArea <= 0)
		{
			return;
		}
		
		BloodMapTexture bloodMap = bloodMapBlock.GetBloodMapForTriangle(rasterTri.triToRasterIn);
		if(bloodMap == null)
		{
			return;
		}
		

		float perAreaMultiplier = 1f/(float)rasterTri.doubleTriArea;
		
		int stampWidth = stamp.GetLength(0) * 8; // Bitmap dimensions are stored as largeX * 8 and largeY so conversion must happen here, eg a 16x15 bitmap is 128x16
		int stampHeight = stamp.GetLength(1);
		
		int x0 = Mathf.Min(Mathf.Min(rasterTri.uvPixelCoord0X, rasterTri.uvPixelCoord1X), rasterTri.uvPixelCoord2X);
		int y0 = Mathf.Min(Mathf.Min(rasterTri.uvPixelCoord0Y, rasterTri.uvPixelCoord1Y), rasterTri.uvPixelCoord2Y);
		int x1 = Mathf.Max(Mathf.Max(rasterTri.uvPixelCoord0X, rasterTri.uvPixelCoord1X), rasterTri.uvPixelCoord2X);
		int y1 = Mathf.Max(Mathf.Max(rasterTri.uvPixelCoord0Y, rasterTri.uvPixelCoord1Y), rasterTri.uvPixelCoord2Y);

		int A01 = rasterTri.uvPixelCoord0Y - rasterTri.uvPixelCoord1Y;
		int B01 = rasterTri.uvPixelCoord1X - rasterTri.uvPixelCoord0X;

		int A12 = rasterTri.uvPixelCoord1Y - rasterTri.uvPixelCoord2Y;
		int B12 = rasterTri.uvPixelCoord2X - rasterTri.uvPixelCoord1X;

		int A20 = rasterTri.uvPixelCoord2Y - rasterTri.uvPixelCoord0Y;
		int B20 = rasterTri.uvPixelCoord0X - rasterTri.uvPixelCoord2X;

		Vector4i xyp = new Vector4i(x0, y0, 1, 1);

		// Barycentric coordinates at minX/minY corner
		int w0_row = MMath.SignedTriangleArea2i(rasterTri.uvPixelCoord1X, rasterTri.uvPixelCoord1Y, rasterTri.uvPixelCoord2X, rasterTri.uvPixelCoord2Y, x0, y0);
		int w1_row = MMath.SignedTriangleArea2i(rasterTri.uvPixelCoord2X, rasterTri.uvPixelCoord2Y, rasterTri.uvPixelCoord0X, rasterTri.uvPixelCoord0Y, x0, y0);
		int w2_row = MMath.SignedTriangleArea2i(rasterTri.uvPixelCoord0X, rasterTri.uvPixelCoord0Y, rasterTri.uvPixelCoord1X, rasterTri.uvPixelCoord1Y, x0, y0);

		// Raster a quad
		for(int cy = y0; cy <= y1; cy++)
		{
			// A bias of 1 lets pixels lying exactly on a shared edge, or one unit outside it, pass
			// the sign test, so neighbouring triangles don't leave holes.
			int w0 = w0_row + bm_wBias;
			int w1 = w1_row + bm_wBias;
			int w2 = w2_row + bm_wBias;
			
			for(int cx = x0; cx <= x1; cx++)
			{
				// Check the sign bits
				if((w0 | w1 | w2) >= 0)
				{
					float w0f = w0 * perAreaMultiplier;
					float w1f = w1 * perAreaMultiplier;
					float w2f = w2 * perAreaMultiplier;

					// Barycentric weights that sum to doubleTriArea are normalized, then they
					// blend the vertex stamp coordinates into the stamp pixel to sample.
					int writeStampX = (int)(rasterTri.texCoord0X * w0f + rasterTri.texCoord1X * w1f + rasterTri.texCoord2X * w2f);
					int writeStampY = (int)(rasterTri.texCoord0Y * w0f + rasterTri.texCoord1Y * w1f + rasterTri.texCoord2Y * w2f);
					
					// Padding can push interpolated coordinates past the stamp edge, so they are
					// bounds-checked here.
					if(writeStampX >= 0 && writeStampX < stampWidth && writeStampY >= 0 && writeStampY < stampHeight)
					{
						bool bitFlipped = IsBitSet(stamp, writeStampX, writeStampY);
						if(bitFlipped)
						{
							bloodMap.SetPixel(cx, cy, pixelType);
						}
					}
				}

				// One step to the right
				w0 += A12;
				w1 += A20;
				w2 += A01;
			}
			
			// One row step
			w0_row += B12;
			w1_row += B20;
			w2_row += B01;
		}
	}

	// Managed SIMD rasterizer for reference
	// Important to verify the logic works or in case we decide to port to a non-NEON device we can compile on later
	static void RasterStampTriMonoSIMD(RasterTri rasterTri, byte[,] stamp, BloodMapUVHelper bloodMapBlock, BloodMapPixel pixelType)
	{
		if(rasterTri.doubleTriArea <= 0)
		{
			return;
		}
		
		BloodMapTexture bloodMap = bloodMapBlock.GetBloodMapForTriangle(rasterTri.triToRasterIn);
		if(bloodMap == null)
		{
			return;
		}
		
		
		float perAreaMultiplier = 1f/(float)rasterTri.doubleTriArea;
		Vector4f perAreaMultVector4f = new Vector4f(perAreaMultiplier);
		
		int stampWidth = stamp.GetLength(0) * 8; // Bitmap dimensions are stored as largeX * 8 and largeY so conversion must happen here, eg a 16x15 bitmap is 128x16
		int stampHeight = stamp.GetLength(1);

		Vector4f u0 = new Vector4f(rasterTri.texCoord0X);
		Vector4f u1 = new Vector4f(rasterTri.texCoord1X);
		Vector4f u2 = new Vector4f(rasterTri.texCoord2X);

		Vector4f v0 = new Vector4f(rasterTri.texCoord0Y);
		Vector4f v1 = new Vector4f(rasterTri.texCoord1Y);
		Vector4f v2 = new Vector4f(rasterTri.texCoord2Y);
		

		int x0 = rasterTri.minX;
		int y0 = rasterTri.minY;
		int x1 = rasterTri.maxX;
		int y1 = rasterTri.maxY;
		
		int A01 = rasterTri.uvPixelCoord0Y - rasterTri.uvPixelCoord1Y;
		int B01 = rasterTri.uvPixelCoord1X - rasterTri.uvPixelCoord0X;
		int C01 = rasterTri.uvPixelCoord0X * rasterTri.uvPixelCoord1Y - rasterTri.uvPixelCoord0Y * rasterTri.uvPixelCoord1X;
		
		
		int A12 = rasterTri.uvPixelCoord1Y - rasterTri.uvPixelCoord2Y;
		int B12 = rasterTri.uvPixelCoord2X - rasterTri.uvPixelCoord1X;
		int C12 = rasterTri.uvPixelCoord1X * rasterTri.uvPixelCoord2Y - rasterTri.uvPixelCoord1Y * rasterTri.uvPixelCoord2X;
		
		
		int A20 = rasterTri.uvPixelCoord2Y - rasterTri.uvPixelCoord0Y;
		int B20 = rasterTri.uvPixelCoord0X - rasterTri.uvPixelCoord2X;
		
		int C20 = rasterTri.uvPixelCoord2X * rasterTri.uvPixelCoord0Y - rasterTri.uvPixelCoord2Y * rasterTri.uvPixelCoord0X;
		
		Vector4f A01SIMD = 		new Vector4f(A01);
		Vector4f B01SIMD = 		new Vector4f(B01);
		Vector4f C01SIMD = 		new Vector4f(C01);
		
		Vector4f A12SIMD = 		new Vector4f(A12);
		Vector4f B12SIMD = 		new Vector4f(B12);
		Vector4f C12SIMD = 		new Vector4f(C12);
		
		Vector4f A20SIMD = 		new Vector4f(A20);
		Vector4f B20SIMD = 		new Vector4f(B20);
		Vector4f C20SIMD = 		new Vector4f(C20);
		
		Vector4i xyp = new Vector4i(x0, y0, 1, 1);
		// Lanes are laid out as a 2x2 pixel block, so each step covers two columns and two rows at
		// once.
		Vector4f xp = new Vector4f(x0) + new Vector4f(0, 1, 0, 1); // {x0, x0 + 1, x0, x0 + 1}
		Vector4f yp = new Vector4f(y0) + new Vector4f(0, 0, 1, 1); // {y0, y0, y0 + 1, y0 + 1}
		
		// Barycentric coordinates at minX/minY corner
		Vector4f w0_row = A12SIMD * xp + B12SIMD * yp + C12SIMD;
		Vector4f w1_row = A20SIMD * xp + B20SIMD * yp + C20SIMD;
		Vector4f w2_row = A01SIMD * xp + B01SIMD * yp + C01SIMD;
		
		Vector4f wBias = new Vector4f(bm_wBias);
		
		int xStep = 2;
		int yStep = 2;
		
		// The edge increments are doubled because the loops step two pixels per iteration in x and
		// y.
		Vector4f A01SIMD8 = 	new Vector4f(A01 * xStep);
		Vector4f B01SIMD8 = 	new Vector4f(B01 * yStep);

		Vector4f A12SIMD8 = 	new Vector4f(A12 * xStep);
		Vector4f B12SIMD8 = 	new Vector4f(B12 * yStep);

		Vector4f A20SIMD8 = 	new Vector4f(A20 * xStep);
		Vector4f B20SIMD8 = 	new Vector4f(B20 * yStep);
		
		for(int cy = y0; cy <= y1; cy += yStep)
		{
			Vector4f w0 = w0_row;
			Vector4f w1 = w1_row;
			Vector4f w2 = w2_row;
			
			for(int cx = x0; cx <= x1; cx += xStep)
			{
				// Check or'ed together sign bits to early out if all four are negative
				Vector4f mask = w0 | w1 | w2;
				// ExtractByteMask yields one bit per byte of the 16-byte vector; masking with
				// 0x8888 keeps only the top byte of each float lane, i.e. its sign byte. All four
				// set means every one of the 2x2 pixels is outside the triangle.
				int mask4 = ((Vector16b)mask).ExtractByteMask() & 0x8888;
				
				if(mask4 != 0x8888)
				{
					
					// w0..2 are the signed sub-tri areas summed for all subtris of cx, cy
					
					Vector4f perAreaMULTW0 = w0 * perAreaMultVector4f;
					Vector4f perAreaMULTW1 = w1 * perAreaMultVector4f;
					Vector4f perAreaMULTW2 = w2 * perAreaMultVector4f;
					
					Vector4f w0texCoords = perAreaMULTW0 * u0;
					Vector4f w1texCoords = perAreaMULTW1 * u1;
					Vector4f w2texCoords = perAreaMULTW2 * u2;
					
					Vector4f w0texCoordsV = perAreaMULTW0 * v0;
					Vector4f w1texCoordsV = perAreaMULTW1 * v1;
					Vector4f w2texCoordsV = perAreaMULTW2 * v2;
					
					Vector4f summedUVs = w0texCoords + w1texCoords + w2texCoords;
					Vector4f summedVUVs = w0texCoordsV + w1texCoordsV + w2texCoordsV;


					// This obfuscated mask computation does the fastest way we could find of turning our vector byte-mask into pixel-bit-space.
					mask4 = ~((mask4 & 8) >> 3 | (mask4 & 128) >> 5 | (mask4 & 2048) >> 7 | (mask4 & 32768) >> 9) & 0x55;
					bloodMap.SetPixels(cx, cy, pixelType, mask4 & 0x55);
				}
				// Increment next 2x2 W's
				w0 += A12SIMD8;
				w1 += A20SIMD8;
				w2 += A01SIMD8;
			}
			
			w0_row += B12SIMD8;
			w1_row += B20SIMD8;
			w2_row += B01SIMD8;
		}
	}
	
	private enum ClipPolyType
	{
		INVALID,
		TRI,
		QUAD
	}
	
	private struct ClipPoly
	{
		public ClipPolyType type;
		public Vector2 uvSpaceVec0;
		public Vector2 uvSpaceVec1;
		public Vector2 uvSpaceVec2;
		public Vector2 uvSpaceVec3;
		public Vector3 worldVec0;
		public Vector3 worldVec1;
		public Vector3 worldVec2;
		public Vector3 worldVec3;
		public Vector2 texCoord0;
		public Vector2 texCoord1;
		public Vector2 texCoord2;
		public Vector2 texCoord3;
		public int triToClipAgainst;
		public bool clippedFromEdge0;
		public bool clippedFromEdge1;
		public bool clippedFromEdge2;
		public Ray customRaycast;
		public float customRaycastDepth;
		
		public ClipPoly(ClipPolyType polyType)
		{
			type = polyType;
			uvSpaceVec0 = Vector2.zero;
			uvSpaceVec1 = Vector2.zero;
			uvSpaceVec2 = Vector2.zero;
			uvSpaceVec3 = Vector2.zero;
			worldVec0 = Vector3.zero;
			worldVec1 = Vector3.zero;
			worldVec2 = Vector3.zero;
			worldVec3 = Vector3.zero;
			texCoord0 = Vector2.zero;
			texCoord1 = Vector2.zero;
			texCoord2 = Vector2.zero;
			texCoord3 = Vector2.zero;
			triToClipAgainst = -1;
			clippedFromEdge0 = false;
			clippedFromEdge1 = false;
			clippedFromEdge2 = false;
			customRaycast = default(Ray);
			customRaycastDepth = -1f;
		}
	}
	
	/// <summary>
	/// The explicit layout is what the native RasterStampTriSIMD reads through the ref argument;
	/// field offsets must stay in step with the native side.
	/// </summary>
	[StructLayout (LayoutKind.Explicit, Size=16)]
	struct RasterTri
	{
		[FieldOffset(0)]
		public int uvPixelCoord0X;

		[FieldOffset(4)]
		public int uvPixelCoord0Y;

		[FieldOffset(8)]
		public int uvPixelCoord1X;

		[FieldOffset(12)]
		public int uvPixelCoord1Y;
		
		[FieldOffset(16)]
		public int uvPixelCoord2X;
		
		[FieldOffset(20)]
		public int uvPixelCoord2Y;
		
		[FieldOffset(24)]
		public float texCoord0X;

		[FieldOffset(28)]
		public float texCoord0Y;

		[FieldOffset(32)]
		public float texCoord1X;

		[FieldOffset(36)]
		public float texCoord1Y;
		
		[FieldOffset(40)]
		public float texCoord2X;
		
		[FieldOffset(44)]
		public float texCoord2Y;
		
		[FieldOffset(48)]
		public int minX;

		[FieldOffset(52)]
		public int minY;

		[FieldOffset(56)]
		public int maxX;

		[FieldOffset(60)]
		public int maxY;

		[FieldOffset(64)]
		public int doubleTriArea;
		
		[FieldOffset(68)]
		public int triToRasterIn;

		public RasterTri(ClipPoly clipPoly, byte[,] bitmapTex)
		{
			int bitmapWidth = bitmapTex.GetLength(0) * 8; // Bitmap dimensions are stored as largeX * 8 and largeY so conversion must happen here, eg a 16x15 bitmap is 128x16
			int bitmapHeight = bitmapTex.GetLength(1);
			
			// UV 1.0 maps to pixel 2047, not 2048, so the last column stays inside the map.
			Vector2 uv0 = clipPoly.uvSpaceVec0 * (_BloodMapResolution - 1);
			Vector2 uv1 = clipPoly.uvSpaceVec1 * (_BloodMapResolution - 1);
			Vector2 uv2 = clipPoly.uvSpaceVec2 * (_BloodMapResolution - 1);

			Vector2 tex0 = new Vector2(clipPoly.texCoord0.x * (bitmapWidth - 1f), clipPoly.texCoord0.y * (bitmapHeight - 1f));
			Vector2 tex1 = new Vector2(clipPoly.texCoord1.x * (bitmapWidth - 1f), clipPoly.texCoord1.y * (bitmapHeight - 1f));
			Vector2 tex2 = new Vector2(clipPoly.texCoord2.x * (bitmapWidth - 1f), clipPoly.texCoord2.y * (bitmapHeight - 1f));

			Vector2 averageUV = (uv0 + uv1 + uv2)/3;
			Vector2 paddedUV0 = uv0;
			Vector2 paddedUV1 = uv1;
			Vector2 paddedUV2 = uv2;
			
			// Basic integer rasterization, taking into account ordered vertex pixel lists
			
			// Expand triangle appropriately
			int triPadding = bm_triExpansionPixelOffset;
			// Each corner is pushed one padding step away from the centroid, rounded outward, and
			// clamped to the map, so adjacent clipped triangles overlap instead of leaving seam
			// gaps. The stamp coordinates are then re-derived at the padded corners, so the image
			// stays aligned.
			Vector2 placeholderUV = uv0;
			if(placeholderUV.x < averageUV.x)
				placeholderUV.x = Mathf.Clamp(Mathf.Floor(placeholderUV.x) - triPadding, 0, _BloodMapResolution - 1);
			else
				placeholderUV.x = Mathf.Clamp(Mathf.Ceil(placeholderUV.x) + triPadding, 0, _BloodMapResolution - 1);
			
			if(placeholderUV.y < averageUV.y)
				placeholderUV.y = Mathf.Clamp(Mathf.Floor(placeholderUV.y) - triPadding, 0, _BloodMapResolution - 1);
			else
				placeholderUV.y = Mathf.Clamp(Mathf.Ceil(placeholderUV.y) + triPadding, 0, _BloodMapResolution - 1);
			paddedUV0 = placeholderUV;
			
			placeholderUV = uv1;
			if(placeholderUV.x < averageUV.x)
				placeholderUV.x = Mathf.Clamp(Mathf.Floor(placeholderUV.x) - triPadding, 0, _BloodMapResolution - 1);
			else
				placeholderUV.x = Mathf.Clamp(Mathf.Ceil(placeholderUV.x) + triPadding, 0, _BloodMapResolution - 1);
			
			if(placeholderUV.y < averageUV.y)
				placeholderUV.y = Mathf.Clamp(Mathf.Floor(placeholderUV.y) - triPadding, 0, _BloodMapResolution - 1);
			else
				placeholderUV.y = Mathf.Clamp(Mathf.Ceil(placeholderUV.y) + triPadding, 0, _BloodMapResolution - 1);
			paddedUV1 = placeholderUV;
			
			
			placeholderUV = uv2;
			if(placeholderUV.x < averageUV.x)
				placeholderUV.x = Mathf.Clamp(Mathf.Floor(placeholderUV.x) - triPadding, 0, _BloodMapResolution - 1);
			else
				placeholderUV.x = Mathf.Clamp(Mathf.Ceil(placeholderUV.x) + triPadding, 0, _BloodMapResolution - 1);
			
			if(placeholderUV.y < averageUV.y)
				placeholderUV.y = Mathf.Clamp(Mathf.Floor(placeholderUV.y) - triPadding, 0, _BloodMapResolution - 1);
			else
				placeholderUV.y = Mathf.Clamp(Mathf.Ceil(placeholderUV.y) + triPadding, 0, _BloodMapResolution - 1);
			paddedUV2 = placeholderUV;

			// Scale tex uv's to image coords
			Vector3 baryUv = MMath.GetBarycentricCoord2(uv0, uv1, uv2, paddedUV0);
			Vector2 texUv0 = MMath.GetPointFromBarycentricCoordinates(tex0, tex1, tex2, baryUv);
			
			baryUv = MMath.GetBarycentricCoord2(uv0, uv1, uv2, paddedUV1);
			Vector2 texUv1 = MMath.GetPointFromBarycentricCoordinates(tex0, tex1, tex2, baryUv);
			
			baryUv = MMath.GetBarycentricCoord2(uv0, uv1, uv2, paddedUV2);
			Vector2 texUv2 = MMath.GetPointFromBarycentricCoordinates(tex0, tex1, tex2, baryUv);

			this.uvPixelCoord0X = Mathf.RoundToInt(paddedUV0.x);
			this.uvPixelCoord0Y = Mathf.RoundToInt(paddedUV0.y);
			this.uvPixelCoord1X = Mathf.RoundToInt(paddedUV1.x);
			this.uvPixelCoord1Y = Mathf.RoundToInt(paddedUV1.y);
			this.uvPixelCoord2X = Mathf.RoundToInt(paddedUV2.x);
			this.uvPixelCoord2Y = Mathf.RoundToInt(paddedUV2.y);

			this.texCoord0X = Mathf.RoundToInt(texUv0.x);
			this.texCoord0Y = Mathf.RoundToInt(texUv0.y);
			this.texCoord1X = Mathf.RoundToInt(texUv1.x);
			this.texCoord1Y = Mathf.RoundToInt(texUv1.y);
			this.texCoord2X = Mathf.RoundToInt(texUv2.x);
			this.texCoord2Y = Mathf.RoundToInt(texUv2.y);
			this.triToRasterIn = clipPoly.triToClipAgainst;

			this.doubleTriArea = MMath.SignedTriangleArea2i(this.uvPixelCoord0X, this.uvPixelCoord0Y, this.uvPixelCoord1X, this.uvPixelCoord1Y, this.uvPixelCoord2X, this.uvPixelCoord2Y);
			// A negative area means clockwise winding. Swapping vertices 1 and 2, together with
			// their stamp coordinates, makes the area positive so the rasterizers' "all edge
			// functions >= 0" inside test holds.
			if(this.doubleTriArea < 0)
			{
				int placeHolder0iUv = this.uvPixelCoord1X;
				int placeHolder1iUv = this.uvPixelCoord1Y;
				this.uvPixelCoord1X = this.uvPixelCoord2X;
				this.uvPixelCoord1Y = this.uvPixelCoord2Y;
				this.uvPixelCoord2X = placeHolder0iUv;
				this.uvPixelCoord2Y = placeHolder1iUv;
				

				float placeHolder0fUv = this.texCoord1X;
				float placeHolder1fUv = this.texCoord1Y;
				this.texCoord1X = this.texCoord2X;
				this.texCoord1Y = this.texCoord2Y;
				this.texCoord2X = placeHolder0fUv;
				this.texCoord2Y = placeHolder1fUv;
				this.doubleTriArea = -this.doubleTriArea;
			}
			
			this.minX = Mathf.Min(Mathf.Min(this.uvPixelCoord0X, this.uvPixelCoord1X), this.uvPixelCoord2X);
			this.minY = Mathf.Min(Mathf.Min(this.uvPixelCoord0Y, this.uvPixelCoord1Y), this.uvPixelCoord2Y);
			this.maxX = Mathf.Max(Mathf.Max(this.uvPixelCoord0X, this.uvPixelCoord1X), this.uvPixelCoord2X);
			this.maxY = Mathf.Max(Mathf.Max(this.uvPixelCoord0Y, this.uvPixelCoord1Y), this.uvPixelCoord2Y);
			// The SIMD loop walks 2x2 blocks, so the start is forced to an even pixel; the
			// bounding box may then include one extra column or row, which the edge tests reject.
			if(this.minX % 2 > 0)
			{
				this.minX--;
			}
			if(this.minY % 2 > 0)
			{
				this.minY--;
			}
		}
	}


	// Legacy behavior
	static void DEPRECATED_Draw_Image(ref Matrix4x4 tr, byte[,] bitmap, BloodMapUVHelper bloodMapBlock, BloodMapPixel pixelType)
	{
		Vector3 surfaceNormal = (Vector3)tr.GetRow((int)RowIndex.Forward);
		Vector3 position = (Vector3)tr.GetRow((int)RowIndex.Position);
		Ray ray = new Ray(position, surfaceNormal);
		RaycastHit hit;
		if(Physics.Raycast(ray, out hit, 20f, _BloodCollisionMask))
		{
			BloodMapUVHelper helper = hit.collider.GetComponent<BloodMapUVHelper>();
			if(helper != null)
			{
				Vector2 hitCoord = hit.textureCoord2;
				
				int bWidth = (bitmap.GetLength(0)*8);
				int bHeight = (bitmap.GetLength(1));
				
				BloodMapTexture texture = helper.GetBloodMapForTriangle(hit.triangleIndex);
				if(texture == null)
				{
					return;
				}
				if(pixelType == BloodMapPixel.Blood)
				{

					// FIRST SPAWN DRIPS (separate from drawing the splat and can skip lots of splat math this way):
					// if the hit surface is vertical, spawn drips there, if the surface is horizontal spawn drips there instead
					if(DidHitWall(hit.normal))
					{
						SpawnDripsOnLineSpan(helper, texture, bitmap, hit.triangleIndex, hit.textureCoord2, bWidth, bHeight);
					}
					else if(LevelBloodMapGenerator.Instance != null && MMath.VectorApproximately(hit.normal, Vector3.down) && texture.GetPixel(hitCoord) != BloodMapPixel.Blood)
					{
						// if the bloodmap has not yet been enabled, spawn ceiling drips
						LevelBloodMapGenerator.Instance.AttemptSpawnCeilingDrip(hit.point);
					}
				}
				
				
				// we need a pixel resolution when not using parallax maps
				float pixelRes = 1f/(texture.Resolution);
				
				hitCoord.x -= pixelRes * (bWidth / 2);
				hitCoord.y -= pixelRes * (bHeight / 2);
				
				for(int y = 0; y < bHeight; y++)
				{
					for(int x = 0; x < bWidth; x++)
					{
						if(IsBitSet(bitmap, x, y))
						{
							
							float xx =  x * pixelRes;
							float yy = y * pixelRes;
							Vector2 pixelPos = new Vector2(hitCoord.x + xx, hitCoord.y + yy);
							texture.SetPixel(pixelPos, pixelType);
						}
					}
				}
			}
		}	
	}
	
	public static bool LineIntersectionPoint(Vector2 ps1, Vector2 pe1, Vector2 ps2, Vector2 pe2, out Vector2 intersection)
	{
		// Get A,B,C of first line - points : ps1 to pe1
		intersection = Vector2.zero;
		float A1 = pe1.y-ps1.y;
		float B1 = ps1.x-pe1.x;
		float C1 = A1*ps1.x+B1*ps1.y;
		
		// Get A,B,C of second line - points : ps2 to pe2
		float A2 = pe2.y-ps2.y;
		float B2 = ps2.x-pe2.x;
		float C2 = A2*ps2.x+B2*ps2.y;
		
		// Get delta and check if the lines are parallel
		float delta = A1*B2 - A2*B1;
		if(Mathf.Approximately(delta, 0f)) return false;
		
		// now return the Vector2 intersection point
		intersection.x = (B2*C1 - B1*C2)/delta;
		intersection.y = (A1*C2 - A2*C1)/delta;
		
		return true;
	}
	
	public static bool LineIntersectionTest2D(Vector2 p0b, Vector2 p0e, Vector2 p1b, Vector2 p1e, out Vector2 intersectionPoint)
	{
		// http://www.java-gaming.org/index.php?topic=22590.0
		float x01 = p0e.x - p0b.x;
		float y01 = p0e.y - p0b.y;
		
		float ox_oy = p1e.x - p1b.x;
		float ow_oh = p1e.y - p1b.y;
		
		float det = -ox_oy*y01 + x01*ow_oh;
		if( System.Math.Abs(det) < 0.00001f) {
			intersectionPoint = Vector2.zero;
			return false;
		}
		det = 1.0f/det;
		
		float s = (-y01 * (p0b.x - p1b.x) + x01 * (p0b.y - p1b.y))* det;
		float t = ( ox_oy * (p0b.y - p1b.y) - ow_oh * (p0b.x - p1b.x)) * det;
		
		if( s >= 0.000f && s <= 1.0f && t >= 0.000f && t <= 1.0f ) {
			intersectionPoint.x = p0b.x + t * x01;
			intersectionPoint.y = p0b.y + t * y01;
			return true;
		}
		
		intersectionPoint = Vector2.zero;
		return false;
	}
	
	public static bool GetBarycentricCoordinate2(Vector2 point, Vector2 a, Vector2 b, Vector2 c, out Vector3 baryCoords)
	{
		//http://answers.unity3d.com/questions/383804/calculate-uv-coordinates-of-3d-point-on-plane-of-m.html
		Vector2 v0 = b - a;
		Vector2 v1 = c - a;
		Vector2 v2 = point - a;
		
		float d00 = Vector2.Dot(v0, v0);
		float d01 = Vector2.Dot(v0, v1);
		float d11 = Vector2.Dot(v1, v1);
		float d20 = Vector2.Dot(v2, v0);
		float d21 = Vector2.Dot(v2, v1);
		float invDenom = d00 * d11 - d01 * d01;
		baryCoords.y = (d11 * d20 - d01 * d21) / invDenom;
		baryCoords.z = (d00 * d21 - d01 * d20) / invDenom;
		baryCoords.x = 1.0f - baryCoords.y - baryCoords.z;
		
		// Points exactly on an edge return false. A degenerate triangle divides by zero.
		return baryCoords.x > 0f && baryCoords.y > 0f && baryCoords.z > 0f;
	}
	
	public static Vector2 GetClosestPointOnLineSegment(Vector2 A, Vector2 B, Vector2 P)
	{
		Vector2 AP = P - A;       //Vector from A to P   
		Vector2 AB = B - A;       //Vector from A to B 
		
		float magSqareAB = AB.sqrMagnitude;   //Magnitude of AB vector (it's length squared)     
		float AP_dot_AB = Vector2.Dot(AP, AB);  //The DOT product of a_to_p and a_to_b     
		
		float distance = AP_dot_AB / magSqareAB;  //The normalized "distance" from a to your closest point  
		if (distance < 0) return A;
		if (distance > 1) return B;
		return A + AB * distance;
	}
	
	private static void SpawnDripsOnLineSpan(BloodMapUVHelper helper, BloodMapTexture bloodMap, byte[,] stamp, int tri, Vector2 uvPos, int pixelWidth, int pixelHeight)
	{
		if(LevelBloodMapGenerator.Instance == null)
		{
			return;
		}
		
		float resolution = 1f / (bloodMap.Resolution);
		Vector2 maxLeft = Vector2.zero;
		Vector2 maxRight = Vector2.zero;
		Vector2 start = uvPos + Vector2.left * resolution * (pixelWidth * 0.5f);
		maxLeft = GetMaximumExtentOnTriangle_r(helper, tri, uvPos, Vector2.left, resolution * (pixelWidth * 0.5f), resolution);
		Vector2 end = uvPos + Vector2.right * resolution * (pixelWidth * 0.5f);
		maxRight = GetMaximumExtentOnTriangle_r(helper, tri, uvPos, Vector2.right, resolution * (pixelWidth * 0.5f), resolution);
		
		// first index the triangle's verts to see if it intersects the two ranges or not
		if(tri < 0)
		{
			return;
		}
		Vector2 p0 = helper.UVs[helper.Triangles[tri * 3]];
		Vector2 p1 = helper.UVs[helper.Triangles[tri * 3 + 1]];
		Vector2 p2 = helper.UVs[helper.Triangles[tri * 3 + 2]];
		
		// okay now we have the range, we are going to index the points along the line from maxRight.x to maxLeft.x
		// we will check for the most part if the spans are still on the same triangle, but we will need to 
		// double check as well because of the rotation of textures and layout of the uv's in general on these meshes
		int startX = Mathf.RoundToInt((maxRight.x - maxLeft.x) / resolution);
		int endX = Mathf.RoundToInt((maxLeft.x - start.x) / resolution);
		for(int x = endX; x < startX; x+=LevelBloodMapGenerator.Instance.GetWallDripTexelSpread())
		{
			if(!IsBitSet(stamp, x, pixelHeight/2))
				continue;
			
			int newTri = tri;
			
			Vector2 v = maxLeft + Vector2.right * resolution * ((float)x);
			Vector3 baryCoords = Vector3.zero;
			// A sample that leaves the hit triangle is assigned to whichever linked neighbour
			// contains it. If none does, the original triangle is kept.
			if(!GetBarycentricCoordinate2(v, p0, p1, p2, out baryCoords))
			{
				// Then check the linked triangles, this is necessary because there will be perspective changes
				// across the surfaces that would otherwise deny spans reaching the last pixel of the triangle
				TriLink links = helper.TriLinks[tri];
				if(links.Edge0 != -1)
				{
					Vector2 p3 = helper.UVs[helper.Triangles[links.Edge0 * 3]];
					Vector2 p4 = helper.UVs[helper.Triangles[links.Edge0 * 3 + 1]];
					Vector2 p5 = helper.UVs[helper.Triangles[links.Edge0 * 3 + 2]];
					if(GetBarycentricCoordinate2(v, p3, p4, p5, out baryCoords))
					{
						newTri = links.Edge0;
					}
				}
				if(newTri == tri && links.Edge1 != -1)
				{
					Vector2 p3 = helper.UVs[helper.Triangles[links.Edge1 * 3]];
					Vector2 p4 = helper.UVs[helper.Triangles[links.Edge1 * 3 + 1]];
					Vector2 p5 = helper.UVs[helper.Triangles[links.Edge1 * 3 + 2]];
					if(GetBarycentricCoordinate2(v, p3, p4, p5, out baryCoords))
					{
						newTri = links.Edge1;
					}
				}
				if(newTri == tri && links.Edge2 != -1)
				{
					Vector2 p3 = helper.UVs[helper.Triangles[links.Edge2 * 3]];
					Vector2 p4 = helper.UVs[helper.Triangles[links.Edge2 * 3 + 1]];
					Vector2 p5 = helper.UVs[helper.Triangles[links.Edge2 * 3 + 2]];
					if(GetBarycentricCoordinate2(v, p3, p4, p5, out baryCoords))
					{
						newTri = links.Edge2;
					}
				}
			}
			
			
			LevelBloodMapGenerator.Instance.AttemptSpawnWallDrip(helper, bloodMap, pixelHeight, newTri, v);
		}
		
	}
	
	private static bool IsValidLinkingTriangle(BloodMapUVHelper helper, int tri, int linkingTri)
	{
		return helper.GetUVIslandForTriangle(tri).ContainsTriangle(linkingTri);
	}
	
	private static Vector2 GetMaximumExtentOnTriangle_r(BloodMapUVHelper helper, int tri, Vector2 startingPosition, Vector2 direction, float magnitude, float pixelSize, int recursionDepth = 0)
	{
		// Invalid triangle indices return zero rather than throwing.
		if(helper.Triangles.Length > tri * 3 && tri >= 0)
		{
			if(helper.UVs.Length < helper.Triangles[tri * 3])
			{
				return Vector2.zero;
			}
		}
		else
		{
			return Vector2.zero;
		}
		Vector2 p0 = helper.UVs[helper.Triangles[tri * 3]];
		Vector2 p1 = helper.UVs[helper.Triangles[tri * 3 + 1]];
		Vector2 p2 = helper.UVs[helper.Triangles[tri * 3 + 2]];
		
		Vector2 outputPoint = Vector2.zero;
		Vector2 rayEnd = direction * magnitude;
		
		// The triangle walk is capped at ten steps; past that, the current start point is
		// returned.
		if(recursionDepth > 10)
		{
			Debug.LogWarning("possible stack overflow avoided on " + helper + ", root " + helper.transform.root.gameObject, helper);
			return startingPosition;
		}
		
		if(LineIntersectionTest2D(startingPosition, startingPosition + rayEnd, p0, p1, out outputPoint))
		{
			int nextTri = helper.TriLinks[tri].Edge0;
			if(nextTri != -1 && IsValidLinkingTriangle(helper, tri, nextTri))
			{
				// Stepping one pixel past the crossing puts the start point inside the neighbour,
				// so the next test does not hit the same shared edge again.
				Vector2 pointIn = outputPoint + (direction * pixelSize);
				float newMagnitude = magnitude - (Vector2.Distance(startingPosition, pointIn));
				return GetMaximumExtentOnTriangle_r(helper, nextTri, pointIn, direction, newMagnitude, pixelSize, ++recursionDepth);
			}
			else
			{
				return outputPoint;
			}
		}
		if(LineIntersectionTest2D(startingPosition, startingPosition + rayEnd, p1, p2, out outputPoint))
		{
			int nextTri = helper.TriLinks[tri].Edge1;
			
			if(nextTri != -1 && IsValidLinkingTriangle(helper, tri, nextTri))
			{
				Vector2 pointIn = outputPoint + (direction * pixelSize);
				float newMagnitude = magnitude - (Vector2.Distance(startingPosition, pointIn));
				return GetMaximumExtentOnTriangle_r(helper, nextTri, pointIn, direction, newMagnitude, pixelSize, ++recursionDepth);
			}
			else
			{
				
				return outputPoint;
			}
		}
		if(LineIntersectionTest2D(startingPosition, startingPosition + rayEnd, p2, p0, out outputPoint))
		{
			int nextTri = helper.TriLinks[tri].Edge2;
			
			if(nextTri != -1 && IsValidLinkingTriangle(helper, tri, nextTri))
			{
				Vector2 pointIn = outputPoint + (direction * pixelSize);
				float newMagnitude = magnitude - (Vector2.Distance(startingPosition, pointIn));
				return GetMaximumExtentOnTriangle_r(helper, nextTri, pointIn, direction, newMagnitude, pixelSize, ++recursionDepth);
			}
			else
			{
				return outputPoint;
			}
		}
		return startingPosition + rayEnd;
	}
	
	public static bool DidHitWall(Vector3 hitNormal)
	{
		//no ceiling bleeding
		if(MMath.VectorApproximately(hitNormal, Vector3.up) || MMath.VectorApproximately(hitNormal, Vector3.down))
		{
			return false;
		}
		
		// determines whether the dot product is close enough to zero, returns true if abs(dpnorm) < WallAngleLimit
		float dpnorm = Mathf.Abs(Vector3.Dot(hitNormal, Vector3.up));
		return dpnorm < BloodMapUtil.WALL_ANGLE_LIMIT;
	}
	
	public static bool DidHitCeiling(Vector3 hitNormal)
	{
		// determines whether the dot product is close enough to one, returns true if dpnorm >= FloorCeilingAngleLimit
		float dpnorm = Vector3.Dot(hitNormal, Vector3.down);
		return dpnorm >= BloodMapUtil.FLOOR_CEILING_ANGLE_LIMIT;
	}
	
	public static bool DidHitFloor(Vector3 hitNormal)
	{
		// determines whether the dot product is close enough to one, returns true if dpnorm >= FloorCeilingAngleLimit
		float dpnorm = Vector3.Dot(hitNormal, Vector3.up);
		return dpnorm >= BloodMapUtil.FLOOR_CEILING_ANGLE_LIMIT;
	}
	
	private static byte[,] ConvertImageToBitmap(Texture2D image)
	{
		// Widths and heights must be multiples of 8, since each byte packs 8 horizontal pixels.
		if(image.width % 8 > 0 || image.height % 8 > 0)
		{
			// X and Y values must be an even multiple of 8 because the bool packing uses 8 bools per byte
			throw new System.Exception("only splats with resolutions divisible by 8 are supported");
		}

		int largeX = image.width / 8;
		int y = image.height;
		byte[,] bitmap = new byte[largeX, y];
		
		int h = image.height;
		int w = image.width;
		int tx = 0;
		
		Color[] texels = image.GetPixels();
		
		// GetPixels is row-major from the bottom row, so the running index tx lines up with (ttx,
		// ty).
		for(int ty = 0; ty < h; ty++)
		{
			for(int ttx = 0; ttx < w; ttx++)
			{
				float v = texels[tx].r;
				if(v > 0.1f)
				{
					SetBit(bitmap, ttx, ty, true);
				}
				tx++;
			}
		}
		
		return bitmap;
	}
	
	private static byte[,] FlipBitmapVertically(byte[,] bitmap)
	{
		byte[,] returnImage = new byte[bitmap.GetLength(0),bitmap.GetLength(1)];
		for(int y = 0; y < bitmap.GetLength(1); y++)
		{
			for(int x = 0; x < bitmap.GetLength(0); x++)
			{
				returnImage[x,y] = bitmap[x,bitmap.GetLength(1)-y-1];
			}
		}
		return returnImage;
	}
	
	// slow but this is only called once for each splat image
	private static byte[,] RotateBitmap90Degrees(byte[,] bitmap)
	{
		byte[,] returnImage = new byte[bitmap.GetLength(0),bitmap.GetLength(1)];
		
		// Each pixel reads the source at (y, size - 1 - x); it relies on square bitmaps, since it
		// swaps x and y with the same array shape.
		for(int x = 0; x < bitmap.GetLength(0) * 8; x++)
		{
			for(int y= bitmap.GetLength(1)-1; y >= 0; y--)
			{
				SetBit(returnImage, x, y, IsBitSet(bitmap, y, bitmap.GetLength(0) * 8 - 1 - x));
			}
		}
		return returnImage;
	}
	
	/// <summary>
	/// Bit 7 is the leftmost pixel of each byte. Out-of-range coordinates, including negatives,
	/// read as unset.
	/// </summary>
	public static bool IsBitSet(byte[,] bitmap, int x, int y)
	{
		int xx = (x % 8);
		x /= 8;
		
		if(x < 0 || y < 0 || x >= bitmap.GetLength(0) || y >= bitmap.GetLength(1))
		{
			return false;
		}
		
		byte xGroup = bitmap[x,y];
		// For example, x = 10 maps to byte 1 and mask 1 << 5 = 0x20.
		int mask = 1 << (7-xx);
		
		return (xGroup & mask) != 0;
	}

	public static bool IsBitSet(byte[,] bitmap, float fx, float fy)
	{
		int x = (int)fx;
		int y = (int)fy;
		int xx = (x % 8);
		x /= 8;
		
		if(x < 0 || y < 0 || x >= bitmap.GetLength(0) || y >= bitmap.GetLength(1))
		{
			return false;
		}
		
		byte xGroup = bitmap[x,y];
		int mask = 1 << (7-xx);
		
		return (xGroup & mask) != 0;
	}

	private static void SetBit(byte[,] bitmap, int x, int y, bool bit)
	{
		// No bounds check is made here; callers must pass coordinates inside the bitmap.
		byte xGroup = bitmap[x/8,y];
		int mask = 1 << (7-x%8);
		mask = bit ? mask : ~mask;
		
		xGroup = bit ? (byte)(xGroup | mask) : (byte)(xGroup & mask);
		bitmap[x/8,y] = xGroup;
	}

	public static BloodMapPixel GetBloodMapPixel(Transform projectiontransform, float dist = 3)
	{
		Ray ray = new Ray(projectiontransform.position, Vector3.down);
		RaycastHit hit;
		if(Physics.Raycast(ray, out hit, dist, _BloodCollisionMask))
		{
			if(hit.collider.GetComponent<Renderer>() != null)
			{
				BloodMapUVHelper helper = hit.collider.GetComponent<BloodMapUVHelper>();
				if(helper != null)
				{
					Vector2 localHit = hit.textureCoord2;
					
					//If the mesh is flipped in x, we need to readjust the uvs.
					if(hit.collider.transform.root.localScale.x < 0)
					{
						MeshFilter gMesh = hit.collider.GetComponent<MeshFilter>();
						Vector3 gBaryCoord = hit.barycentricCoordinate;
						if(gMesh != null)
						{
							Mesh mesh = gMesh.sharedMesh;
							if(mesh != null)
							{
								int triVert = hit.triangleIndex * 3;
								Vector2 uv1 = mesh.uv2[mesh.triangles[triVert]];
								Vector2 uv2 = mesh.uv2[mesh.triangles[triVert+1]];
								Vector2 uv3 = mesh.uv2[mesh.triangles[triVert+2]];
								localHit = uv1 * gBaryCoord.x + uv2 * gBaryCoord.z + uv3 * gBaryCoord.y;
							}
						}
					}
					BloodMapTexture bmt = helper.GetBloodMapForTriangle(hit.triangleIndex);
					if(bmt != null)
					{
						return bmt.GetPixel(localHit);
					}
				}
				else
				{
					return BloodMapPixel.None;
				}
			}
		}
		return BloodMapPixel.None;
	}
}
