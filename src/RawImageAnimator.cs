using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

//animates a raw image's uv rect based on sprite sheet locations
public class RawImageAnimator : MonoBehaviour {
	public int columns = 1;
	public int rows = 1;
	public bool loop = true;
	private int triggerIndex = -1;
	public int forcedFrame = -1;
	public int resetFrame = -1;
	public bool ForcesON = true;

	//number of frames to throw away from the end, useful if we have a bunch of empty frames at the end of our sheet
	public int NumberOfFramesToCullFromEnd = -1;

	public bool manualPlay = false;
	public bool manualPlayGo = false;
	public float xOffset = 0;
	public float yOffset = 0;
	public int fps = 0;
	[SerializeField]
	private int StartingFrame;

	public int[] framesToPlayAudio ;
	
	public List<int> framesToSkip = null ;
	public AudioSource audioToPlay ;
	public bool DestroyOnFinish = false ;
	public bool CanDestroyParent = false ;
	public bool DisableOnFinish = false ;
	public bool DisableParentOnFinish = false ;
	public bool resetOnEnable = false;
	private RawImage myRenderer;

	//time elapsed since the animation was enabled or last looped
	private float startTime;
	private bool played = false ;
	public bool finished = false ;
	
	private int loops = 0 ;

	public bool randomXRot ;
	public bool randomYRot ;
	public bool randomZRot ;

	public bool DontEffectScale ;
	public bool UseIllum ;

	//the material indices to effect this is for like aftershock, only the side has fun animate
	public int[] MatIndexToEffect ;

	protected bool Destroying ;
	
	//cache my renderer
	void Awake()
	{
		if(myRenderer == null) {
			myRenderer = this.gameObject.GetComponent<RawImage>(); 
		}

		//turn off the renderer while i'm in standby
		myRenderer.enabled = false;
	}
	
	void OnEnable()
	{
        Destroying = false ;
		loops= 0 ;
		finished = false ;
		//cache myrenderer if its not set
		if(myRenderer == null) {
			myRenderer = this.gameObject.GetComponent<RawImage>(); 
		}
		
		//turn off the renderer while i'm in standby
		myRenderer.enabled = false;
		
		//set the rot to something random each time this is created
		int randomX = 0 ;
		int randomY = 0 ;
		int randomZ = 0 ;

		if ( randomXRot )
		{
			randomX = 1 ;
		}
		if ( randomYRot )
		{
			randomY = 1 ;
		}
		if ( randomZRot )
		{
			randomZ = 1 ;
		}
		Vector3 RandomV = Random.insideUnitSphere ;

		transform.rotation = Quaternion.Euler( transform.rotation.eulerAngles + new Vector3( RandomV.x * randomX * 360, RandomV.y * randomY * 360, RandomV.z * randomZ * 360 ) ) ;
		
		startTime = 0 ;

		if ( NumberOfFramesToCullFromEnd == -1 )
		{
			NumberOfFramesToCullFromEnd = 0 ;
		}
	}

	protected void OnDisable()
	{
        if (DestroyOnFinish && !Destroying)
        {
            vp_Utility.Destroy(this.gameObject) ;
        }
	}
	
	public float getProgressPercent()
	{
		
		// Elapsed frames divided by the last frame index, e.g. 0.5 s at 12 fps on a 4x4 sheet
		// gives 6/15 = 0.4.
		float totalTime = startTime * fps ;
		
		float progress = totalTime / (rows*columns -1) ;
		progress += loops ;
		
		
		return progress ;
	}

	public void Play ()
	{
		manualPlayGo = true;
	}
	
