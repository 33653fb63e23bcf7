/*
 * Places monster closets in a generated level as a coroutine that yields between attempts. Each
 * attempt picks a room (any placed room, or a side-branch end for DeadEndReturn), picks a free
 * closet in it and gives that closet a trigger type by weighted random. DeathOrPickup and
 * DeadEndReturn closets are filled through FillMonsterCloset with inactive monsters set on the
 * room's spawn spots. AddRates must run before PickTypeByRate or PickContentsByRate, because both
 * read the cumulative thresh values it writes. Placement stops at the target count or after
 * failCount+1 failed attempts.
 */
using System;
using System.Collections;
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class LevelMonsterClosetSpawner : MonoBehaviour
{

	public int minSpawn;
	public int maxSpawn = 5;	

	
	public enum ClosetTypes {None=0, DeathOrPickup = 1, BackTracking = 2, PreviousRoom = 3, DeadEndReturn=4, Motion = 5 };
	[Serializable]
	public class TypeRate
	{
		public ClosetTypes type;
		public int Rate = 100;
		[HideInInspector]
		public float thresh = 0;
	}
	public List<TypeRate> Types = new List<TypeRate>();
	public ClosetTypes ClosetType;

	[Serializable]
	public class MonsterClosetRate
	{
		public GameObject toSpawn;
		public int Rate = 100;
		[HideInInspector]
		public float thresh = 0;
	}
	public List<MonsterClosetRate> MonsterClosetContents = new List<MonsterClosetRate>();
	
	public int failCount = 10;
	
	public virtual IEnumerator Internal_DoMonsterClosets()
	{
		LevelNode1[] PlacedNodes = FindObjectsOfType<LevelNode1>();
		yield return new YieldInstruction();
		AddRates();
		int targetClosets = LevelGenManager.Random.Next(minSpawn, maxSpawn + 1);
		int currentFail = 0;
		
		yield return new YieldInstruction();
		int placed = 0;
		while(placed < targetClosets)
		{
			// With the default failCount of 10, the eleventh failed attempt ends placement even if
			// fewer closets than the target were placed.
			if(currentFail > failCount)
			{
				break;
			}
			yield return new YieldInstruction();
			LevelNode1 RandomRoom = null;
			ClosetTypes prepick = PickTypeByRate();
			if(prepick == ClosetTypes.DeadEndReturn)
			{
				LevelNode1 backTrackCloset = getRoomFromRandomSideBranchEnd(1, 2);
				if(backTrackCloset == null)
				{
					currentFail++;
					continue;
				}
				RandomRoom = backTrackCloset;
			} else {
				RandomRoom = PlacedNodes[LevelGenManager.Random.Next(0, PlacedNodes.Length)];
			}
			if( RandomRoom.MyClosets.Length == 0)
			{
				currentFail++;
				continue;
			}
			MonsterCloset randomCloset = PickClosetInRoom(RandomRoom);
			if( randomCloset == null)
			{
				currentFail++;
				continue;
			}
			// A closet that already has a type, or whose collider is blocked, is refused, so a
			// closet typed in an earlier attempt is not picked again.
			if(randomCloset.TypeOfTrigger == ClosetTypes.None &&! randomCloset.isColliderBlocking())
			{
					randomCloset.TypeOfTrigger = PickTypeByRate();
			} else {
				currentFail++;
				continue;
			}
			
			
			// A DeadEndReturn pre-pick overrides the fresh draw, because the room was chosen as a
			// branch end.
			if(prepick == ClosetTypes.DeadEndReturn)
			{
				randomCloset.TypeOfTrigger = ClosetTypes.DeadEndReturn;
			}
			
			//back tracking closets are not really closets at all.  they are a simple raise up mechanism that spawns the 
			//monster where the closet would go.
			//DeadEndReturns are for no outlet stems
			if(randomCloset.TypeOfTrigger == ClosetTypes.DeathOrPickup)
			{
					randomCloset.willBeDeathOrPickup = true;
					
					FillMonsterCloset(randomCloset);
					placed++;
			}
			// Any other type keeps its assigned type but is not filled, and it counts neither as
			// placed nor as a failure.
			if(randomCloset.TypeOfTrigger == ClosetTypes.DeadEndReturn)
			{
					
					FillMonsterCloset(randomCloset);
					placed++;
			}
		
		}
	}

	protected virtual MonsterCloset PickClosetInRoom(LevelNode1 room)
	{
		return room.MyClosets[LevelGenManager.Random.Next(0, room.MyClosets.Length)];
	}

	protected void FillMonsterCloset(MonsterCloset closet)
	{
		closet.gameObject.layer = LayerNumber.LockedDoors;
		
		GameObject contentd = PickContentsByRate();		

		
		List<ValidSpawn> validSpawns;

		// A failure while looking up spawn spots is logged and leaves the closet empty.
		try
		{
		validSpawns = GetSpawns(closet, contentd);
		}
		catch (Exception e)
		{
			Debug.Log(e);
			return;
		}
		
		
		int number =0;
		if(validSpawns!=null)
		{
			// In the Icarus zone the count scales with the number of spots: 35 spots give 5, 14
			// give 2, which is clamped up to 4, and 70 give 10, which is clamped down to 6.
			if(LevelGenManager.CurrentZone == LevelGenManager.eCurrentZone.Icarus)
			{
				
				number = validSpawns.Count /7;
				number = Mathf.Clamp(number, 4, 6);
			}
			else{
			
				number = LevelGenManager.Random.Next(4, 5);
			}
		}
		if(LevelGenManager.Easy)
		{
			// Easy mode keeps 70 percent, truncated, so 5 becomes 3 and 4 becomes 2.
			number = (int)((number)*.7f);
		}
		
		for (int i = 0; i < number; i++)
		{		
			contentd = PickContentsByRate();
			
			if (validSpawns == null)
			{
				break;
			}
			if(validSpawns.Count==0)
			{
				break;
			}
			
			
			
			
			int loc = LevelGenManager.Random.Next(0, validSpawns.Count);
			GameObject instance = Instantiate(contentd);
			
			//scientist glutton rarity
			if(instance.name.Contains("lutton"))
			{
				Glutton2_Controller glutton = instance.GetComponent<Glutton2_Controller>();
				if(glutton != null)
				{
					if(glutton.myGluttonType!=Glutton_Controller.GluttonType.Infected )
					{
						if(LevelGenManager.Random!=null)
						{
							// A first draw above .8 makes a scientist. Otherwise a second,
							// independent draw above .8 makes armor, giving about 20 percent
							// scientists and 16 percent armor among non-infected gluttons.
							if(LevelGenManager.Random.NextDouble() > .8 )//scientist glutton
							{
								glutton.myGluttonType= Glutton_Controller.GluttonType.Scientist;
								glutton.SetSkin();
							}
							else if(LevelGenManager.Random.NextDouble() > .8)
							{
								glutton.myGluttonType = Glutton_Controller.GluttonType.Armor;
								glutton.SetSkin();
							}
							
						}
					}
				}
			}

			instance.transform.position = validSpawns[loc].GetPositionInRoom(instance);
			instance.transform.rotation = validSpawns[loc].GetRotationInRoom();
			// Monsters stay inactive in the closet's myInsides list. Each used spot is removed, so
			// no two monsters in one fill share a spot.
			closet.myInsides.Add(instance);
			instance.SetActive(false);

			validSpawns.RemoveAt(loc);
		}
	}
	
	/// <summary>
	/// Returns the first entry whose cumulative threshold is above the draw. The last entry is the
	/// fallback when float rounding leaves the final threshold just under the draw.
	/// </summary>
	protected ClosetTypes PickTypeByRate()
	{
		double top = LevelGenManager.Random.NextDouble();
		foreach (var item in Types)
		{
			if(item.thresh > top)
				return item.type;
		}
		if(Types.Count == 1)
			return Types[0].type;
		return Types[Types.Count - 1].type;
	}
	protected GameObject PickContentsByRate()
	{
		double top = LevelGenManager.Random.NextDouble();
		foreach (var item in MonsterClosetContents)
		{
			if(item.thresh > top)
				return item.toSpawn;
		}
		return MonsterClosetContents[MonsterClosetContents.Count - 1].toSpawn;
	}
	
	/// <summary>
	/// Turns each Rate into a cumulative share of the total. For example, rates 100 and 300 give
	/// thresholds .25 and 1.0, so a draw of .6 picks the second entry.
	/// </summary>
	protected void AddRates()
	{
		float totalT = 0;
		float currentT = 0;
		foreach (var item in Types)
		{
			totalT += item.Rate;
		}
		foreach (var item in Types)
		{
			item.thresh = currentT + (item.Rate / (float)totalT);
			currentT = item.thresh;
		}
		totalT = 0;
		currentT = 0;
		foreach (var item in MonsterClosetContents)
		{
			totalT += item.Rate;
		}
		foreach (var item in MonsterClosetContents)
		{
			item.thresh = currentT + (item.Rate / (float)totalT);
			currentT = item.thresh;
		}
	}

	/// <summary>
	/// Finds the first child Spawner1 of the closet's room whose spawned object's name contains
	/// "lutton". It then returns the sector list whose first entry belongs to this closet; if
	/// several lists match, the last one wins. Null means there is no such spawner or no matching
	/// sector.
	/// </summary>
	protected List<ValidSpawn> GetSpawns(MonsterCloset closet, GameObject g)
	{
		Spawner1[] spawners = closet.myLevelNode.GetComponentsInChildren<Spawner1>();
        Spawner1 s = spawners.Where(s1 => s1.ObjectToSpawn.name.Contains("lutton")).FirstOrDefault();
		List<ValidSpawn> b = null;
        if (s == null)
        {
            return null;
        }
		foreach (Serializable.SerializableList vsl in s.spawnsBySector)
		{
			if (vsl.myList.Count > 0 && vsl.myList[0].mySection.contingentObject == closet.gameObject)
			{
				b = vsl.myList;
			}
		}
		return b;
	}


	/// <summary>
	/// Static form of the same lookup, for callers that have no spawner instance.
	/// </summary>
	public static List<ValidSpawn> GetClosetSpawns(MonsterCloset closet)
	{
		Spawner1[] spawners = closet.myLevelNode.GetComponentsInChildren<Spawner1>();
		Spawner1 s = spawners.Where(s1 => s1.ObjectToSpawn.name.Contains("lutton")).FirstOrDefault();
		List<ValidSpawn> b = null;
		if (s == null)
		{
			return null;
		}
		foreach (Serializable.SerializableList vsl in s.spawnsBySector)
		{
			if (vsl.myList.Count > 0 && vsl.myList[0].mySection.contingentObject == closet.gameObject)
			{
				b = vsl.myList;
			}
		}
		return b;
	}

	/// <summary>
	/// Counts depth rooms back from the end of the branch. In a branch of 5 rooms, depth 2 returns
	/// index 2 and depth 0 returns the last room. A branch shorter than depth+1 returns null.
	/// </summary>
	protected LevelNode1 getRoomFromBranchEnd(int TailIndex, int depth)
	{
		depth = Mathf.Clamp(depth, 0, int.MaxValue);
		LevelGeoGenerator b = LevelGenManager.TheLevelGenManager.GeoGenerator[LevelGenManager.CurrentLevel - 1];
		System.Collections.ObjectModel.ReadOnlyCollection<LevelNode1> newBranch = b.GetBranch(TailIndex); //branch is a collection of rooms

		if (newBranch != null && newBranch.Count - 1 - depth >= 0)
		{
			LevelNode1 farthestRoom = newBranch[newBranch.Count - 1 - depth];
			return farthestRoom;
		}

		return null;
	}
	public LevelNode1 getRoomFromRandomSideBranchEnd(int minDepth, int maxDepth)
    {
		LevelGeoGenerator LevelGenerator = LevelGenManager.TheLevelGenManager.GeoGenerator[LevelGenManager.CurrentLevel - 1];
		// With fewer than two branches there is no index from 1 upward to pick, so null is
		// returned and the caller counts a failure.
		if(LevelGenerator.BranchCount < 2)
		{
			return null;
		}
		int depth = LevelGenManager.Random.Next(minDepth, maxDepth+1);

		//just pick any random branch
		int branch = LevelGenManager.Random.Next(1, LevelGenerator.BranchCount);
        return getRoomFromBranchEnd(branch, depth);
	}
	
	
}//over
