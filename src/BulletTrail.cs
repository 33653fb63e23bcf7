/*
 * Stretches the line renderer's second point along local z to the distance travelled since Start,
 * capped by maxTrailLength. Once the object is unparented and DrainSpeed is positive, the cap
 * shrinks each frame until the object is destroyed.
 */
using UnityEngine;

public class BulletTrail : MonoBehaviour {

	private LineRenderer line;
	private Vector3 startPosition;
	public float maxTrailLength = 100;
	public float DrainSpeed;

	// Use this for initialization
	void Start () {
		line = GetComponent<LineRenderer>();
		startPosition = transform.position;
	}

	void Update ()
	{
		if (DrainSpeed >0)
		{
			if (transform.parent == null)
			{
				maxTrailLength -= Time.deltaTime * DrainSpeed;
				if (maxTrailLength <=0)
					Destroy (this.gameObject);
			}
		}
		line.SetPosition(1, new Vector3(0, 0, Mathf.Min(maxTrailLength, Vector3.Distance(transform.position, startPosition)))); 
	}
}