	//update the position of the animation
	void Update()
	{
		if ( finished )
		{
			if ( DestroyOnFinish )
			{
                Destroying = true ;
                vp_Utility.Destroy(this.gameObject) ;
				if ( CanDestroyParent )
				{
					vp_Utility.Destroy(this.gameObject.transform.parent.gameObject) ;
				}
			}
			if ( DisableOnFinish )
			{
				this.gameObject.SetActive(false) ;
			}
			if ( DisableParentOnFinish )
			{
				transform.parent.gameObject.SetActive(false) ;
			}
			return ;
		}

		//only step forward on our fps tick if not manually controlled
		if(!manualPlay) {
			startTime+= Time.deltaTime ;
		}
		else {
			if( manualPlayGo == true) {
				startTime+= Time.deltaTime ;
			}
		}

		//get our current point in time for this animation
		int frame = StartingFrame + (int)(startTime * Mathf.Abs(fps));

		//skip any frames which I were told to skip
		if ( framesToSkip != null && framesToSkip.Count > 0 )
		{
			// Loops until a frame not on the skip list; a list holding every frame would never
			// exit.
			while ( framesToSkip.Contains ( frame % ( rows * columns ) ) )
			{
				frame++ ;
				startTime += 1f / Mathf.Abs(fps) ;
			}
		}

		if ( ForcesON && !myRenderer.enabled )
		{
			//turn on the render cause we in this guy
			myRenderer.enabled = true;
		}
		
		//if we are looping just pick our remainder based on my width
		if ( loop )
		{
			// loops rises once per cycle.
			int cycleFrames = (rows * columns) - NumberOfFramesToCullFromEnd ;
			if ( startTime * Mathf.Abs(fps) >= cycleFrames )
			{
				loops++ ;
				startTime -= (float)cycleFrames / Mathf.Abs(fps) ;
			}

			if ( this.NumberOfFramesToCullFromEnd != -1 )
			{
				// The -1 guard is only for safety; OnEnable already turns -1 into 0.
				frame %= (rows * columns) - NumberOfFramesToCullFromEnd;
			}
			else
			{
				frame %= (rows * columns);
			}			
			
			if ( fps < 0 )
			{
				// Negative fps plays the sheet backwards; frame 0 maps to the last cell.
				frame = rows * columns - 1 - frame ;
			}
		}

		//we are a run time only thing
		if ( !loop && startTime * fps > (rows * columns) - NumberOfFramesToCullFromEnd)	
		{
			if ( this.NumberOfFramesToCullFromEnd != -1 )
			{
				frame = (rows * columns ) - NumberOfFramesToCullFromEnd ;
			}
			else
			{
				frame = (rows * columns) ;
			}	

			//set me to the last frame
			frame -- ;
			
			//and stop animating me cause im done
			finished = true ;
		}

		if(forcedFrame != -1)
		{
			frame = forcedFrame;
		}

		if ( resetFrame != -1)
		{
			frame = resetFrame;
			resetFrame = -1 ;
		}
		
		// Nothing changes while the frame is unchanged, so audio fires once per frame entry.
		if(lastFrame == frame)
		    return;
		
		//build offset
		//v coordinate is the bottom of the image in opengl so we need to invert.
		Vector2 offset = new Vector2((1.0f + xOffset) / columns, (1.0f + yOffset) / rows);
		
		int uIndex = frame % columns;
		int vIndex = frame / columns;
		
		
		// Rows are counted from the top, so v is flipped: row 0 of a 4-row sheet starts at v =
		// 0.75.
		Vector2 newTextureCoods = new Vector2(uIndex * offset.x, 1.0f - offset.y - vIndex * offset.y); 

		if ( MatIndexToEffect == null || MatIndexToEffect.Length == 0 )
		{
			Rect curUVRect = myRenderer.uvRect ;
			myRenderer.uvRect = new Rect( newTextureCoods.x, newTextureCoods.y, curUVRect.width, curUVRect.height) ;

			curUVRect = myRenderer.uvRect ;
			if ( !DontEffectScale )
			{
				myRenderer.uvRect = new Rect( curUVRect.x, curUVRect.y, offset.x, offset.y ) ;
			}
		}
			
		// Leaving the frame that played audio re-arms it for the next visit.
		if ( triggerIndex != frame )
		{
			played = false ;
		}
		for ( int i = 0 ; i < framesToPlayAudio.Length ; i ++ )
		{
			if ( frame == framesToPlayAudio[i] && audioToPlay != null && !played )
			{
				audioToPlay.Play() ;

				played = true ;
				triggerIndex = frame;
			}
		}
		
		lastFrame = frame ;
	}

    protected int lastFrame = -1 ;

    public void setFrame(int f)
    {
        forcedFrame = f;
    }
}
