/*
 * Adds no members; all behaviour comes from LevelEnemySpawning.
 */
using UnityEngine;

public class LevelEarlySpawner : LevelEnemySpawning {
}
