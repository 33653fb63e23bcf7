/*
 * Runs a one-shot lighting scare when the attached PlayerTrigger fires. The primary light breaks,
 * the screen shakes, and ambient lighting fades to black over three seconds. Every other
 * AreaLightSwitch and BrokenLight in the scene is then broken, set flickering or switched off at
 * random. The fade and the light pass run as two side-by-side coroutines, and the light pass ends
 * by turning the player's HUD light on.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class LightGag : MonoBehaviour {
	protected PlayerTrigger Trigger;
	public GameObject PrimaryLight;

	[Tooltip("Fixture + Area Lights")]
	public float ChanceLightOff;
	[Tooltip("Fixture Only")]
	public float ChanceLightBreak;
	[Tooltip("Fixture + Area Lights")]
	public float ChanceFlickering;
  public float GagStepLength = .2F;
  public float LightProcessedPerStep = 10;
  
	/// <summary>
	/// Paired with OnDisable, so re-enabling does not subscribe PerformGag twice.
	/// </summary>
	void OnEnable(){
		Trigger = gameObject.GetComponent<PlayerTrigger>();
		if(Trigger != null){
			Trigger.triggerCallbacks += PerformGag;
		}

		PrimaryLight.GetComponent<BrokenLight>().SetFlicker();
	}

	void OnDisable(){
		if(Trigger != null){
			Trigger.triggerCallbacks -= PerformGag;
		}
	}

	void PerformGag(){
		StrafeMan_Controller.playerComponent.ScreenShake(StrafeMan_Controller.playerComponent.transform, 0.02f, 1, 6);
		PrimaryLight.GetComponent<BrokenLight>().Break();
		StartCoroutine(PerformingGag());
		StartCoroutine(FadeAmbientLight());
	}

	public IEnumerator FadeAmbientLight()
	{
		// The three ambient colors blend from ambientLight toward black; for example, at 1.5 s
		// each is halfway.
		float TimeSpent = 0;
		Color from = RenderSettings.ambientLight;
		float intensity = RenderSettings.ambientIntensity;

		while (TimeSpent < 3)
		{
			TimeSpent += Time.deltaTime;
			RenderSettings.ambientEquatorColor = Color.Lerp(from,Color.black,TimeSpent/3);
			RenderSettings.ambientGroundColor = Color.Lerp(from, Color.black, TimeSpent / 3);
			RenderSettings.ambientSkyColor = Color.Lerp(from, Color.black, TimeSpent / 3);

			RenderSettings.ambientIntensity = Mathf.Lerp(intensity, 0, TimeSpent / 3);

            yield return new WaitForEndOfFrame();
		}

		// Also clears ambientLight itself, which the loop never writes.
		RenderSettings.ambientLight = Color.black;
		RenderSettings.ambientEquatorColor = Color.black;
		RenderSettings.ambientGroundColor = Color.black;
		RenderSettings.ambientSkyColor = Color.black;
		RenderSettings.ambientIntensity = 0;
	}
	
	protected IEnumerator PerformingGag()
	{
		List<IBreakableLight> lights = new List<IBreakableLight>();

		AreaLightSwitch[] AreaLights = FindObjectsOfType<AreaLightSwitch>();
		for (int i = 0;i < AreaLights.Length;i++)
		{
			lights.Add(AreaLights[i]);
		}

		BrokenLight[] BrokenLights = FindObjectsOfType<BrokenLight>();
		for (int i = 0; i < BrokenLights.Length; i++)
		{
			if (BrokenLights[i].gameObject != PrimaryLight)
			{
				lights.Add(BrokenLights[i]);
			}
		}


		lights.RandomizeList();

    // Overwrites the inspector value. A wait happens only once processed exceeds this threshold.
    // With GagStepLength 2 and 10 lights the threshold is 5, giving batches of 6 and one 2 s wait.
    // With the default 0.2 the threshold is five times the count, so no wait occurs.
    LightProcessedPerStep = lights.Count / GagStepLength;
    int processed = 0;
    for (int i = 0;i < lights.Count;i++)
		{
      if (processed > LightProcessedPerStep)
      {
        processed = 0;
        yield return new WaitForSeconds(GagStepLength);
      }
      processed++;

			bool broken = false;
			bool flickering = false;
			bool off = false;

			// Each chance is compared against a value in [0,1), so 0 never triggers and 1 or more
			// always does.
			if (LevelGenManager.Random.NextDouble() < ChanceLightBreak)
			{
				broken = true;
				lights[i].Break();
			}

			if (LevelGenManager.Random.NextDouble() < ChanceFlickering && !broken)
			{
				flickering = true;
				lights[i].SetFlicker();
			}

			// Rolled independently, so a broken or flickering light may also be switched off.
			if (LevelGenManager.Random.NextDouble() < ChanceLightOff )
			{
				off = true;
				lights[i].SetOff();
			}

			// A light that passes no roll is still switched off, so no light keeps its prior
			// state.
			if (!off && !broken && !flickering)
			{
				lights[i].SetOff();
			}
		}

		yield return new WaitForSeconds(0.5f + UnityEngine.Random.value * 2);

		StrafeMan_Controller.playerComponent.TurnOnHudLight();
	}
}
