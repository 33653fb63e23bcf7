/*
 * Runs a tutorial step in which the player fills every child LookMeter by looking along it. From
 * 0.2 seconds after Start, each frame picks the meter the camera favours most, feeds it that
 * weight and zeroes a meter that lost focus. Progress counts only after a raycast has hit
 * centerCollider, and moving to another meter clears that readiness. Once all meters are complete,
 * the step plays its closing sounds and advances the tutorial, waiting for the intro clip if
 * needed.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Audio;

public class LookZoneController : MonoBehaviour
{
	[SerializeField]
	AudioClip CompletionClip;
	public AudioClip BarSound;
    public AudioClip FinalSound;
    public AudioMixerGroup group;
    bool barSoundPlayed = false;

	LookMeter[] lookMeters;
	LookMeter currentLookMeter;
	float delayedUpdate;

	bool lookZoneOver;

	float endingTimeForStartingClip;
    
	public Collider centerCollider;
	bool isReady;

	/// <summary>
	/// Starting at -1 makes the first weight play a tone.
	/// </summary>
	float soundWeight = -1;

	void Start()
	{
		lookMeters = GetComponentsInChildren<LookMeter>();
		delayedUpdate = Time.time + 0.2f;
	}

	void OnEnable()
	{
		StrafeMan_Controller.playerComponent.MyDescriptionText.ShowText("0249", false);
		endingTimeForStartingClip = Time.time + TutorialController.LeftoverAudioClipDuration;
	}

	void OnDisable()
	{
		StrafeMan_Controller.playerComponent.MyDescriptionText.WipeText();
	}

	void Update()
	{
		if(Time.time < delayedUpdate)
			return;

		var prevLookMeter = currentLookMeter;
		float lookMeterVal = UpdateFocusLookMeter();
		
		var camPos = StrafeMan_Controller.playerComponent.myCameraComponent.transform;
		Ray ray = new Ray(camPos.position, camPos.forward);
		RaycastHit hit;
		if(Physics.Raycast(ray, out hit, 20, Strafe_Utils.OnlyTheseLayers(LayerNumber.World)))
		{
			if(hit.collider == centerCollider)
				isReady = true;
		}

		// Until the centre has been looked at, every meter is held at 0.
		if(!isReady)
		{
			foreach(var lm in lookMeters)
				lm.MeterValue = 0;
			return;
		}

		if(currentLookMeter != null)
		{
			currentLookMeter.MeterValue = lookMeterVal;
			// A tone plays only when the weight has moved at least 0.07 from the last one sounded,
			// such as 0.30 to 0.37. Its pitch rises with the weight, so 0.6 gives 1.3.
			if(lookMeterVal + .07 <= soundWeight || lookMeterVal - .07 >= soundWeight)
			{
				barSoundPlayed = false;
				if(!barSoundPlayed)
				{
					var barSfx = Strafe_Utils.PlayAudioAt(BarSound, transform.position, 1, 3, 0, group);
					barSfx.pitch = 1 + lookMeterVal * 0.5f;
					soundWeight = lookMeterVal;
					barSoundPlayed = true;
				}
			}
		}
		
		if(prevLookMeter != null && currentLookMeter != prevLookMeter)
		{
			prevLookMeter.MeterValue = 0;
		}


		if(lookZoneOver == false)
		{
			int numCompleted = 0;
			for(int i = 0; i < lookMeters.Length; i++)
			{
				if(lookMeters[i].IsCompleted == true)
					numCompleted++;
			}

			if(numCompleted == lookMeters.Length)
			{
				lookZoneOver = true;

				// lookZoneOver keeps this from running twice. If the intro clip has ended, the
				// step finishes now; otherwise Invoke waits out the remaining time.
				if(Time.time > endingTimeForStartingClip)
				{
					PlayClipAndGotoNextState();
					return;
				}

				Invoke("PlayClipAndGotoNextState", endingTimeForStartingClip - Time.time);
			}
		}
	}

	/// <summary>
	/// Takes the meter with the highest positive weight, and on a tie the earlier one wins. It
	/// turns every light off, then relights only the chosen meter when ready. Moving from one meter
	/// to another meter, or to none, clears isReady.
	/// </summary>
	float UpdateFocusLookMeter()
	{
		Vector3 playerForward = StrafeMan_Controller.playerComponent.myCamera.transform.forward;
		LookMeter bestLookMeter = null;
		float bestLookMeterWeight = 0;
		for(int i = 0; i < lookMeters.Length; i++)
		{
			var lookMeter = lookMeters[i];
			var lookAtWeight = lookMeter.GetLookAtWeight(playerForward);
			if(lookAtWeight > bestLookMeterWeight)
			{
				bestLookMeterWeight = lookAtWeight;
				bestLookMeter = lookMeter;
			}
			lookMeter.SetLightActive(false);
		}

		if(currentLookMeter != bestLookMeter && currentLookMeter != null)
		{
			isReady = false;
		}
		currentLookMeter = bestLookMeter;

		if(currentLookMeter != null && isReady == true)
		{
			currentLookMeter.SetLightActive(true);
		}

		return  bestLookMeterWeight;
	}

	void PlayClipAndGotoNextState()
	{
        var FinalPoint = Strafe_Utils.PlayAudioAt(FinalSound, transform.position, 1, 1000, 0, group);
        FinalPoint.spatialBlend = 0;

		TutorialController.PlayClip(CompletionClip);
        TutorialSubtitles.Subs.CurrentSubtitle = 2;
        TutorialSubtitles.Subs.CurrentTime = 0;
        TutorialSubtitles.Subs.MySubtitles[TutorialSubtitles.Subs.CurrentSubtitle].PlayNow = true;
		TutorialController.GoToNextState(null);
	}

}
