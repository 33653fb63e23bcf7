/*
 * Configures every DynamicWater in the scene from the editor. It runs in edit mode, and each
 * public bool acts as a button: Update clears it and runs the matching action. The waters array is
 * a static cache shared by all instances and the static methods; it is filled on first use when
 * null or empty and cleared by ResetWaters.
 */
using UnityEngine;
using IxdaRen.DynamicWaterSystem;

[ExecuteInEditMode]
public class MatchNodeSizeForWater : MonoBehaviour {

	public bool TrySetNodeSize;
	public bool MatchTextureOffset;
	public bool AddAmbientWaves;
	public bool CheckAllHaveBoxColliders;
	public float TargetNodeSize;
	public float marginOfError;

	protected static DynamicWater[] waters;

	/// <summary>
	/// Being static, one value serves all instances, and SetDampingValue writes it to each cached
	/// water.
	/// </summary>
	public static float damping = 0.004f;

	public DynamicWaterSolverAdvancedAmbient.Wave Wave;
	/// <summary>
	/// Vector3.one converts to (1, 1), so by default the texture scale equals the collider size.
	/// </summary>
	public Vector2 textureScaleDivisors = Vector3.one;

	void Update () 
	{
		if (TrySetNodeSize) 
		{
			TrySetNodeSize = false;
			SetNodeSize ();
		}

		if (MatchTextureOffset) 
		{
			MatchTextureOffset = false;
			MatchTextureScale (textureScaleDivisors);
		}

		if (AddAmbientWaves) 
		{
			AddAmbientWaves = false;
			AddAndSetAmbientWaves ();
		}

		if (CheckAllHaveBoxColliders) 
		{
			CheckAllHaveBoxColliders = false;
			CheckAllHaveBC ();
		}
	}

	public void CheckAllHaveBC()
	{
		waters = null;
		// This always rescans instead of using the cache, then logs each water that has no
		// BoxCollider, with that water as the context object.
		waters = FindObjectsOfType<DynamicWater> ();

		for(int x = 0 ; x < waters.Length ; x++)
		{
			if(waters[x].GetComponent<BoxCollider>() == null)
			{
				Debug.Log ("Doesn't have a box collider",waters [x]);
			}
		}
	}

	public void SetNodeSize()
	{
		if (waters == null || waters.Length == 0)
		{
			waters = FindObjectsOfType<DynamicWater> ();
		}

		for (int x = 0; x < waters.Length; x++) 
		{
			if (waters [x].GetComponent<CaveWater> () == null) 
			{
				waters [x].gameObject.AddComponent<CaveWater> ();
			}
			// Steps Quality down while NodeSize is below the target and up while it is above,
			// until it is within marginOfError, giving up after 1000 steps per water.
			float counter = 1000;
			while (Mathf.Abs(waters[x].NodeSize - TargetNodeSize) > marginOfError && counter > 0) 
			{
				counter--;
				if (waters [x].NodeSize < TargetNodeSize) 
				{
					waters [x].Quality -- ;
				}
				if (waters [x].NodeSize > TargetNodeSize) 
				{
					waters [x].Quality ++ ;
				}
			}
		}


	}

	public static void MatchTextureScale(Vector2 divisor)
	{
		if (waters == null || waters.Length == 0) 
		{
			waters = FindObjectsOfType<DynamicWater> ();
		}
		for (int x = 0; x < waters.Length; x++) {
			MeshRenderer rend = waters [x].GetComponent<MeshRenderer>();
			BoxCollider bc = waters [x].GetComponent<BoxCollider> ();

			// Waters without a MeshRenderer or a BoxCollider are skipped. CheckAllHaveBC lists the
			// ones that lack a collider.
			if (rend == null || bc == null)
			{
				continue;
			}
			// Texture tiling follows the collider footprint: a 10 by 4 collider with divisor (2,
			// 2) gets a scale of (5, 2).
			rend.material.mainTextureScale = new Vector2 (bc.size.x/divisor.x, bc.size.z/divisor.y);
		}
	}

	public static void ResetWaters()
	{
		waters = null;
	}

	public static void SetDampingValue()
	{
		if (waters == null || waters.Length == 0) 
		{
			waters = FindObjectsOfType<DynamicWater> ();
		}
		for (int x = 0; x < waters.Length; x++) 
		{
			waters [x].Damping = damping;
		}
	}

	public void AddAndSetAmbientWaves()
	{
		if (waters == null || waters.Length == 0) 
		{
			waters = FindObjectsOfType<DynamicWater> ();
		}
		for (int x = 0; x < waters.Length; x++) 
		{
			DynamicWaterSolverAdvancedAmbient ambWater = waters [x].GetComponent<DynamicWaterSolverAdvancedAmbient> ();
			if (ambWater == null) 
			{
				ambWater = waters [x].gameObject.AddComponent<DynamicWaterSolverAdvancedAmbient> ();
			}

			// Replaces any existing waves with a single wave copied field by field from the
			// inspector Wave, and turns OnlyAmbient off.
			ambWater.Waves = new DynamicWaterSolverAdvancedAmbient.Wave[1];
			ambWater.Waves [0] = new DynamicWaterSolverAdvancedAmbient.Wave ();
			ambWater.Waves [0].Amplitude = Wave.Amplitude;
			ambWater.Waves [0].Angle = Wave.Angle;
			ambWater.Waves [0].Frequency = Wave.Frequency;
			ambWater.Waves [0].Velocity = Wave.Velocity;
			ambWater.Waves [0].Steepness = Wave.Steepness;
			ambWater.Waves [0].Circular = Wave.Circular;
			ambWater.Waves [0].Position = Wave.Position;
			ambWater.Waves [0].Excluded = Wave.Excluded;
			ambWater.OnlyAmbient = false;
		}
	}
}
