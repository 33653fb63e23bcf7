/*
 * Plasma gun shooter that creates a crosshair object in front of the player's camera on each
 * enable and destroys it on disable. Each fire sound is picked at random from three clips, and the
 * gun mesh is refreshed during the first ten LateUpdates.
 */
using System;
using System.Linq;
using UnityEngine;
using Random = UnityEngine.Random;

public class PlasmaGun_Shooter : vp_FPWeaponShooter
{
	public GameObject CrossHair;
	public GameObject visibleCrosshair;
	public Vector2 scale;
	public Vector3 CrossHair_ScreenPos = new Vector3(.506f, .5f, .2f);
	public AudioClip SecondFireSound;
	public AudioClip ThirdFireSound;


	/// <summary>
	/// Filled in Start from SoundFire and the two extra clips; PlayFireSound picks among all three.
	/// </summary>
	protected AudioClip[] fireSounds = new AudioClip[3];



	protected override void Start()
	{
		base.Start();
		fireSounds[0] = SoundFire;
		fireSounds[1] = SecondFireSound;
		fireSounds[2] = ThirdFireSound;
	}

	protected override void OnEnable()
	{
		base.OnEnable();
		visibleCrosshair = ((GameObject)GameObject.Instantiate(CrossHair));

		visibleCrosshair.transform.rotation = StrafeMan_Controller.playerComponent.myCamera.transform.rotation;
		// ViewportToWorldPoint uses CrossHair_ScreenPos.z as the distance in front of the camera.
		// After parenting, the local z is set to that same value again.
		visibleCrosshair.transform.position = StrafeMan_Controller.playerComponent.myCameraComponent.ViewportToWorldPoint(CrossHair_ScreenPos);
		visibleCrosshair.transform.parent = StrafeMan_Controller.playerComponent.myCamera.mainCamera.transform;

		visibleCrosshair.transform.localScale = new Vector3(scale.x, scale.y, 1f);
		visibleCrosshair.transform.localPosition = new Vector3(visibleCrosshair.transform.localPosition.x,
															visibleCrosshair.transform.localPosition.y,
															CrossHair_ScreenPos.z);
	
		
	}

	protected override void OnDisable()
	{
		base.OnDisable();
		Destroy(visibleCrosshair);
	}

	protected override void PlayFireSound()
	{
		if (this.Audio == null)
			return;

		Audio.clip = vp_Utility.RandomObject(fireSounds.ToList());
		
		// Pitch is scaled by Time.timeScale; with timeScale 0.5 and a range of 1 to 1.2, pitch
		// lands between 0.5 and 0.6.
		this.Audio.pitch = Random.Range(SoundFirePitch.x, SoundFirePitch.y) * Time.timeScale;
		this.Audio.Play();
	}

	/// <summary>
	/// Counts the LateUpdates that still call Refresh. It starts at ten per instance and is not
	/// reset on re-enable.
	/// </summary>
	int needFresh = 10;
	protected override void LateUpdate()
	{
		base.LateUpdate();
		//refresh the gun mesh
		if (needFresh > 0)
		{
			Refresh();
			--needFresh;
		}
	}

}
