/*
 * A sky screen that shows a cubemap chosen by the level until its HealthHandler reports death. It
 * then breaks visually and plays random glitch animations until a six-frame static pattern takes
 * over for good. Start hooks OnDied and applies the skybox for zoneLevel - 1. Each Update,
 * GlitchAndSwitch picks a weighted pattern when its timer expires. Animate then plays that
 * pattern's frames at fps into "_MainTex2". When a non-static pattern ends, Animate picks a random
 * skybox. Setting RandomizeGlass triggers the break by hand.
 */
using UnityEngine;
using System.Collections.Generic;

[RequireComponent(typeof(HealthHandler))]
public class SkyScreenController : MonoBehaviour {

	[System.Serializable]
	public class ScreenAnimation{
		public Texture[] Animation;
		public int IndexToSwapOn;
	}
	[System.Serializable]
	public struct SkyboxSettings{
		public Cubemap Cubemap;
		public Color ScreenEmit;
	}
	/// <summary>
	/// Looping glitch sound started on death and destroyed when the static pattern appears.
	/// </summary>
	private AudioSource glitching;
	public int fps;
	protected float fpsTime;
	protected float timeCounter;
	protected bool canGlitch;

	[SerializeField]
	protected List<SkyboxSettings> Skyboxes;
	[SerializeField]
	protected ScreenAnimation[] StaticPatterns;
	protected int currentFrame = 0;

	protected MeshRenderer myRenderer;
	protected Light myLight;
	protected HealthHandler myHealth;
	private string[] breakAudio = {
		"Complex_SkyScreen_Break_01",
		"Complex_SkyScreen_Break_02"
	};

	public bool RandomizeGlass;

	protected ScreenAnimation currentAnim;

	public float minGlitchTime = 1f;
	public float maxGlitchTime = 6f;
	protected float lastGlitchTime = -1f;
	/// <summary>
	/// Multiplies the first pattern's weight: 1 for the first pick, then 0, so pattern 0 can only
	/// be chosen on the first pick.
	/// </summary>
	protected int firstPick = 1;



	// Use this for initialization
	void Start () {
		myLight = GetComponentInChildren<Light>();

		myRenderer = GetComponent<MeshRenderer>();
		myHealth = GetComponent<HealthHandler>();
		myHealth.DiedCallbacks += OnDied;

		if (LevelGenManager.TheLevelGenManager != null) {
			// zoneLevel 1 selects the first Skyboxes entry, so zoneLevel must be at least 1 and
			// within the list.
			SetSettingsToLevel(LevelGenManager.zoneLevel - 1);
		}
	}

	void Update(){
		if (RandomizeGlass) {
			RandomizeGlass = false;
			OnDied();
		}
		GlitchAndSwitch();
		Animate();
	}
	void GlitchAndSwitch(){
		if (!canGlitch)
			return;
		
		if(lastGlitchTime < Time.time){
			currentAnim = SeededRandom.GetWeightedSeededRandom<ScreenAnimation>(StaticPatterns, new int[]
				{
					25*firstPick,
					25,
					25,
					25
				
				}, Random.value);
			// A pattern with exactly 6 frames counts as static. It stops further picks, ends the
			// glitch sound and whitens the reflection and light. Any other pattern schedules the
			// next pick minGlitchTime to maxGlitchTime seconds later.
			if (currentAnim.Animation.Length != 6) {
				lastGlitchTime = Time.time + Random.Range (minGlitchTime, maxGlitchTime);
			} else {
				lastGlitchTime = float.MaxValue;
				Destroy(glitching);
				Strafe_Utils.PlayAudioAt("Complex_SkyScreen_GlitchingEnd", transform.position, 1f, 1f, 0f, StrafeMan_Controller.playerComponent.sounds.EnvironmentReactions, true, 1f, 1.01f, 0);
			}
			if(firstPick == 1)
				firstPick = 0;
			if(currentAnim.Animation.Length == 6)
			{
				Debug.Log("Static");
				myRenderer.material.SetColor("_ReflectColor", Color.white);
				myRenderer.material.SetTexture("_Cube", null);
				myLight.color = Color.white;
			}
		}
	}

	void OnDied(){
		if (myRenderer != null) {
			Strafe_Utils.PlayAudioAt(breakAudio[Random.Range(0, breakAudio.Length)], transform.position, 1f, 1f, 0f, StrafeMan_Controller.playerComponent.sounds.EnvironmentReactions, true, 1f, 1.01f, 0);

			myRenderer.material.SetColor("_Color", new Color(1, 1, 1, .4f));
			// A random offset in [-2, 2) and a scale sign flipped per axis make each break look
			// different.
			myRenderer.material.SetTextureOffset("_MainTex", new Vector2(Random.value * 4 - 2, Random.value * 4 - 2));
			myRenderer.material.SetTextureScale("_MainTex", new Vector2(.034f * Mathf.Sign(Random.value - .5f), .034f * Mathf.Sign(Random.value - .5f)));
			canGlitch = true;
			glitching = Strafe_Utils.PlayAudioAt("Complex_SkyScreen_Glitching", transform.position, 1f, 1f, 0f, StrafeMan_Controller.playerComponent.sounds.EnvironmentReactions, false, 1f, 1.01f, 0);
			glitching.loop = true;
			// Setting this to now makes the first pick happen on the next GlitchAndSwitch.
			lastGlitchTime = Time.time;
		}
	}

	private void Animate(){
		// At fps 12 each frame lasts about 0.083 seconds.
		fpsTime = 1f / fps;

		if (currentAnim != null) {
			if(currentFrame < currentAnim.Animation.Length){
				myRenderer.material.SetTexture ("_MainTex2", currentAnim.Animation [currentFrame]);
			}

			timeCounter += Time.deltaTime;
			// Advances at most one frame per Update, keeping the leftover time through the modulo.
			if (timeCounter / fpsTime > 1) {
				currentFrame++;
				timeCounter %= fpsTime;
				if (currentAnim.Animation.Length == 6) {
					float rand = UnityEngine.Random.value+ 0.4f;
					// Static flickers the light's brightness between 0.4 and 1.4 on each frame.
					myLight.color = new Color(rand, rand, rand, 1f);
				}
				// Static loops forever; any other pattern clears and switches the screen to a
				// random skybox.
				if (currentFrame >= currentAnim.Animation.Length) {
					if(currentAnim.Animation.Length == 6){ 
						currentFrame = 0;
					}else{
						currentFrame = 0;
						currentAnim = null;

						myRenderer.material.SetTexture("_MainTex2", null);
						SkyboxSettings skyBoxOption = SeededRandom.GetSeededRandom<SkyboxSettings>(Skyboxes, Random.value);
						myRenderer.material.SetTexture ("_Cube", skyBoxOption.Cubemap);
						myLight.color = skyBoxOption.ScreenEmit;
					}
					
				}
			}
		}
	}

	protected void SetSettingsToLevel(int index)
	{
		SkyboxSettings c = Skyboxes[index];

		if (myLight != null)
			myLight.color = c.ScreenEmit;

		if (myRenderer != null)
			myRenderer.sharedMaterial.SetTexture ("_Cube", c.Cubemap);
	}

}
