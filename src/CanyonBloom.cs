/*
 * Drives a glow effect tied to distance. While the object carrying Bloom is between min and max
 * distance and on the positive local-Y side of this object, bloom, the directional light and the
 * material's tint alpha fade with distance. Otherwise bloom is turned off each frame. While
 * CauseEarthQuakes is set, it can randomly start earthquakes. When the attached PlayerTrigger
 * fires, it stops the quake, turns bloom off and destroys this object.
 */
using UnityEngine;
using UnityStandardAssets.ImageEffects;

public class CanyonBloom : MonoBehaviour {

	public float min = 0.0f;
	public float max = 0.0f;
	public float startFadeOut = 0.0f;
	Bloom PlayerBloom;
	float bloomIntensity = 0.0f;
	float StartBloomIntensity;
	Material mat;
	protected float targetLightIntensity = 1.44f;

	public Light DirectionalLight;

	public bool CauseEarthQuakes = false;
	public Vector3 earthQuakeParams;
	protected PlayerTrigger triggered;

	void Start () {
		PlayerBloom = GameObject.FindObjectOfType<Bloom> ();
		PlayerBloom.enabled = false;
		// The scene's starting bloom intensity is the full value that the fade scales down from.
		bloomIntensity = PlayerBloom.bloomIntensity;
		this.StartBloomIntensity = this.bloomIntensity;
		this.mat = GetComponent<Renderer> ().material;
		triggered = GetComponent<PlayerTrigger>();
		this.triggered.triggerCallbacks += this.triggerFunction;
	}
	
	void Update () {
		float dist = Vector3.Distance (PlayerBloom.gameObject.transform.position, gameObject.transform.position);
		// Bloom is turned off every frame and only turned back on inside the range check.
		PlayerBloom.enabled = false;
		Vector3 playerPosition = this.gameObject.transform.InverseTransformPoint (PlayerBloom.transform.position);
		if (dist > min && dist < max && playerPosition.y > 0 ) {
				PlayerBloom.enabled = true;
				// t = (startFadeOut - dist) / range. Example: min 10, startFadeOut 30, dist 20
				// gives t 0.5, half bloom and half light. At startFadeOut bloom is full and the
				// light is off; farther out Lerp clamps t to 0.
				float range = this.startFadeOut - this.min;
				float newDist = (this.startFadeOut - dist);
				float intensity = Mathf.Lerp(this.StartBloomIntensity, 0.0f, (newDist/range));
				this.DirectionalLight.intensity = Mathf.Lerp(0.0f, this.targetLightIntensity, (newDist/range));
				PlayerBloom.bloomIntensity = intensity;
				this.mat.SetColor ("_TintColor", new Color (1, 1, 1, intensity/this.StartBloomIntensity));
			}
		if (this.CauseEarthQuakes == true && !StrafeMan_Controller.playerComponent.myEventHandler.Earthquake.Active) {
			// Chance per frame is deltaTime * 0.2, about one quake start per five seconds on
			// average.
			if(Time.deltaTime * 0.2f > UnityEngine.Random.value){
				StrafeMan_Controller player = StrafeMan_Controller.playerComponent;
				player.myEventHandler.Earthquake.TryStart (this.earthQuakeParams);
				// The rumble uses the third earthquake sound, so the player needs at least three.
				if(player.EarthQuakeSounds.Count > 2){
					AudioSource ambRump = Strafe_Utils.PlayAudioAt(player.EarthQuakeSounds[2], Vector3.zero,1.0f,1.0f,0.0f,null,true,1.0f,1.01f);
					if(player.EarthQuakeMixer != null){
						ambRump.outputAudioMixerGroup = player.EarthQuakeMixer;
					}
					// Parented here so the rumble source is destroyed along with this object.
					ambRump.transform.parent = this.transform;
				}
			}
		}
	}
	void triggerFunction(){
		StrafeMan_Controller.playerComponent.myEventHandler.Earthquake.Stop(0.0f);
		this.CauseEarthQuakes = false;

		this.PlayerBloom.enabled = false;
		Destroy (this.gameObject);
	}
}
