/*
 * Drives ending camera effects with DOTween. It eases the player camera's first child and the HUD
 * camera into place, shakes the first shaker while showing a flash object, and plays the end audio
 * fixed to the player camera. Update only reaches the shake, through the TestShake inspector
 * toggle.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.Audio;

public class EndCameraAnimator : MonoBehaviour
{
	public Transform CameraParent;

	public float LerpTime = 2f;

	public float HudLerpTime = 1f;

	public float HudLerpVal = 1f;

	public Ease ShakeEaseType;

	public float ShakeDuration = 3f;

	public float ShakeStrength = 1f;

	public int ShakeVibrato = 10;

	public float ShakeRandomness = 90f;

	public Transform[] Shakers;

	public GameObject FlashAnim;

	protected Transform playerCam;

	public bool TestShake;

	public AudioClip EndSequence;

	public AudioMixerGroup mixer;

	private void Start()
	{
	}

	private void Update()
	{
		if (this.TestShake)
		{
			// Cleared before shaking so one tick of the toggle gives one shake.
			this.TestShake = false;
			this.StartShake();
		}
	}

	private void EndAnimation()
	{
		this.playerCam = this.CameraParent.GetChild(0);
		Tweener tweener = this.playerCam.DOLocalMove(new Vector3(0.249f, 0.334f, 1.63f), this.LerpTime, false);
		Tweener tweener2 = StrafeMan_Controller.playerComponent.HudCamera.transform.DOLocalMoveZ(this.HudLerpVal, this.HudLerpTime, false);
		tweener.SetEase(Ease.InOutQuad);
		tweener2.SetEase(Ease.InOutQuad);
	}

	private void StartShake()
	{
		Tweener tweener = this.Shakers[0].DOShakePosition(this.ShakeDuration, this.ShakeStrength, this.ShakeVibrato, this.ShakeRandomness, false);
		tweener.SetEase(this.ShakeEaseType);
		this.FlashAnim.SetActive(true);
	}

	private void StartEndAudio()
	{
		AudioSource audioSource = Strafe_Utils.PlayAudioAt(this.EndSequence, base.transform.position, 1f, 5f, 0f, this.mixer, true, 1f, 1.01f, 0uL);
		// Parenting to the camera at zero offset keeps the sound on the player camera as it moves.
		audioSource.transform.parent = StrafeMan_Controller.playerComponent.myCamera.transform;
		audioSource.transform.localPosition = Vector3.zero;
	}
}
