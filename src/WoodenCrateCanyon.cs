/*
 * WoodenCrate variant whose spawn ID is crate_openable.
 */
using UnityEngine;

public class WoodenCrateCanyon : WoodenCrate {

	public override string SpawnID
	{
		get { return "crate_openable"; }
	}
}
