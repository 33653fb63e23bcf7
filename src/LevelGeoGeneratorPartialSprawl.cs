/*
 * Inherits all of LevelGeoGenerator's room loading and placement unchanged, adding no members.
 */
using Pathfinding;
using UnityEngine;

public class LevelGeoGeneratorPartialSprawl : LevelGeoGenerator {
}
