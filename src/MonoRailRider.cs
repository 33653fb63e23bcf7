using System.Collections.Generic;
using UnityEngine;
using Pathfinding;
using Pathfinding.RVO;
using Strafe;
using strafe.gameplay;
using strafe.LevelGen;

/// <summary>
/// Moves along a track's points in world space, speeding up while moving and slowing down when
/// stopped. When it reaches the last point it loops back to point 0.
/// </summary>
public class MonoRailRider : MonoBehaviour {
	
	public float MaxSpeed = 50;
	public float AccelSpeed = 10;
	public float DeccelSpeed = 10;
	/// <summary>
	/// The speed is clamped to the range 0 to MaxSpeed by Accel and Deccel.
	/// </summary>
	protected float speed = 5;
	public float LookForwardDistance = 1;
	public float rotSpeed = 20;
	public bool UseScalingRotSpeed;
	public float RotPerUnit = 1;
	
	public const string Movement = "Monorail_Loopable";
	private AudioSource MovementAudio;
	
	public TrackData FirstTrack;
	protected List<Vector3> currentTrackData;
	
	protected int currentPoint;
	

	public StrafeMan_Controller strafeman;
	
	public bool isMoving
	{
		get { return moving; }
	}
	
	protected bool moving = false;
	protected bool doneLoading = false;
	public bool AutoSetUp = true;
	public bool ForceSnapLoop = false;
	
	public bool DebugRunStart = false;
	protected bool setUp = false;
	protected bool AttmeptedAutoSetUp = false;
	
	protected Renderer myRenderer;
	
	void Start()
	{
		if(DebugRunStart)
		{
			StartMoving();
			InitializeFirstTrack();
		}
		
		myRenderer = GetComponentInChildren<Renderer>();
	}
	
	/// <summary>
	/// What we call to start the Train moving
	/// </summary>
	public void StartMoving()
	{
		moving = true;
		
		//Audio from the specific thing
		if(MovementAudio == null)
		{
			// The clip starts at zero volume, and LateUpdate raises the volume in step with speed.
			MovementAudio = Strafe_Utils.PlayAudioAt(Movement,transform.position,0,1f,0, StrafeMan_Controller.playerComponent.sounds.AmbienceMixer,true);
			MovementAudio.loop = true;
		}
		
	}
	
	/// <summary>
	/// the inverse of the above
	/// </summary>
	public void StopMoving()
	{
		moving = false;
	}
	
	protected void Accel()
	{
		speed += AccelSpeed * Time.deltaTime;
		speed = Mathf.Clamp(speed,0,MaxSpeed);
	}
	
	protected void Deccel()
	{
		speed -= DeccelSpeed * Time.deltaTime;
		speed = Mathf.Clamp(speed,0,MaxSpeed);
	}
	
	
	public void InitializeFirstTrack()
	{
		//The Curvature of these tracks NEED to be perfectly uniform or the train will just shoot off
		//into the fucking ether
		if(AutoSetUp)
		{
			DetectRail();
		}
		else
		{
			// The copy is made first so the list has the right size. Its entries are then replaced
			// with world-space points.
			currentTrackData = new List<Vector3>(FirstTrack.TrackPoints);
			
			//Transform the track points
			for(int i = 0; i < currentTrackData.Count; i ++ )
			{
				currentTrackData[i] = FirstTrack.transform.TransformPoint( FirstTrack.TrackPoints[i]);
			}

			//Locate the spawn point now for the the first track
			for(int i = 0; i < currentTrackData.Count - 1; i ++ )
			{ 
				Vector3 start = currentTrackData[i];
				Vector3 dest  = currentTrackData[i + 1];
				
				//Forget Raycast lets junk this shit and go the hard route of things.
				//just spawn a brick ass capsule cast
				RaycastHit[] raycasts = Physics.CapsuleCastAll(
					start,
					dest,
					1F,
					(dest - start).normalized );
					
				foreach(RaycastHit raycast in raycasts)
				{
					// A hit collider without a parent cannot belong to this rider and is skipped.
					Transform hitParent = raycast.collider.transform.parent;
					MonoRailRider rider = hitParent != null ? hitParent.GetComponent<MonoRailRider>() : null;
					if(rider != null && rider == this)
					{
						currentPoint = i;
					}
				}
			}
		}
		
		// The rider is detached so moving the parent no longer drags it off the world-space track.
		transform.parent = null;
	}
	
