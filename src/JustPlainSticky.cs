/*
 * A sticky body that can move to the object named "muzzle" when enabled and records when it has
 * stuck.
 */
using UnityEngine;

public class JustPlainSticky : StickyBody
{
	public bool hasStuck;

	public bool snapToMuzzle = true;

	void OnEnable()
	{
		if(snapToMuzzle)
		{
			transform.position = GameObject.Find("muzzle").transform.position;
		}
	}

	protected override void Calls()
	{
		base.Calls();
		hasStuck = true;
	}
}
