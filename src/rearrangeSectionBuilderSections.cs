/*
 * Swaps two entries of the LevelNodeSectionBuilder's Sections on the same object when Switch is
 * ticked.
 */
using UnityEngine;

[ExecuteInEditMode]
public class rearrangeSectionBuilderSections : MonoBehaviour {
	public bool Switch;
	public int pos1 = -1;
	public int pos2 = -1;

	void Update () 
    {
        if (Switch)
        {
            Switch = false;
            LevelNodeSectionBuilder builder = GetComponent<LevelNodeSectionBuilder>();
            if (builder == null)
            {
                Debug.LogError("must use this component with a sectionbuilder on the same gameobjeact");
                return;
            }
            // Both indices must lie within Sections; the default of -1 does not, so they must be
            // set first.
            LevelSection first = builder.Sections[pos1];
            LevelSection second = builder.Sections[pos2];
            builder.Sections[pos2] = first;
            builder.Sections[pos1] = second;
        }
	}
}
