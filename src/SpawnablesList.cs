/*
 * Exposes one static list of ISpawnable shared by all instances; null until assigned.
 */
using System.Collections.Generic;
using UnityEngine;
public class SpawnablesList : MonoBehaviour
{
	[SerializeField]
	public static List<ISpawnable> Spawnables;
}
