/*
 * Toggles a light on and off at random intervals. At each toggle it can play a sound and switch a
 * renderer between on and off materials to match the light. PickNextFlick both syncs the material
 * and schedules the next toggle.
 */
using UnityEngine;
using UnityEngine.Audio;

public class SimpleFlicker : MonoBehaviour {
	[SerializeField]
	public Light MyLight;
	[SerializeField]
	public Renderer NeedsMaterialSwitched;
	[SerializeField]
	public Material OnMaterial;
	[SerializeField]
	public Material OffMaterial;

	[SerializeField]
	public float MinFlickerTime;
	[SerializeField]
	public float MaxFlickerTime;
	[SerializeField]
	public bool OnBias;
	[SerializeField]
	public bool OffBias;
	[SerializeField]
	public float BiasMultiplier = 0.5f;

	protected float NextFlicker = -1;
	protected bool is_On;

	public AudioClip sound;
	public AudioMixerGroup group;

	void Start ()
	{
		PickNextFlick();
		is_On = MyLight.enabled;
	}

	void Update ()
	{
		if (Time.time > NextFlicker)
		{
			MyLight.enabled = !MyLight.enabled;
			if (sound != null) {
				Strafe_Utils.PlayAudioAt(sound, transform.position, 0.1f, 1000f, 0f, group, true, 1f, 1.01f, 0);
			}
			PickNextFlick();
		}
	}

	/// Picks the next time.
	protected void PickNextFlick ()
	{
		is_On = MyLight.enabled;
		if (is_On && NeedsMaterialSwitched != null)
			NeedsMaterialSwitched.sharedMaterial = OnMaterial;
		else if (NeedsMaterialSwitched != null)
			NeedsMaterialSwitched.sharedMaterial = OffMaterial;
		// Biased upper bound is Min + (Max - Min) * BiasMultiplier. For example, Min 0.2, Max 1
		// and multiplier 0.5 give 0.6, so the next interval is drawn from 0.2 to 0.6 instead of
		// 0.2 to 1.
		float f = MaxFlickerTime - MinFlickerTime;

		f *= BiasMultiplier;

		f = MinFlickerTime + f;

		// OnBias shortens the time the light stays off, and OffBias shortens the time it stays on.
		if(!is_On && OnBias || is_On && OffBias)
			NextFlicker = Time.time + Random.Range (MinFlickerTime, f);
		else
			NextFlicker = Time.time + Random.Range (MinFlickerTime, MaxFlickerTime);
	}

	public void SetOffMaterial()
	{
		if(NeedsMaterialSwitched != null)
			NeedsMaterialSwitched.sharedMaterial = OffMaterial;
	}
	
	public void SetOnMaterial()
	{
		if(NeedsMaterialSwitched != null)
			NeedsMaterialSwitched.sharedMaterial = OnMaterial;
	}
}