	void LateUpdate()
	{
		// Nothing happens while the renderer is hidden, including the setup and the speed changes.
		if(myRenderer != null && !myRenderer.enabled)
		{
			return;
		}

		if(MovementAudio != null)
		{
			// Volume goes from 0 to 1 as speed goes from 0 to MaxSpeed. At half of 50, that is
			// 0.5.
			MovementAudio.volume = speed / MaxSpeed;
		}
		
		// The looping audio is released only after the rider has fully stopped.
		if(!moving && speed <= 0.0F && MovementAudio != null)
		{
			Destroy(MovementAudio);
			MovementAudio = null;
		}
		
		//Testing, set it all up on the player spawn but start out still
		if(!setUp && !DebugRunStart && LevelGenManager.TheLevelGenManager != null && !LevelGenManager.TheLevelGenManager.isGenerating)
		{
			InitializeFirstTrack();
			StartMoving();
			
			setUp = true;
		}
		
		if(!moving)
		{
			Deccel();
		}
		else
		{
			Accel();
		}
		
		if(currentTrackData == null)
			return;
			
			
		// A faster train turns faster. At speed 20 with RotPerUnit 1, it turns 20 degrees per
		// second.
		if(UseScalingRotSpeed)
		{
			rotSpeed = speed * RotPerUnit;
		}
		
		//Move the train along the path
		transform.position = Vector3.MoveTowards(transform.position,currentTrackData[currentPoint+1],speed * Time.deltaTime);
		
		//Slowly rotate the train in the direction its headed
		Vector3 dir = (currentTrackData[currentPoint + 1] - transform.position).normalized;
		if(dir.sqrMagnitude != 0F)
		{
		 transform.rotation = Quaternion.RotateTowards(transform.rotation,Quaternion.LookRotation(dir),rotSpeed * Time.deltaTime);
		}
		
		//Make sure that the X rot is always 0
		
		transform.localRotation = Quaternion.Euler( 0, transform.localRotation.eulerAngles.y, transform.localRotation.eulerAngles.z);
		//Check to see if were close to the destination
		if(Vector3.Distance(transform.position,currentTrackData[currentPoint+1]) < LookForwardDistance)
		{
			//Loop to the next point,we good
			currentPoint++;
			
			//We reached the end point
			if(currentPoint + 1 == currentTrackData.Count)
			{
				//Go back to the start of the track
				currentPoint = 0;
				
				//If we garenteed the end of our line is in the points of our loop
				//we can snap, if not prepare for a visible pop
				if(ForceSnapLoop)
				{
					transform.position = currentTrackData[0];
				}
			}
		}
	}
	
	public void DetectRail()
	{
		// A second call, made after a failed first attempt, destroys the rider.
		if(AttmeptedAutoSetUp)
		{
			Destroy(gameObject);
			return;
		}
		
		AttmeptedAutoSetUp = true ;
		//This is assumed to be within one node somewhere in its start to avoid external references
		try
		{
			// Finds a TrackData collider within 1 unit. If none is found, FirstTrack stays as it
			// was and may be null.
			Collider[] colliders = Physics.OverlapSphere(transform.position,1F);
			foreach(Collider col in colliders)
			{
				if(col.GetComponent<TrackData>() != null)
				{
					FirstTrack = col.GetComponent<TrackData>();
					break;
				}
			}
			
			currentTrackData = new List<Vector3>(FirstTrack.TrackPoints);
			
			//Transform the track points
			for(int i = 0; i < currentTrackData.Count; i ++ )
			{
				currentTrackData[i] = FirstTrack.transform.TransformPoint( FirstTrack.TrackPoints[i]);
			}

			//Locate the spawn point now for the the first track
			for(int i = 0; i < currentTrackData.Count - 1; i ++ )
			{ 
				Vector3 start = currentTrackData[i];
				Vector3 dest  = currentTrackData[i + 1];
				
				RaycastHit[] raycasts = Physics.CapsuleCastAll(
					start,
					dest,
					1F,
					(dest - start).normalized );
				
				foreach(RaycastHit raycast in raycasts)
				{
					Transform hitParent = raycast.collider.transform.parent;
					MonoRailRider rider = hitParent != null ? hitParent.GetComponent<MonoRailRider>() : null;
					if(rider != null && rider == this)
					{
						currentPoint = i;
					}
				}
			}
			
			//It get a reference at set up
			GetComponentInChildren<TestTube>().Initialize();
		}catch(System.Exception e)
		{
			Debug.LogException(e);
		}	
	}
}
