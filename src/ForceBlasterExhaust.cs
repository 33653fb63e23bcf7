/*
 * Hides its exhaust effects on enable, then shows them and plays an exhaust sound TimeBetween
 * seconds after each successful fire reported by the player's event handler.
 */
using UnityEngine;
using UnityEngine.Audio;

public class ForceBlasterExhaust : MonoBehaviour {
	
	
	[SerializeField]
	textureAnimator[] ExhaustEffects;
	[SerializeField]
	AudioClip ExhaustSFX;
	[SerializeField]
	AudioMixerGroup Mixer;
	public float TimeBetween;
	
	
	void OnEnable () {
		StrafeMan_Controller.playerComponent.myEventHandler.Register(this);
		for (int i = 0; i < ExhaustEffects.Length; i++) {
			ExhaustEffects[i].gameObject.SetActive(false);
		}
	}
	void OnDisable () {
		StrafeMan_Controller.playerComponent.myEventHandler.Unregister(this);
	}
	
	/// <summary>
	/// The OnStart_ name matches the event handler it registers with; the sound plays at the first
	/// effect, so ExhaustEffects must not be empty.
	/// </summary>
	protected void OnStart_SuccessFire () {
		vp_Timer.In(TimeBetween, () => {
			Animate();
			Strafe_Utils.PlayAudioAt(ExhaustSFX, ExhaustEffects[0].transform.position, 1f, 1f, 0, Mixer, true, 1f, 1.01f, 0);}
			);
	}
	
	protected void Animate(){
		for (int i = 0; i < ExhaustEffects.Length; i++) {
			ExhaustEffects[i].gameObject.SetActive(true);
		}
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
