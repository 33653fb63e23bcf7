using UnityEngine;

public class PaxControls : MonoBehaviour {
	public Material mat;
	public GameObject Centertext;

	private float turnOffTime = 7.0f;
	private float nextTurnOff;
	private bool timedOut = false;

	protected Color c;

	void Start () {
		// MaxValue keeps the timeout off until Showing arms it for seven seconds.
		nextTurnOff = float.MaxValue;
	}
	public void Showing() {
		nextTurnOff = Time.time + turnOffTime;
	}
	// Update is called once per frame
	void Update () {
		c = mat.GetColor("_Color");
		if (Input.GetKey(KeyCode.I)) {
			c.a += 2.5f * Time.deltaTime;
		} else {
			c.a -= 2.5f * Time.deltaTime;
		}
		c.a = Mathf.Clamp01(c.a);

		if (c.a == 1.0f || Time.time > nextTurnOff) {
			if (Centertext != null) {
				Destroy(Centertext);
			}
		}

		mat.SetColor("_Color", c);
	}
}
