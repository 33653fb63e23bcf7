using UnityEngine;

public class SimpleForward : MonoBehaviour
{
	private void Update()
	{
		if (!this.moving)
		{
			return;
		}
		if (!this.reverse)
		{
			// Movement follows world forward, not the object's own facing, at Speed units per
			// second.
			base.transform.position += Vector3.forward * Time.deltaTime * this.Speed;
			return;
		}
		base.transform.position -= Vector3.forward * Time.deltaTime * this.Speed;
	}

	public bool moving = true;

	public float Speed = 10f;

	public bool reverse;
}
