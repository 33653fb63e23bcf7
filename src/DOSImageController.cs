/*
 * Reveals a still image as if loaded line by line. OnEnable shows Images[CurrentSprite] at native
 * size and sizes the blocker to cover it. Update then slides the blocker down DistanceToDraw at
 * random intervals while a looping sound plays. OnDisable resets everything so the reveal restarts
 * on the next enable.
 */
using UnityEngine;
using UnityEngine.UI;

public class DOSImageController : BaseMenuController {
	
	public Sprite[] Images;
	public Image MyImage;
	public RectTransform MyImageRect;
	
	[HideInInspector]
	public int CurrentSprite;
	
	public float MinDrawSpeed = 0.01f;
	public float MaxDrawSpeed = 0.25f;
	float NextDraw;
	public float DistanceToDraw = 4f;
	float Timer;
	float DistanceDrawn;
	
	public RectTransform ImageBlocker;
	
	public AudioClip LoadingSound;
	AudioSource MyAudio;
	public UnityEngine.Audio.AudioMixerGroup Mixer;
	
	protected override void Start(){
		base.Start();
		NextDraw = Random.Range(MinDrawSpeed, MaxDrawSpeed);
	}
	
	void OnEnable(){
		MyImage.sprite = Images[CurrentSprite];
		MyImage.SetNativeSize();
		ImageBlocker.sizeDelta = MyImageRect.sizeDelta;
		// Images taller than 350 are scaled by 2, others by 3.
		if(ImageBlocker.sizeDelta.y > 350){
			transform.localScale = Vector3.one * 2;
		}else{
			transform.localScale = Vector3.one * 3;
		}
	}
	
	void Update(){
		if(DistanceDrawn < ImageBlocker.sizeDelta.y){
			// Unscaled time keeps the reveal running while the game's time scale is zero.
			Timer += Time.unscaledDeltaTime;
			if(Timer >= NextDraw){
				Timer = 0f;
				NextDraw = Random.Range(MinDrawSpeed, MaxDrawSpeed);
				// Sprite index 17 is revealed without the loading sound.
				if(MyAudio == null && CurrentSprite != 17){
					MyAudio = Strafe_Utils.PlayAudioAt(LoadingSound, transform.position, 1f, 1f, 0f, Mixer);
					MyAudio.loop = true;
					MyAudio.spatialBlend = 0;
				}
				// With a 400-tall image and the default 4 units per step, the reveal takes 100
				// steps, each 0.01 to 0.25 s apart.
				DistanceDrawn += DistanceToDraw;
				ImageBlocker.localPosition = new Vector3(ImageBlocker.localPosition.x, ImageBlocker.localPosition.y - DistanceToDraw, ImageBlocker.localPosition.z);
			}
		}else{
			if(MyAudio != null){
				Destroy(MyAudio);
			}
		}
	}
	
	void OnDisable(){
		Timer = 0;
		if(MyAudio != null){
			Destroy(MyAudio);
		}
		ImageBlocker.localPosition = new Vector3(0, 0, 0);
		DistanceDrawn = 0;
	}
}
