/*
 * Plays frame-by-frame sprite animations on a SpriteRenderer. SpriteAnimator holds a list of
 * SpriteAnimation clips and copies the current clip's frame to the renderer every frame, advancing
 * the clip's time only while playing. A clip must be selected before Update runs. SpriteAnimation
 * keeps a playhead index and a store of elapsed seconds, which it turns into whole frame steps.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

[RequireComponent (typeof(SpriteRenderer))]
public class SpriteAnimator : MonoBehaviour {
	
	public SpriteRenderer myRenderer;
	
	public List<SpriteAnimation> Animations = new List<SpriteAnimation>();
	
	private SpriteAnimation currentAnim;
	public int AnimationToLoadOnStart;
	public bool playOnStart;
	public bool stopUpdating;
	
	private bool Playing =false;

	// Use this for initialization
	void Start () {
		myRenderer = gameObject.GetComponent<SpriteRenderer>();
		// A negative index leaves no clip selected.
		if(AnimationToLoadOnStart>=0){
			SetAnimation(AnimationToLoadOnStart);
			if(playOnStart){
				Play ();
			}
		}
	}
	
	// Update is called once per frame
	void Update () {
		if(stopUpdating)
			return;
		// getCurrentFrame needs at least one sprite in the clip.
		myRenderer.sprite =	currentAnim.getCurrentFrame();


		if(Playing){
			currentAnim.UpdateTime();
		}
			
	}

	
	public SpriteAnimation getCurrentAnim(){
		return currentAnim;
		
	}
	
	public void Play(){
		Playing = true;
	}
	public void Stop(){
		Playing = false;
	}
	
	public bool isPlaying(){
		return Playing;
	}

	public void StepForward(){
		currentAnim.setPlayHeadRelative(1);
	}
	public void StepBackwards(){
		currentAnim.setPlayHeadRelative(-1);
	}
	
	
	public void SetAnimation(int i){
		currentAnim =Animations[i];
	}
	
	/// <summary>
	/// Picks the first clip whose Name matches; with no match the current clip stays.
	/// </summary>
	public void SetAnimation(string animName){
		foreach(SpriteAnimation temp in Animations){
			if(temp.Name.Equals(animName)){
				currentAnim = temp;
				return;
			}
			
		}
		Debug.Log("No Animation With the name "+animName);
	}
	
	
	public SpriteAnimation getAnimationWithName(string animName){
		foreach(SpriteAnimation temp in Animations){
			if(temp.Name.Equals(animName)){
				return temp;
			}
			
		}
		Debug.Log("No Animation With the name "+animName);
		return null;
	}
	
	
	
}

[Serializable]
public class SpriteAnimation {

	
		
	public string Name;
	public List<Sprite> Sprites = new List<Sprite> ();
	public int FrameRate=10;
	public bool Loop;
	/// <summary>
	/// Seconds elapsed that have not yet been turned into frame steps.
	/// </summary>
	private float deltaHolder =0;
	private Sprite currentFrame;
	private int Playhead=0;
	
	/// <summary>
	/// FrameRate seen at the end of the last UpdateTime; a different value resets the stored time.
	/// </summary>
	private int _LastFramesRate;

	
	public void resetPlayHead(){
		Playhead=0;
		setCurrentFrame(0);
	}
	
	public void setPlayHead(int i){
		Playhead = i;
		setCurrentFrame(i);
	}
	
	public void setDeltaHolder(float f ){
		deltaHolder =f;
	}
	
	public float getDeltaHolder(){
		return deltaHolder;
	}
	
	public void setPlayHeadRelative(int i){
		
		// Stepping past either end wraps around, so stepping back from frame 0 of five gives frame
		// 4.
		Playhead= Wrap(Playhead+i,0,Sprites.Count-1);
		
		
		setCurrentFrame(Playhead);
	}

	/// <summary>
	/// Maps numIn into the inclusive range. Example with 0..4: diff is 5, so -1 is raised by 5 and
	/// returns 4, while 7 returns 0 + 7 % 5 = 2.
	/// </summary>
	public static int Wrap(int numIn, int lowerBound, int higherBound) { 
	
		if(numIn<0){
			Debug.Log(numIn+"  num");
			Debug.Log(lowerBound+"   low");
			Debug.Log(higherBound+"   high");
		}
		
		int diff =higherBound-lowerBound+1;

		if(numIn<lowerBound){
			numIn+=diff*((lowerBound-numIn)/diff+1);
		}
		if(numIn<0){
			Debug.Log("out  "+(lowerBound + (numIn - lowerBound) % diff));
		}


	
		return lowerBound + (numIn - lowerBound) % diff; 
	}

	
	
	private void setCurrentFrame(int i){
		currentFrame = Sprites[i];
	}
	
	public Sprite getCurrentFrame(){
		if(currentFrame==null){
			currentFrame = Sprites[0];
		}	
		return currentFrame;
	}
	
	public int getCurrentFrameIdex(){
		return Playhead;
	}
	
	public void UpdateTime(){
		int frameRate = FrameRate;
		int dir =1;
		HandleFrameRateChange();
		deltaHolder+=Time.deltaTime;
		// A negative FrameRate plays backwards; the sign is flipped for the timing math and
		// restored before setPrevFrameRate, so it does not count as a rate change.
		if(FrameRate<0){
			dir =-1;
			FrameRate *=-1;
		}

		float frameWait = (1f/FrameRate);

		int frameCounts =0;
		
		if(deltaHolder>frameWait){
			// Example: FrameRate 10 gives a frameWait of 0.1, so 0.25 s stored gives frameCounts 2
			// and leaves 0.05 s.
			frameCounts =(int)(deltaHolder/frameWait);
		}
		bool culmulativeOverflow =false;
		
		if(frameCounts>0){
			if(Loop){
				setPlayHeadRelative(dir*frameCounts);
			}
			else{
				// A non-looping clip stops on its last frame, and the stored time is then kept
				// rather than reduced.
				if(Playhead+frameCounts>Sprites.Count-1){
					setPlayHead(Sprites.Count-1);
					culmulativeOverflow =true;
				}

				else {
					setPlayHeadRelative(dir*frameCounts);
				}
			}
			if(!culmulativeOverflow){
				deltaHolder -= frameCounts * frameWait;
			}

		}
		FrameRate = frameRate;
		setPrevFrameRate();
	}
	
	private void HandleFrameRateChange(){
		if(_LastFramesRate != FrameRate)
		{
			deltaHolder=0;
		}
	}
	
	private void setPrevFrameRate(){
		_LastFramesRate =FrameRate;
	}
	public void UpdateTime(int ForcedFrameRate){
		HandleFrameRateChange();
		deltaHolder+=Time.deltaTime;
		if(FrameRate<0){
			FrameRate =0;
		}
		// ForcedFrameRate replaces FrameRate for timing; a looping clip wraps with modulo,
		// otherwise the playhead stops on the last frame.
		float frameWait = 1f/ForcedFrameRate;
		int frameCounts =0;
		
		if(deltaHolder>frameWait){
			frameCounts =(int)(deltaHolder/frameWait);
		}
		
		if(frameCounts>0){
			if(getCurrentFrameIdex()+frameCounts>=Sprites.Count){
				if(Loop)
				{
					setPlayHead((getCurrentFrameIdex()+frameCounts)%Sprites.Count);
				}
				else
				{
					setPlayHead(Sprites.Count-1);
				}
				
			}else{
				setPlayHeadRelative(frameCounts);
			}
			deltaHolder -= frameCounts * frameWait;
		}
		setPrevFrameRate();
	
	}
	
}
