/*
 * Switches an alarm between off and on using the static On flag, which every instance shares. When
 * the flag changes, it swaps the material texture and toggles the spotlight; while the flag is on,
 * it scrolls the texture in minMove steps and spins the spotlight.
 */
using UnityEngine;

public class ComplexAlarm : MonoBehaviour {
	public float Speed;
	public MeshRenderer Renderer;
	public GameObject Spotlight;
	public Texture2D OffTexture;
	public Texture2D OnTexture;
	public static bool On = false;
	public float minMove;
	protected float curOffset = 0f;
	protected bool wasOn;
	void Start(){
		Spotlight.GetComponent<Light> ().enabled = false;
		Renderer.sharedMaterial.mainTexture = OffTexture;
	}
	void Update () {
		if (On && !wasOn) {
			Renderer.sharedMaterial.mainTexture = OnTexture;
            wasOn = true;
			Spotlight.GetComponent<Light>().enabled = true;
		}
		if (!On && wasOn) {
			Renderer.sharedMaterial.mainTexture = OffTexture;
			Spotlight.GetComponent<Light> ().enabled = false;
			wasOn = false;
		}
		if(!On){
			return;
		}
		curOffset += (Speed)*Time.deltaTime;

		// The offset wraps into 0..1 and is snapped down to a multiple of minMove. For example,
		// 0.37 with minMove 0.25 shows 0.25.
		curOffset %= 1;
		float part = curOffset%minMove;
		Renderer.sharedMaterial.mainTextureOffset = new Vector3 (curOffset-part, 0);
		// The spotlight turns Speed full turns per second about the axis halfway between up and
		// forward.
		float y = Speed * 360 * Time.deltaTime;
		Spotlight.transform.rotation = Spotlight.transform.rotation * Quaternion.AngleAxis(y,  Vector3.up + Vector3.forward);
	}
}
