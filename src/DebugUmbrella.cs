/*
 * Ticking Debug runs one umbrella collision test against the World layer and draws a green ray
 * toward each hit for three seconds.
 */
using UnityEngine;
 [ExecuteInEditMode]
public class DebugUmbrella : MonoBehaviour {
	public bool Debug;
	public int up;
	public int left;
	public float distance = 10;
	// Update is called once per frame
	void Update () {
		if (Debug)
		{
			Debug = false;
			var things = Spawner1.UmbrellaCollisionTest(transform.position,new Vector3(left,up,0), Vector3.up, distance, 60, Strafe_Utils.OnlyTheseLayers(new int[] { LayerNumber.World }));
			for (int i = 0; i < things.Length; i++)
			{
				if (things[i].collider != null)
				{
					// The bool field Debug hides the UnityEngine.Debug class here, hence the full
					// name; the rays are unit length and show direction only.
					UnityEngine.Debug.DrawRay(transform.position, (things[i].point - transform.position).normalized, Color.green, 3);
				}
			}
		}
	}
}
