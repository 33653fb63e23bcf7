using UnityEngine;

public class LoopColor : MonoBehaviour {
	public float speed;
	public Vector4 parameters;
	public string paramName;
	protected Renderer rend;

	// Use this for initialization
	void Start () {
		rend = GetComponent<Renderer>();
	}

	// Update is called once per frame
	void Update () {
		// Hue ping-pongs between 0 and parameters.x. Saturation, brightness and alpha come from y,
		// z and w.
		rend.material.SetColor (paramName, HSBColor.ToColor (new HSBColor (Mathf.PingPong (Time.time * speed, 
			parameters.x), parameters.y, parameters.z, parameters.w))); 
	}
}
