/*
 * An enemy type that also plugs into the spawn system. On death it stops pathing and moves its
 * character onto the static layer, and each frame it pins the controller radius after the base
 * update. Sound aggro is cut to a fifth when world geometry blocks the line to the player. For
 * spawning it accepts no spawn type and gives no baked or suggested spawns; only the runtime test
 * can refuse, by asking the room for space from other Shamblers.
 */
using System.Collections.Generic;

using UnityEngine;

public class Shambler_Controller : Enemy_Controller, ISpawnable
{
	protected override void die()
	{
		m_EnemyPath.enabled = false;
		CharacterController.gameObject.layer = LayerNumber.Static;
	}

	protected override void Update()
	{
		base.Update();
		// Set after base.Update, so any radius the base sets in that call is overwritten every
		// frame.
		m_CharacterController.radius = 0.1f;
	}

	public override bool sendAudioAggro(float volume, GameObject target = null, string source = "Default")
	{
		RaycastHit raycastHit;
		// The ray starts 0.7 up and aims at the player's point 0.7 up. Only layers 0 and 30
		// can block it, and its length is the unraised distance.
		if (Physics.Raycast(new Ray(base.transform.position + Vector3.up * 0.7f, PizzaManController.ThePizzaMan.transform.position + Vector3.up * 0.7f - (base.transform.position + Vector3.up * 0.7f)), out raycastHit, Vector3.Distance(base.transform.position, PizzaManController.ThePizzaMan.transform.position), Strafe_Utils.OnlyTheseLayers(new int[]
		{
			LayerNumber.World,
			LayerNumber.Player
		})))
		{
			// A Player-layer hit means the view is clear and the volume passes unchanged. A World
			// hit means a wall is in the way, so volume 1.0 becomes 0.2.
			if (raycastHit.collider.gameObject.layer != LayerNumber.World)
			{
				return base.sendAudioAggro(volume, target, source);
			}
			return base.sendAudioAggro(volume / 5f, target, source);
		}
		else
		{
			return base.sendAudioAggro(volume, target, source);
		}
	}

	protected override void OnStart_Seek()
	{
		if (Mob.Wander.Active)
		{
			Mob.Wander.Stop();
		}
		m_EnemyPath.canSearch = true;
	}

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
			return "Standard-Biped";
		}
	}

	public bool AcceptableSpawntype(SpawnType type)
	{
		return false;
	}

	public ValidSpawn BakedPlacementTest(Vector3 Position, RaycastHit Hit, LevelNode1 owner, Spawner1 Spawner)
	{
		return null;
	}

	public bool RuntimeSpawnTest(ValidSpawn Spawn, GameObject G)
	{
		PointOctree<GameObject> myOctree = Spawn.Owner.myOctree;
		Vector3 position = G.transform.position;
		Vector3 positionInRoom = Spawn.GetPositionInRoom(G);
		// Without an octree in the owner room the space check is skipped, and the spawn is
		// allowed.
		if (myOctree != null)
		{
			System.Type[] filter = new System.Type[]
			{
				typeof(Shambler_Controller)
			};
			float[] requiredDistances = new float[]
			{
				10f
			};
			// The filter and distance arrays pair up by index: Shambler_Controller with 10.
			if (!Spawn.Owner.HasSufficientSpace(positionInRoom, filter, requiredDistances))
			{
				return false;
			}
		}
		return true;
	}

	public void StoreBakedData(List<ValidSpawn> spawns)
	{
	}

	public void PlacedByGeneration(ValidSpawn VS)
	{
	}

	public ValidSpawn SuggestSpawn(List<RoomWithRelevantSpawner> RoomsAndSpawners)
	{
		return null;
	}
}
