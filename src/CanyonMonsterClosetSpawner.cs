/*
 * Chooses a monster closet in a room. One random roll picks between canyon slide closets and all
 * others, then a random member of that group is returned.
 */
using UnityEngine;
using System.Collections.Generic;

public class CanyonMonsterClosetSpawner : LevelMonsterClosetSpawner {
	public float PercentageSlide = 0.5f;
	
	protected override MonsterCloset PickClosetInRoom(LevelNode1 room){
		List<MonsterCloset> CanyonSlide = new List<MonsterCloset>();
		List<MonsterCloset> otherCloset = new List<MonsterCloset>();
		foreach(MonsterCloset closet in room.MyClosets){
			if(closet is MonsterClosetCanyonSlide){
				CanyonSlide.Add(closet);
			} else {
				otherCloset.Add(closet);
			}
		}
		// Example: PercentageSlide 0.5 and a roll of 0.3 choose slides. If the chosen group is
		// empty, the other is not tried and null is returned.
		bool pick = LevelGenManager.Random.NextDouble() < this.PercentageSlide;
		if(pick && CanyonSlide.Count > 0){
			return CanyonSlide[LevelGenManager.Random.Next (0,CanyonSlide.Count)];
		} else if(otherCloset.Count > 0 && !pick){
			return otherCloset[LevelGenManager.Random.Next (0,otherCloset.Count)];
		}
		return null;
	}
}
