/*
 * Deletes every active NodeLink2 object, children included, unless it sits under a MonsterCloset
 * or carries a GluttonJumpPoint, when Do is ticked.
 */
using UnityEngine;
using Pathfinding;

[ExecuteInEditMode]
public class removeRedundantNodeLinks : MonoBehaviour {
	public bool Do;

	void Update () 
    {
        if (Do)
        {
            Do = false;
            NodeLink2[] links = GameObject.FindObjectsOfType<NodeLink2>();
            foreach (NodeLink2 link in links)
            {
                // GetComponentInParent also checks the link's own object.
                if (link.GetComponentInParent<MonsterCloset>() == null && link.GetComponent<GluttonJumpPoint>() == null)
                {
                    Object.DestroyImmediate(link.gameObject);
                }
            }
        }
	}
}
