/*
 * Civilian gore spawnable that turns on one random rigidbody from each body-part group, by chance,
 * and throws out blood sprays. Outside level generation it runs on Start. Under generation it runs
 * when PlacedByGeneration is called. The spawn tests accept only clear, fairly level ground.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class CivBloodBlaster : MonoBehaviour, ISpawnable
{
	public GameObject SpawnableType
	{
		get
		{
			return base.gameObject;
		}
	}

	public string SpawnID
	{
		get
		{
			return base.gameObject.name;
		}
	}

	private void Start()
	{
		// Six groups are added in order, and each is rolled independently in PickAndChoose.
		this.bodyParts.Add(this.Heads);
		this.bodyParts.Add(this.Body);
		this.bodyParts.Add(this.leftArms);
		this.bodyParts.Add(this.rightArms);
		this.bodyParts.Add(this.rightLegs);
		this.bodyParts.Add(this.leftLegs);
		// Every direct child is hidden first, so only the parts picked afterwards end up visible.
		foreach (Transform child in base.transform)
		{
			child.gameObject.SetActive(false);
		}
		// When a level generator exists the roll is deferred to PlacedByGeneration.
		if (LevelGenManager.TheLevelGenManager == null)
		{
			this.PickAndChoose();
		}
	}

	public void PickAndChoose()
	{
		foreach (List<Rigidbody> list in this.bodyParts)
		{
			if (LevelGenManager.TheLevelGenManager != null)
			{
				// With a generator present, rolls come from LevelGenManager.Random instead of
				// UnityEngine.Random. At ExistenceChance 0.7, about seven groups in ten get a
				// part.
				if (LevelGenManager.Random.NextDouble() < this.ExistenceChance)
				{
					Rigidbody rigidbody = vp_Utility.RandomObject<Rigidbody>(list);
					rigidbody.gameObject.SetActive(true);
					// insideUnitCircle is a Vector2, so the push has no Z component and at most
					// blastForce in length.
					rigidbody.AddForce(UnityEngine.Random.insideUnitCircle * this.blastForce);
				}
			}
			else if (UnityEngine.Random.value < this.ExistenceChance)
			{
				Rigidbody rigidbody2 = vp_Utility.RandomObject<Rigidbody>(list);
				rigidbody2.gameObject.SetActive(true);
				rigidbody2.AddForce(UnityEngine.Random.insideUnitCircle * this.blastForce);
			}
		}
		// BloodCount is a float compared with an integer counter: 1 gives one spray, and 1.5 gives
		// two (i = 0 and 1).
		for (int i = 0; i < this.BloodCount; i++)
		{
			// Each spray starts 1.5 units above the object's pivot, facing a random direction.
			GameObject spray = UnityEngine.Object.Instantiate(this.BloodSpray, new Vector3(base.transform.position.x, base.transform.position.y + 1.5f, base.transform.position.z), UnityEngine.Random.rotation) as GameObject;
			spray.SetActive(true);
			Strafe_Utils.RecursiveSetLayer(spray, LayerNumber.Static);
			spray.GetComponentInChildren<ParticleSystem>().Play();
			this.BloodSpray.transform.rotation = UnityEngine.Random.rotation;
		}
	}

	public bool AcceptableSpawntype(SpawnType type)
	{
		return type == SpawnType.Ground;
	}

	public ValidSpawn BakedPlacementTest(Vector3 Position, RaycastHit Hit, LevelNode1 owner, Spawner1 Spawner)
	{
		// The first rejection comes from Spawner1.DoesSurfaceBreakHeightVariance with arguments 1
		// and 0.5.
		if (Spawner1.DoesSurfaceBreakHeightVariance(Hit, Position, 1f, 0.5f))
		{
			return null;
		}
		// The sphere is centred 1.7 above the hit with radius 1.5 and tests every layer, so any
		// collider there blocks the spawn.
		bool blocked = Physics.CheckSphere(Hit.point + new Vector3(0f, 1.7f, 0f), 1.5f);
		if (blocked)
		{
			return null;
		}
		// Yaw is random, so a value of 0.25 gives 90°; the body is placed 0.3 above the hit point.
		return new ValidSpawn(base.gameObject, Quaternion.Euler(0f, 360f * UnityEngine.Random.value, 0f), Hit.point + new Vector3(0f, 0.3f, 0f), owner, Spawner);
	}

	public bool RuntimeSpawnTest(ValidSpawn Spawn, GameObject G)
	{
		// Placements that passed the baked test are always accepted at runtime.
		return true;
	}

	public void StoreBakedData(List<ValidSpawn> Spawns)
	{
	}

	public void PlacedByGeneration(ValidSpawn VS)
	{
		this.PickAndChoose();
	}

	public ValidSpawn SuggestSpawn(List<RoomWithRelevantSpawner> RoomsAndSpawners)
	{
		return null;
	}

	public GameObject BloodSpray;

	public List<Rigidbody> Heads = new List<Rigidbody>();

	public List<Rigidbody> Body = new List<Rigidbody>();

	public List<Rigidbody> leftArms = new List<Rigidbody>();

	public List<Rigidbody> rightArms = new List<Rigidbody>();

	public List<Rigidbody> rightLegs = new List<Rigidbody>();

	public List<Rigidbody> leftLegs = new List<Rigidbody>();

	public float ExistenceChance = 0.7f;

	public float blastForce = 5f;

	public float BloodCount = 1f;

	private List<List<Rigidbody>> bodyParts = new List<List<Rigidbody>>();
}
