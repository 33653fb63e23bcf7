// Stand-in for the Brave/Dungeonator engine of the crossover levels: Dungeon, DungeonData and RoomHandler (rooms as cell rectangles holding their auto-aim targets).
using System.Collections.Generic;
using UnityEngine;

namespace Dungeonator
{
	public class RoomHandler
	{
		public IntVector2 basePosition;
		public IntVector2 dimensions;
		public readonly List<BraveBehaviour> autoAimTargets = new List<BraveBehaviour>();

		public RoomHandler(IntVector2 basePosition, IntVector2 dimensions)
		{
			this.basePosition = basePosition;
			this.dimensions = dimensions;
		}

		public bool Contains(IntVector2 cell)
		{
			return cell.x >= basePosition.x && cell.y >= basePosition.y && cell.x < basePosition.x + dimensions.x && cell.y < basePosition.y + dimensions.y;
		}

		public void RegisterAutoAimTarget(BraveBehaviour target) { if (!autoAimTargets.Contains(target)) autoAimTargets.Add(target); }

		public void DeregisterAutoAimTarget(BraveBehaviour target) { autoAimTargets.Remove(target); }
	}

	public class DungeonData
	{
		public List<RoomHandler> rooms = new List<RoomHandler>();

		public RoomHandler GetAbsoluteRoomFromPosition(IntVector2 pos)
		{
			foreach (RoomHandler room in rooms)
				if (room.Contains(pos)) return room;
			return null;
		}
	}

	public class Dungeon : MonoBehaviour
	{
		public static bool IsGenerating;
		public DungeonData data = new DungeonData();
	}
}
