/*
 * Drives a wall-mounted spawner enemy. After each randomly timed interval it spawns a JellyFish
 * prefab (or the RocketHoming resource in RocketArena mode) while the player is in line of sight,
 * up to a cap on live spawns and a lifetime total. It reads its health through the shared
 * HealthHandler map and replaces itself with DeadHive once health reaches zero. As an ISpawnable
 * it tells level generation where it may be placed: only on vertical walls with clear space below
 * and above, and at runtime not within 10 units of another Hive1.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public class Hive1 : MonoBehaviour, ISpawnable
{

	public GameObject JellyFish;
	public GameObject DeadHive;
	public Transform SpawnLocation;
    public float timeBetweenSpawns;//In seconds
    public float MinTimeBetweenSpawns, MaxTimeBetweenSpawns;
    protected float currentTime = 0.0f;
    /// <summary>
    /// totalInside is the lifetime spawn budget, and maxSpawnedAtOnce caps the live spawns tracked
    /// in mySpawns.
    /// </summary>
    public float bakedSpawnHeight = 4f, maxSpawnedAtOnce = 7f, totalInside = 15f;
    public List<GameObject> mySpawns = new List<GameObject>();
	public GameObject Scrap;

	protected Animator anim;
	protected HealthHandler myHealth;
	public float DropChance;
	public float minScrap, maxScrap;

	public Enemy_Controller.OnEnemyDeath DeathCallback;

	protected bool _Dead = false;
    public float visionDistance = 25.0f;

    // Use this for initialization
    protected virtual void Start()
	{
		anim = GetComponent<Animator>();
		// Update dereferences myHealth every frame, so this lookup must find a registered handler.
		myHealth = HealthHandler.getHandler(gameObject);
	}

	// Update is called once per frame
	protected virtual void Update()
	{
        if (Enemy_Controller._Frozen) return;
        cleanUpSpawnList();
		// SpawnBroken runs before _Dead is set, so its guard lets the first dying frame through
		// and blocks later ones; Destroy takes effect after this frame, so the rest of Update
		// still runs.
		if (myHealth.health <= 0)
		{
			SpawnBroken();
			_Dead = true;
		}

        currentTime += Time.deltaTime;

        
		CheckVision();
        if (currentTime > timeBetweenSpawns)
        {
            if (CheckVision())
            {
                spawnJelly();
            }
            else
            {
                anim.SetBool("spawning", false);
            }
            // Subtracting keeps the overshoot. Example: an interval of 3 with currentTime at 3.02
            // leaves 0.02 toward the next, newly rolled interval.
            currentTime -= timeBetweenSpawns;
            timeBetweenSpawns = GetNewTimeBetweenSpawns();
        }
	}

	protected virtual void SpawnBroken()
	{
		if (_Dead)
			return;

		if (DeathCallback != null)
			DeathCallback(null);
		Destroy(gameObject);
        Instantiate(DeadHive, this.transform.position, this.transform.rotation);
	}

    protected float GetNewTimeBetweenSpawns()
    {
        return Random.Range(MinTimeBetweenSpawns, MaxTimeBetweenSpawns);
    }

    protected virtual void spawnJelly()
    {
        // Example: with maxSpawnedAtOnce 7 and totalInside 15, at most 7 spawns are alive at once,
        // and after 15 spawns the hive stops spawning for good.
        if (totalInside > 0 && mySpawns.Count < maxSpawnedAtOnce)
        {
            anim.SetBool("spawning", true);
            GameObject JJ;
            if (LevelGenManager.CurrentMod != LevelGenManager.RunMod.RocketArena)
                JJ = Instantiate(JellyFish, SpawnLocation.position, Quaternion.LookRotation(this.transform.forward)) as GameObject;
            else
                JJ = Instantiate(Resources.Load("RocketHoming"), SpawnLocation.position, Quaternion.LookRotation(this.transform.forward)) as GameObject;
            mySpawns.Add(JJ);
            totalInside--;
        }
        else
        {
            anim.SetBool("spawning", false);
        }
    }

    protected void cleanUpSpawnList()
    {
        List<int> Removals = new List<int>();
        for (int i = 0; i < mySpawns.Count; i++)
        {
            if (mySpawns[i] == null || !mySpawns[i].activeSelf)
            {
                Removals.Add(i);
            }
        }

        // Indices are removed highest first so earlier removals don't shift later ones; for
        // example, [1,3] removes 3 and then 1. Destroyed or inactive spawns free up slots under
        // the live cap.
        Removals.Reverse();
        foreach (var item in Removals)
        {
            mySpawns.RemoveAt(item);
        }
    }

    protected virtual bool CheckVision()
    {
        // Beyond 35 units this returns false outright; the ray below is also limited to
        // visionDistance, so the effective range is the smaller of the two.
        if (Vector3.Distance(this.transform.position, StrafeMan_Controller.playerGameObject.transform.position) > 35f)
            return false;
        // Aims from one unit in front of SpawnLocation toward a point 1.5 units above the player's
        // position, ignoring the enemy layers; sight counts only if the first hit's root is the
        // player.
        Ray ray = new Ray(SpawnLocation.position + SpawnLocation.transform.forward * 1f, ((StrafeMan_Controller.playerGameObject.transform.position + Vector3.up * 1.5f) - (SpawnLocation.position + SpawnLocation.transform.forward * 1f)).normalized);
        RaycastHit hit;
        if (Physics.Raycast(ray, out hit, this.visionDistance, Strafe_Utils.AllLayersExcept(LayerNumber.Enemies,LayerNumber.EnemiesFlying)))//Not Enemies or Projectiles
            if (hit.collider.transform.root == StrafeMan_Controller.playerGameObject.transform)
                return true;                                                                           //Return True
        return false;
    }

   public UnityEngine.GameObject SpawnableType
    {
        get
        {
            return gameObject;
        }
    }

    public string SpawnID
    {
        get
        {
            return gameObject.name;
        }
    }

    public virtual bool AcceptableSpawntype(SpawnType type)
    {
        // Only the Wall spawn type is accepted.
        if (type == SpawnType.Wall)
            return true;
        return false;
    }

    public virtual ValidSpawn BakedPlacementTest(Vector3 Position, RaycastHit Hit, LevelNode1 owner, Spawner1 spawner)
    {
        // Only surfaces whose normal has a y of exactly zero pass.
        if (Mathf.Abs(Hit.normal.y) > 0)
        {
            return null;//Was not on a wall
        }
        if (Spawner1.DoesSurfaceBreakHeightVariance(Hit, Position, 1f, 0.01f))
        {
            return null;//Does not allow our net.
        }
        // A sphere of radius 1 placed just off the wall must touch nothing.
        if (Physics.CheckSphere(Hit.point + Hit.normal * 1.01f, 1.0f))
        {
            return null;
        }
        Ray ray = new Ray(Hit.point + Hit.normal * 0.1f, Vector3.down);
        RaycastHit hitinfo;

        // Both vertical rays must hit something within 30 units, with the floor at least 5 below
        // and a ceiling at least 2.5 above; no hit in either direction rejects the spot.
        if (Physics.Raycast(ray, out hitinfo, 30f))
        {
            if (hitinfo.distance < 5.0f)
                return null;//Not clear enough below us.
        }
        else
        {
            return null;
        }

        ray = new Ray(Hit.point + Hit.normal * 0.1f, Vector3.up);
        if (Physics.Raycast(ray, out hitinfo, 30f))
        {
            if (hitinfo.distance < 2.5f)
                return null;//Not clear enough above us.
        }
        else
        {
            return null;
        }
        // The hive faces outward along the wall normal.
        return new ValidSpawn(this.gameObject, Quaternion.LookRotation(Hit.normal), Hit.point, owner, spawner);
    }

    public virtual bool RuntimeSpawnTest(ValidSpawn Spawn, GameObject G)
    {
        PointOctree<GameObject> parentOctree = Spawn.Owner.myOctree;
        Vector3 Position = Spawn.GetPositionInRoom(G);
        // When the room has an octree, no other Hive1 may be within 10 units.
        if (parentOctree != null && !Spawn.Owner.HasSufficientSpace(Position, new System.Type[] { typeof(Hive1) }, new float[] { 10.0f }))
            return false; //Not enough space!
        Vector3 forward = Spawn.GetRotationInRoom() * Vector3.forward;
        Vector3 pos = Spawn.GetPositionInRoom(G);

        // Casts 0.5 units back into the wall from 0.1 in front, ignoring the IgnorePlayerWeapons
        // and Items layers; the spot passes only if it hits a surface without ScriptedMovement.
        Ray r = new Ray(pos + forward * 0.1f,-forward);                       //Check the direction we are going to be facing
        RaycastHit h;
        if (Physics.Raycast(r, out h, 0.5f,Strafe_Utils.AllLayersExcept(new int[]{LayerNumber.IgnorePlayerWeapons,LayerNumber.Items})))                      //Not detecting other enemies or powerups
        {
            if (h.collider.gameObject.GetComponent<ScriptedMovement>() == null)                               //Not detecting scripted movements....
            {
                return true;
            }
        }

        return false;
    }

    public void StoreBakedData(List<ValidSpawn> Spawns)
    {
    }

    public virtual void PlacedByGeneration(ValidSpawn VS)
    {
    }

    public ValidSpawn SuggestSpawn(List<RoomWithRelevantSpawner> RoomsAndSpawners)
    {
        return null;
    }
}
