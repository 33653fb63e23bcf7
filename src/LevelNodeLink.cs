/*
 * Holds a neighboring DoorWay1 together with the LevelNode1 it belongs to.
 */
using UnityEngine;

public class LevelNodeLink{

public DoorWay1 neighborDoor;
public LevelNode1 neighborNode;

public LevelNodeLink(DoorWay1 otherDoor, LevelNode1 otherNode){
	neighborDoor = otherDoor;
	neighborNode = otherNode;
	}
}
