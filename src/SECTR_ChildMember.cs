using UnityEngine;

/// <summary>
/// An implicit member of a Sector that won't itself trigger the sectors in which are enclosed.
/// These members can receive data from external members, like Audio, Portals, Lighting, FOW,
/// Culling, or anything else implemented.
/// </summary>
public class SECTR_ChildMember : SECTR_Member
{
	protected override void _UpdateSectorMembership()
	{
		newSectors.Clear();
		leftSectors.Clear();

		// The only sector added is the nearest parent one, not any found from this object's
		// position.
		newSectors.Add(GetComponentInParent<SECTR_Sector>());

		InheritedChanged(leftSectors, newSectors);
	}
}
