/*
 * Plays Movies[CurrentMovie] on a mesh, with its audio, fitted inside MaxWidth by MaxHeight. When
 * the audio clip's length is almost reached, it pauses the movie and closes the menu after a
 * delay.
 */
using UnityEngine;
using UnityEngine.UI;

public class DOSVideoController : BaseMenuController {

	public MovieTexture[] Movies;
	public int CurrentMovie = 0;
	public MeshRenderer Player;
	public AudioSource PlayerAudio;
	public float MaxWidth = 800;
	public float MaxHeight = 700;
	
	float TimeUntilEnd;
	float timer;
	bool AlreadyLeft;
	
	void OnEnable(){
		AlreadyLeft = false;
		// Fits width first, then height, keeping the aspect ratio. For example, 1000x600 becomes
		// 800x480, and 800x1000 becomes 560x700.
		float TargetWidth = Mathf.Clamp(Movies[CurrentMovie].width, 0, MaxWidth);
		float TargetHeight = Movies[CurrentMovie].height;
		if(TargetWidth < Movies[CurrentMovie].width){
			TargetHeight *= (TargetWidth / Movies[CurrentMovie].width);
		}
		if(TargetHeight > MaxHeight){
			float tempTargetHeight = TargetHeight;
			TargetHeight = Mathf.Clamp(TargetHeight, 0, MaxHeight);
			TargetWidth *= (TargetHeight / tempTargetHeight);
		}
		
		Player.transform.localScale = new Vector3(TargetWidth, TargetHeight, 1);
		Player.material.SetTexture("_MainTex", Movies[CurrentMovie]);
		PlayerAudio.clip = Movies[CurrentMovie].audioClip;
		PlayerAudio.Play();
		Movies[CurrentMovie].Play();
		
		// The end time comes from the audio clip's length, not the movie's.
		TimeUntilEnd = PlayerAudio.clip.length;
		timer = 0;
	}
	
	void Update(){
		timer += Time.unscaledDeltaTime;
		// Acts 0.15 s before the end; the delayed cancel is skipped if OnDisable has already set
		// AlreadyLeft.
		if(timer >= TimeUntilEnd - 0.15f){
			Movies[CurrentMovie].Pause();
			vp_Timer.In(1.5f, delegate{
				if(!AlreadyLeft)
				DOSScreenMenuController.Self.CancelCurrentMenu();
			});
		}
	}
	
	void OnDisable(){
		AlreadyLeft = true;
		Movies[CurrentMovie].Stop();
		PlayerAudio.Stop();
	}
}
