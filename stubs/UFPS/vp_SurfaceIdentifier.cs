// Stand-in for vp_SurfaceIdentifier (UFPS): marks an object's surface type for footsteps and impacts.
using UnityEngine;

public class vp_SurfaceIdentifier : MonoBehaviour
{
	public int SurfaceID;
	public bool AllowDecals = true;
}
