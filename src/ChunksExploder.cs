/*
 * Base explode hook that always reports failure; subclasses override TryExplode.
 */
using UnityEngine;

public class ChunksExploder : MonoBehaviour {


	public virtual bool TryExplode()
	{
		return false;
	}
}
