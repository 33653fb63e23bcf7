/*
 * A flickering spark that the level spawner places on walls or default surfaces. At spawn time it
 * tilts itself by a random offset, checks that the surface beneath it is even, and leaves a burn
 * mark there; otherwise it destroys itself. While it exists it randomly switches its particle
 * emission on and off, with a light that follows.
 */
using UnityEngine;
public class SparkSpawnable : MonoBehaviour, ISpawnable
{
	public GameObject WallBurn;

	protected int StartX;

	protected int StartY;

	private EllipsoidParticleEmitter particleEmiiter;

	private Light myLight;

	protected int countdown = 100;

	private int yRange = 120;

	private int xRange = 90;

	private float randomOnOff = 0.95f;

	private void Start()
	{
		// Offsets are drawn from the level generator's random source.
		StartY = LevelGenManager.Random.Next(0, yRange);
		StartX = LevelGenManager.Random.Next(0, xRange);
		particleEmiiter = base.gameObject.GetComponent<EllipsoidParticleEmitter>();
		myLight = GetComponentInChildren<Light>();
	}

	private void FixedUpdate()
	{
		// The light mirrors the emission state left by the previous step.
		if (particleEmiiter.minEmission == 0f)
		{
			myLight.enabled = false;
		}
		else
		{
			myLight.enabled = true;
		}
		// The toggle chance per step starts at 5% and is redrawn as 1% to 11% after each toggle (a
		// threshold of 0.89 to 0.99). Turning on sets the minimum emission in [0, 40) and the
		// maximum 0 to 30 above it.
		if (Random.value > randomOnOff)
		{
			if (particleEmiiter.minEmission == 0f)
			{
				particleEmiiter.minEmission = Random.value * 40f;
				particleEmiiter.maxEmission = Random.value * 30f + particleEmiiter.minEmission;
				randomOnOff = 0.89f + Random.value / 10f;
			}
			else if (particleEmiiter.minEmission > 0f)
			{
				particleEmiiter.minEmission = 0f;
				particleEmiiter.maxEmission = 0f;
				randomOnOff = 0.89f + Random.value / 10f;
			}
		}
	}

	public GameObject SpawnableType => base.gameObject;

	public string SpawnID => base.gameObject.name;

	public bool AcceptableSpawntype(SpawnType type)
	{
		if (type == SpawnType.Wall)
		{
			return true;
		}
		if (type == SpawnType.Default)
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// Rejects uneven surfaces, any collider inside a unit sphere just off the surface (centre 1.01
	/// along the normal), and spots above a PainTouch trigger hit within 10 units by a ray cast
	/// down from 3 units up.
	/// </summary>
	public ValidSpawn BakedPlacementTest(Vector3 Position, RaycastHit Hit, LevelNode1 Node, Spawner1 Spawner)
	{
		if (Spawner1.DoesSurfaceBreakHeightVariance(Hit, Position, 1f, 0.3f))
		{
			return null;
		}
		if (Physics.CheckSphere(Hit.point + Hit.normal * 1.01f, 1f))
		{
			return null;
		}
		Ray ray = new Ray(Hit.point + Hit.normal + Vector3.up * 3f, Vector3.down);
		RaycastHit hitInfo;
		if (Physics.Raycast(ray, out hitInfo, 10f, Strafe_Utils.AllLayersExcept(), QueryTriggerInteraction.Collide) && hitInfo.collider.isTrigger && hitInfo.collider.GetComponent<PainTouch>() != null)
		{
			return null;
		}
		return new ValidSpawn(base.gameObject, Quaternion.LookRotation(Hit.normal), Hit.point, Node, Spawner);
	}

	/// <summary>
	/// Casts 0.5 units back into the surface from just in front of the spawn, ignoring enemy
	/// layers, and parents the spark to whatever it hits so it follows that surface.
	/// </summary>
	public bool RuntimeSpawnTest(ValidSpawn Spawn, GameObject G)
	{
		Vector3 facing = Spawn.GetRotationInRoom() * Vector3.forward;
		Vector3 positionInRoom = Spawn.GetPositionInRoom(G);
		Ray ray = new Ray(positionInRoom + facing * 0.1f, -facing);
		RaycastHit hitInfo;
		if (Physics.Raycast(ray, out hitInfo, 0.5f, Strafe_Utils.AllLayersExcept(LayerNumber.Enemies, LayerNumber.EnemiesFlying)))
		{
			G.transform.parent = hitInfo.collider.transform;
			return true;
		}
		return false;
	}

	public void StoreBakedData(System.Collections.Generic.List<ValidSpawn> spawns)
	{
	}

	public void PlacedByGeneration(ValidSpawn VS)
	{
		Vector3 eulerAngles = base.transform.rotation.eulerAngles;
		// The pitch moves by StartX - 45, a range of -45 to 44 degrees.
		base.transform.rotation = Quaternion.Euler(eulerAngles.x + (float)(StartX - xRange / 2), eulerAngles.y + (float)StartY - (float)(StartY - yRange / 2), eulerAngles.z);
		Ray ray = new Ray(base.transform.position + base.transform.up * 0.2f, -base.transform.up);
		RaycastHit hitInfo;
		// Looks 0.7 units down its own up axis for a surface; no hit, or an uneven surface,
		// destroys the spark.
		if (Physics.Raycast(ray, out hitInfo, 0.7f, Strafe_Utils.OnlyTheseLayers(new int[1])))
		{
			if (Spawner1.DoesSurfaceBreakHeightVariance(hitInfo, ray.origin, 1.3f, 0.01f))
			{
				Object.Destroy(base.gameObject);
				return;
			}
			Quaternion burnRotation = Quaternion.LookRotation(hitInfo.normal);
			burnRotation *= Quaternion.AngleAxis(Random.value * 360f, Vector3.forward);
			MeshCollider meshCollider = hitInfo.collider.GetComponent<MeshCollider>();
			// Convex mesh colliders keep the spark but get no burn mark.
			if (meshCollider != null && meshCollider.convex)
			{
				return;
			}
			// The mark sits 0.05 off the surface, spun randomly about the normal, and keeps its
			// world pose when parented.
			GameObject burnMark = Object.Instantiate(WallBurn, hitInfo.point + hitInfo.normal * 0.05f, burnRotation) as GameObject;
			burnMark.transform.localScale = Vector3.one * 2f;
			burnMark.transform.SetParent(hitInfo.transform, true);
		}
		else
		{
			Object.Destroy(base.gameObject);
		}
	}

	public ValidSpawn SuggestSpawn(System.Collections.Generic.List<RoomWithRelevantSpawner> RoomsAndSpawners)
	{
		return null;
	}
}
