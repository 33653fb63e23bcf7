/*
 * A level generator that picks light states at random, registers newly found scene nodes, builds
 * the list of usable room indices and joins two rooms through matching doorways. Update polls two
 * inspector flags: turnAllOff hides every LevelNode1 but the start node, and turnAllOn starts the
 * Sprawl coroutine. Joining rooms picks door pairs at random and relies on SnapToMyDoor to accept
 * or reject each pair.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class LevelGeoGeneratorSprawl : LevelGeoGenerator
{
	/// <summary>
	/// One-shot triggers polled each frame; each is cleared as soon as it is seen, so its action
	/// runs once per set.
	/// </summary>
	public bool turnAllOff;

	public bool turnAllOn;

	public LevelGeoGeneratorSprawl()
	{
	}

	public void Update()
	{
		if (this.turnAllOff)
		{
			this.turnAllOff = false;
			LevelNode1[] levelNodeArray = UnityEngine.Object.FindObjectsOfType<LevelNode1>();
			for (int i = 0; i < levelNodeArray.Length; i++)
			{
				LevelNode1 levelNode = levelNodeArray[i];
				// The start node stays active so the level keeps its anchor room.
				if (levelNode != this.StartNode)
				{
					levelNode.gameObject.SetActive(false);
				}
			}
		}
		if (this.turnAllOn)
		{
			this.turnAllOn = false;
			base.StartCoroutine(this.Sprawl());
		}
	}

	public IEnumerator Sprawl()
	{
		// Runs a BFS path query from the start node, then waits until the end of the frame.
		BFS.getPathTo(this.StartNode, null);
		yield return new WaitForEndOfFrame();
	}

	public override IEnumerator Internal_LightPick()
	{
		// Yields once before the light picks run.
		yield return new YieldInstruction();
		this.DoLightPicks();
	}

	protected override void DoLightPicks()
	{
		// Pooling the three light types lets every light go through the same rolls.
		List<IBreakableLight> breakableLights = new List<IBreakableLight>();
		AreaLightSwitch[] areaLightSwitchArray = UnityEngine.Object.FindObjectsOfType<AreaLightSwitch>();
		BrokenLight[] brokenLightArray = UnityEngine.Object.FindObjectsOfType<BrokenLight>();
		CaveLightBreakable[] caveLightBreakableArray = UnityEngine.Object.FindObjectsOfType<CaveLightBreakable>();
		for (int i = 0; i < areaLightSwitchArray.Length; i++)
		{
			breakableLights.Add(areaLightSwitchArray[i]);
		}
		for (int j = 0; j < brokenLightArray.Length; j++)
		{
			breakableLights.Add(brokenLightArray[j]);
		}
		for (int k = 0; k < caveLightBreakableArray.Length; k++)
		{
			breakableLights.Add(caveLightBreakableArray[k]);
		}
		for (int l = 0; l < breakableLights.Count; l++)
		{
			// Each light gets three independent rolls, each drawing a fresh random number. For
			// example, with ChanceLightBreak at 0.25, a draw of 0.1 breaks the light. One light
			// can be broken, set flickering and switched off in the same pass, and these calls
			// happen in that order.
			if (LevelGenManager.Random.NextDouble() < this.ChanceLightBreak)
			{
				breakableLights[l].Break();
			}
			if (LevelGenManager.Random.NextDouble() < this.ChanceFlickering)
			{
				breakableLights[l].SetFlicker();
			}
			if (LevelGenManager.Random.NextDouble() < this.ChanceLightOff)
			{
				breakableLights[l].SetOff();
			}
		}
	}

	protected override LevelNode1 FindAndStoreAndReturnNewLevelNode()
	{
		LevelNode1[] levelNodeArray = UnityEngine.Object.FindObjectsOfType<LevelNode1>();
		for (int i = 0; i < levelNodeArray.Length; i++)
		{
			LevelNode1 levelNode = levelNodeArray[i];
			// Returns the first found node not yet tracked, after adding it to NonPlacedNodes and
			// recording its use. Returns null when every node found is already tracked.
			if (!this.NonPlacedNodes.Contains(levelNode))
			{
				this.NonPlacedNodes.Add(levelNode);
				LevelGenManager.TheLevelGenManager.RecordLevelUseID(this.sceneIndex, levelNode.name, levelNode.nodeClass);
				return levelNode;
			}
		}
		return null;
	}

	protected override void BuildValidNodeList()
	{
		// For example, roomIndexStart 10 and TotalRooms 3 give 10, 11 and 12, minus the start
		// node, the end node and any index in Skip. An index is added only when Skip is non-null.
		for (int i = this.roomIndexStart; i < this.roomIndexStart + this.TotalRooms; i++)
		{
			if (i != this.startingNode && i != this.endingNode && (this.Skip != null && !Enumerable.Contains<int>(this.Skip, i)))
			{
				this.ValidNodes.Add(i);
			}
		}
		// The manager reshapes the list using the combined first- and second-pass counts.
		this.ValidNodes = LevelGenManager.TheLevelGenManager.AdjustValidNodes(this.ValidNodes, (this.FirstPassCount + this.SecondPassCount));
	}

	protected override bool TryExhuastAllPermutations(LevelNode1 node1, LevelNode1 node2, List<LevelNode1> RelevantRoomsForCollision = null)
	{
		List<DoorWay1> node1Doors = Enumerable.ToList<DoorWay1>(node1.readonlyDoors);
		List<DoorWay1> node2Doors = Enumerable.ToList<DoorWay1>(node2.readonlyDoors);
		// Keeps one door for each distinct Dimension and tries the widest (largest x) first.
		List<DoorWay1> doorsBySize = Enumerable.ToList<DoorWay1>(Enumerable.Select<IGrouping<Vector2, DoorWay1>, DoorWay1>(Enumerable.GroupBy<DoorWay1, Vector2>(node1Doors, (DoorWay1 n) => n.Dimension), (IGrouping<Vector2, DoorWay1> n) => Enumerable.First<DoorWay1>(n)));
		doorsBySize = Enumerable.ToList<DoorWay1>(Enumerable.OrderByDescending<DoorWay1, float>(doorsBySize, (DoorWay1 d) => d.Dimension.x));
		List<DoorWay1>.Enumerator enumerator = doorsBySize.GetEnumerator();
		while (enumerator.MoveNext())
		{
			DoorWay1 current = enumerator.Current;
			// A door counts only when it is unattached and exactly matches the current size.
			List<DoorWay1> node1FreeDoors = Enumerable.ToList<DoorWay1>(Enumerable.Where<DoorWay1>(node1Doors, (DoorWay1 d) => (d.Dimension != current.Dimension ? false : !d.attached)));
			List<DoorWay1> node2FreeDoors = Enumerable.ToList<DoorWay1>(Enumerable.Where<DoorWay1>(node2Doors, (DoorWay1 d) => (d.Dimension != current.Dimension ? false : !d.attached)));
			if (node1FreeDoors.Count < 1 || node2FreeDoors.Count < 1)
			{
				continue;
			}
			List<DoorWay1> node2UntriedDoors = new List<DoorWay1>(node2FreeDoors);
			while (node1FreeDoors.Count > 0)
			{
				DoorWay1 node1Door = node1FreeDoors[LevelGenManager.Random.Next(0, node1FreeDoors.Count)];
				// Each node1 door is tried against every free node2 door again. A node2 door that
				// fails is dropped, and the node1 door is dropped once all node2 doors fail.
				node2UntriedDoors = new List<DoorWay1>(node2FreeDoors);
				while (node2UntriedDoors.Count > 0)
				{
					DoorWay1 node2Door = node2UntriedDoors[LevelGenManager.Random.Next(0, node2UntriedDoors.Count)];
					if (RelevantRoomsForCollision == null)
					{
						RelevantRoomsForCollision = this.PlacedNodes[0];
					}
					// Only the first room in the collision list is passed to the snap check.
					RelevantRoomsForCollision = RelevantRoomsForCollision.GetRange(0, 1);
					if (!node1.SnapToMyDoor(node1Door, node2, node2Door, RelevantRoomsForCollision.ToArray(), true))
					{
						node2UntriedDoors.Remove(node2Door);
					}
					else
					{
						// The first snap that succeeds records node1's door and ends the search.
						// The method returns false when no pair of any size fits.
						this.connectedDoorWays.Add(node1Door);
						return true;
					}
				}
				node1FreeDoors.Remove(node1Door);
			}
		}
		return false;
	}
}
