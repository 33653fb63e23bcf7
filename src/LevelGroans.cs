/*
 * Plays ambient groan clips from a set chosen by the current zone. Update calls SetGroans when the
 * level changes. While groans are enabled and the level generator exists and is not generating,
 * Update also schedules PlayClip after a random delay. The betweenClips flag allows only one
 * pending Invoke at a time, and PlayClip clears it so the next Update schedules another.
 */
using UnityEngine;
using UnityEngine.Audio;

public class LevelGroans : MonoBehaviour {
	//groans are audio clips that are chosen informed by variable and random picks in various zones
	
	
	//audio clips
	
	//the level itself needs to be associated with groans. 
	
	public AudioClip[] icarusGroans;
	public AudioClip[] caveGroans;
	public AudioClip[] canyonGroans;
	public AudioClip[] canyonThunderGroans;
	public AudioClip[] complexGroans;
	
	public AudioMixerGroup groanGroup;
	public float groanMin;
	public float groanMax;
	
	private AudioClip[] groans;
	private AudioSource groan;
	private bool betweenClips;
	public bool groansEnabled=true;
	
	public static event EffectFromSound effectFromSound;
	
	protected int curLevel = 1;
	// Use this for initialization
	void Start () {
		groan = GetComponent<AudioSource>();
	}//start
	
	
	
	private void SetGroans()
	{
			
			
		// Each zone check is a separate if, so a zone that matches none keeps the previous clip
		// set. Canyon level 3 uses the thunder set.
		if(LevelGenManager.CurrentZone == LevelGenManager.eCurrentZone.Canyon)
		{
			
			if(LevelGenManager.zoneLevel==3)
			{
				SetClips(canyonThunderGroans);
			}
			else
			{
				SetClips(canyonGroans);
				
			}
		}
		if(LevelGenManager.CurrentZone == LevelGenManager.eCurrentZone.Cave)
		{
			SetClips(caveGroans);
		}
		if(LevelGenManager.CurrentZone == LevelGenManager.eCurrentZone.Complex)
		{
			SetClips(complexGroans);
		}
		if(LevelGenManager.CurrentZone == LevelGenManager.eCurrentZone.Icarus)
		{
			SetClips(icarusGroans);
		}
		
	}
	
	public void EnableGroans(bool enable)
	{
		groansEnabled = enable;
	}
	
	// Update is called once per frame
	void Update () {
		
	
			if(LevelGenManager.CurrentLevel != curLevel)
			{
				SetGroans();
				curLevel = LevelGenManager.CurrentLevel;
			}
		
		if(!betweenClips&& groansEnabled
		   &&LevelGenManager.TheLevelGenManager!=null
			&& !LevelGenManager.TheLevelGenManager.isGenerating)
		{
			// The delay is drawn between groanMin and groanMax seconds.
			Invoke ("PlayClip",Random.Range(groanMin,groanMax));
			betweenClips=true;
			
		}
	}
	
	public void SetClips(AudioClip [] clip)
	{
		groans = clip;
	}
	
	public void PlayClip()
	{
		betweenClips= false;
		if(groans==null)
				{
						betweenClips= false;						
						return;
				}
		if(groan!=null && groans.Length >0)
		{
			
			groan.spread=360;
			groan.clip =groans[Random.Range(0, groans.Length)];
			// Each play randomizes pan over the full stereo range, volume from .5 to .8 and pitch
			// from .8 to 1.2, so repeated clips sound different.
			groan.panStereo = Random.Range(-1f, 1f);
			
			groan.volume = Random.Range(.5f, .8f);
			groan.pitch = Random.Range(.8f,1.2f);	
			groan.outputAudioMixerGroup = groanGroup;
			groan.Play();
			
			// Subscribers receive the playing source after Play is called, and only when a clip
			// was actually set.
			if(effectFromSound!=null)
			{
				effectFromSound(groan);		
			   
			}
			betweenClips=false;
		}
		
		
	
	}
	
	public delegate void EffectFromSound( AudioSource source);
	
}//class
