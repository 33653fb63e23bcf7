/*
 * Runs the pod ride between generated levels. Two player triggers start it, and coroutines, timers
 * and animator triggers then move the pod and the player while the next level is built. enterRoom
 * ends the current level and schedules Unload, which rebuilds the level and hooks GoBackDown to
 * DoneGenerating. enterTube locks the player into the pod through PointPlayer and starts the
 * climb. GoBackDown waits out MinimumLoadTimer, picks a normal landing or a crash, and GoDownExtra
 * brings the pod to the tube found in the new level. ForcedPos, dest and lowPassFade are shared
 * between the coroutines and the per-frame methods, which apply them every frame.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using Rewired;
using UnityEngine.SceneManagement;
using UnityEngine.Audio;
using UnityEngine.Analytics;

public class ExitTube : MonoBehaviour {
	public Transform pod;
	public PlayerTrigger enterRoomTrigger;
	public PlayerTrigger enterTubeTrigger;

	public AudioMixerGroup tubeSounds;
	public AudioMixerGroup sfx;
	public AudioMixer tubeLowPass;
	/// <summary>
	/// Holds the low-pass cutoff in a one-element array, so the array itself can be handed to
	/// MusicController.FadeValue; Update writes element 0 to the mixer every frame, starting from
	/// the 22000 set in Start.
	/// </summary>
	float[] lowPassFade = new float[1];
	/// <summary>
	/// Makes the pod-fall sound play once per ride; it is reset when the player is released after a
	/// landing or a crash.
	/// </summary>
	bool podFallPlayed = false;
	AudioSource t;

	public AudioClip podFall;
	public AudioClip podTransition;
	public AudioClip podStop;
	public AudioClip podExplode;

	public Transform CanyonTube;

	public bool CanyonTransition=false;

	protected Animator myAnimator;
	public JumbleStars stars;

	protected Vector3 canyonTubeRot;

	protected vp_FPWeapon weaponOnEnter;

	public Color canyonSky;
	public Color equatorSky;
	public Color GroundColor;
	public float CanyonAmbientIntensity=1f;

	public Light CanyonDirectionalLight;

	public FogMode Fogmode = FogMode.ExponentialSquared;
	public Color FogColor;
	public float fogDensity=.01f;

	public Material canyonSkyBox;
	public Material StarSkybox;

	/// <summary>
	/// When true, Update steers the camera from mouse input within YawPitchLimits around
	/// facingDirection, while the player camera component is disabled.
	/// </summary>
	private bool mouseControl = false;
	public GameObject MyTubeMesh;
	public ScriptedMovement[] DoorsToSnap;
	public GameObject TubeToToggle;
	/// <summary>
	/// Tube object in the newly built level, found in GoDownExtra; once it is set, LateUpdate pins
	/// this transform to it every frame.
	/// </summary>
	GameObject dest;

	public Vector2 YawPitchLimits = new Vector2 (20, 20);

	private Vector3 facingDirection = Vector3.zero;
	
	private Vector2 currentYawPitch = Vector2.zero;

	public GameObject EndSplash;
	
	public StatScreen statScreen;
	public GameObject ParReward;
	public bool Unloading=false;

	public bool DebugGoToCanyon = false;

	/// <summary>
	/// Per-frame offset added to the pod's local position. GoUpExtra grows it upward and
	/// GoDownExtra shrinks it back, so the pod speeds up on the climb and slows on the descent
	/// before the offset and the pod position are reset to zero.
	/// </summary>
	Vector3 ForcedPos = Vector3.zero;

	public Transform TubeCenter;
	public Rigidbody barrel;
	GameObject OverTube;
	/// <summary>
	/// Every rigidbody under this object, captured in Start and thrown by the explosion in
	/// BlowDoorsOff.
	/// </summary>
	Rigidbody[] rbs;
	/// <summary>
	/// Stops GoBackDown from starting a second descent when it is reached again through
	/// DoneGenerating or through its own polling.
	/// </summary>
	protected bool AlreadyGoingDown = false;


	void OnEnable()
	{
		// Without a pod the ride cannot run, so the component removes itself before subscribing to
		// either trigger.
		if (pod == null)
		{
			Destroy(this);
			return;
		}
		enterRoomTrigger.triggerCallbacks += enterRoom;
		enterTubeTrigger.triggerCallbacks += enterTube;
	}


	public IEnumerator SwitchToCanyon(float time)
	{
		float timeSpent = 0;
		
		// Starting values are read after the frame ends and then blended toward the canyon ambient
		// settings over time seconds; if time is zero or less, the loop is skipped and the final
		// values are set at once.
		yield return new WaitForEndOfFrame();

		float StartAmbientIntensity = RenderSettings.ambientIntensity;
		Color StartSkyColor =RenderSettings.ambientSkyColor;
		Color StartEquatorColor = RenderSettings.ambientEquatorColor;
		Color StartGroundColor = RenderSettings.ambientGroundColor;

			while(timeSpent < time)
			{
					float Progress = timeSpent / time;
						RenderSettings.ambientIntensity = Mathf.Lerp(StartAmbientIntensity,CanyonAmbientIntensity,Progress);
						RenderSettings.ambientSkyColor = Color.Lerp(StartSkyColor,canyonSky,Progress);
						RenderSettings.ambientEquatorColor = Color.Lerp(StartEquatorColor,equatorSky,Progress);
						RenderSettings.ambientGroundColor = Color.Lerp(StartGroundColor,GroundColor,Progress);
						timeSpent += Time.deltaTime;
						yield return new WaitForEndOfFrame();
			}

			// Lerp at 1 sets the exact targets, because the loop stops before Progress reaches 1.
			RenderSettings.ambientIntensity =  Mathf.Lerp(StartAmbientIntensity,CanyonAmbientIntensity,1);
			RenderSettings.ambientSkyColor = Color.Lerp(StartSkyColor,canyonSky,1);
			RenderSettings.ambientEquatorColor = Color.Lerp(StartEquatorColor,equatorSky,1);
			RenderSettings.ambientGroundColor = Color.Lerp(StartGroundColor,GroundColor,1);
		
		// Skybox, fog and the canyon light switch in only after the ambient blend has finished.
		RenderSettings.skybox = canyonSkyBox;

		RenderSettings.fog = true;
		RenderSettings.fogMode = Fogmode;
		RenderSettings.fogColor = FogColor;
		RenderSettings.fogDensity = fogDensity;

		Instantiate (CanyonDirectionalLight);
	}

	void Start () {
		myAnimator = GetComponent<Animator>();

		lowPassFade [0] = 22000;

		// GoBackDown tests this stored number rather than CurrentLevel when choosing the crash
		// landing; OverrideLevelOnLoad replaces it unless it is -1.
		levelOnLoad = LevelGenManager.CurrentLevel;
		
		if(OverrideLevelOnLoad!=-1)
		{
			levelOnLoad = OverrideLevelOnLoad;
		}
		
		rbs = GetComponentsInChildren<Rigidbody>();
	}

	public float MinimumLoadTimer = 1.5f;
	/// <summary>
	/// -1 means the timer is not running. PointPlayer sets it to 0 when the pod starts up, Update
	/// then adds elapsed time, and GoBackDown compares the total with MinimumLoadTimer.
	/// </summary>
	protected float loadTimer = -1;
	protected int levelOnLoad = -1;
	public int OverrideLevelOnLoad = -1;
	
	void Update()
	{
		// Within 20 units, the drone is hidden at 10 or closer and shown beyond that; at 20 or
		// more, Hide is left as it is.
		if (Vector3.Distance(transform.position, StrafeMan_Controller.playerComponent.transform.position) < 20)
		{
			if (Vector3.Distance(transform.position, StrafeMan_Controller.playerComponent.transform.position) <= 10)
			{
				EmpathyDroneControl.Hide = true;
			}
			else
			{
				EmpathyDroneControl.Hide = false;
			}
		}

		if(loadTimer != -1)
			loadTimer += Time.deltaTime;

		// The par reward is switched off once the running level time passes the par for this zone;
		// ParTimes holds text parsed as int and is indexed from zoneLevel minus one, so zoneLevel
		// 2 uses ParTimes[1].
		if(ParReward != null && ParReward.activeSelf && LevelGenManager.TheLevelGenManager.TimerStarted)
		{

			if(LevelGenManager.TheLevelGenManager.MostRecentTime()>(int.Parse(statScreen.ParTimes[LevelGenManager.zoneLevel-1])))
			{
				ParReward.SetActive(false);
			}
		}

		tubeLowPass.SetFloat ("tubeLowPass", lowPassFade [0]);
	
		if (mouseControl) {

			vp_FPCamera camera = StrafeMan_Controller.playerComponent.myCamera;

			// gather raw mouse input
			Vector2 _MouseAmounth = Vector2.zero;
			// Raw mouse deltas are scaled by timeScale, so at timeScale 0 the view does not move.
			_MouseAmounth.x = vp_Input.GetAxisRaw("Mouse X") * Time.timeScale;
			_MouseAmounth.y = vp_Input.GetAxisRaw("Mouse Y") * Time.timeScale;
			
			currentYawPitch.x += _MouseAmounth.x * camera.MouseSensitivity.x;
			currentYawPitch.y -= _MouseAmounth.y * camera.MouseSensitivity.y;
			
			// With the default limits of 20, yaw and pitch each stay within -20 to 20 degrees of
			// facingDirection.
			currentYawPitch.x = Mathf.Clamp (currentYawPitch.x, -YawPitchLimits.x, YawPitchLimits.x);
			currentYawPitch.y = Mathf.Clamp (currentYawPitch.y, -YawPitchLimits.y, YawPitchLimits.y);
			
			
			Quaternion YawRotation = Quaternion.AngleAxis (currentYawPitch.x, Vector3.up);
			Quaternion PitchRotation = Quaternion.AngleAxis (-currentYawPitch.y, Vector3.left);
			
			// Yaw around up and then pitch around left are applied on top of a base rotation that
			// looks along facingDirection.
			camera.transform.rotation = Quaternion.LookRotation (facingDirection) * YawRotation * PitchRotation;
			
		}

	}
	
	void LateUpdate()
	{
		if(dest!=null)
		{
			transform.position = dest.transform.position;
			transform.rotation = dest.transform.rotation;
		}

		// ForcedPos is added in every LateUpdate, on top of the additions in GoUpExtra, so the pod
		// keeps moving for as long as the offset is not zero.
		pod.transform.localPosition+=ForcedPos;

	}

	public void enterRoom()
	{
		// Called by the room trigger: it ends the level timer and locks the stat screen before
		// reporting the completed level to analytics.
		LevelGenManager.TheLevelGenManager.StopLevelTimer();
		
		statScreen.Locked = true;

		Analytics.CustomEvent("Level Completed", new Dictionary<string, object>
           {
			{"Completed Level",LevelGenManager.CurrentLevel},
			{"Health",HealthHandler.getHandler(StrafeMan_Controller.playerGameObject).health},
			{"Shield",StrafeMan_Controller.playerGameObject.GetComponent<PkShield>().shield },
			{"Completed Time",LevelGenManager.TheLevelGenManager.MostRecentTime()},
			{"Total Time",LevelGenManager.TheLevelGenManager.TotalPlayTime()},
			{"PlayerPrimary",StrafeMan_Controller.playerComponent.GetPrimaryGunName()}
		});

		// After 0.2 seconds, the debug path goes straight to GoBackDown; otherwise Unload builds
		// the next level, which then reaches GoBackDown through DoneGenerating.
		if (DebugGoToCanyon) {
			vp_Timer.In (0.2f, () => {                    
				GoBackDown();
			}); 
		}
		else
		{
			vp_Timer.In (0.2f, () => {                    
				Unload();
			}); 
		}
		
		myAnimator.SetTrigger("GoDown");
		
		if(!podFallPlayed)
		{
			AudioSource ao = Strafe_Utils.PlayAudioAt(podFall,transform.position,1,3,180,tubeSounds);
			ao.outputAudioMixerGroup = tubeSounds;
			ao.spatialBlend = 1;
			podFallPlayed = true;
		}

		// The pod's own audio source is switched on here and switched off again by hissCut 1.4
		// seconds after the climb begins.
		AudioSource a = BoltUtils.FindComponent<AudioSource>(pod.gameObject);

		a.enabled = true;

		// Track 8 is set and restarted only when it is not already the current track.
		if(MusicController.TheMusicController.CurrentTrack != 8)
		{
			MusicController.TheMusicController.setTrack(MusicController.Zone.Icarus,8);
			MusicController.TheMusicController.Play(true);
		}

		// Each door is stopped and moved to its parent's position over 0.1 seconds.
		foreach(ScriptedMovement s in DoorsToSnap)
		{
			s.Stop();
			s.transform.DOMove(s.transform.parent.position,.1f);
		}
	}

	public void enterTube()
	{
		// Detaches the tube from its parent, then records the held weapon so that the landing
		// methods can re-equip it by name.
		transform.parent=null;

		weaponOnEnter = StrafeMan_Controller.playerComponent.myEventHandler.CurrentWeapon.Get.Invoke ();

		StartCoroutine("PointPlayer");		
		
		// disable trigger so we can't set off re-entry
		Destroy(enterTubeTrigger.gameObject);
	}
	
	/// <summary>
	/// Takes control away from the player, parents them to the pod and eases them in at 1 unit and
	/// 200 degrees per second. This continues until the camera faces along this transform's forward
	/// within 0.01 and the body is within 0.1 of TubeCenter. Only then does the climb begin: the
	/// GoUp trigger fires, loadTimer starts, GoUpExtra follows after 2 seconds, and the timed audio
	/// and star effects are scheduled.
	/// </summary>
	IEnumerator PointPlayer()
	{
		StrafeMan_Controller strafeman = StrafeMan_Controller.playerComponent;
		
		strafeman.StopMotor();
		
		vp_FPCamera playerCam = strafeman.myCamera;
		
		Vector2 currentMouseSensitivity = playerCam.MouseSensitivity;
		
		vp_FPInput playerInput = strafeman.myInput;
		playerCam.enabled=false;
		playerInput.enabled=false;

		strafeman.gameObject.transform.parent = pod;
		StrafeMan_Controller.playerComponent.enabled = false;

		while(Vector3.Distance(playerCam.transform.forward,transform.forward)>0.01f || Vector3.Distance(strafeman.transform.position,TubeCenter.transform.position)>0.1f)
		{

			// Weapon 0 is requested on every frame until it is the current weapon.
			if(strafeman.myEventHandler.CurrentWeaponID.Get.Invoke()!=0)
			{
				strafeman.myEventHandler.SetWeapon.TryStart(0);
			}

			Vector3 move = Vector3.MoveTowards(strafeman.transform.position,TubeCenter.transform.position,Time.deltaTime*1);

			strafeman.SetPosition(move);
			Debug.DrawRay(strafeman.transform.position,strafeman.transform.position +strafeman.transform.forward,Color.red,1);



			playerCam.transform.rotation = Quaternion.RotateTowards(playerCam.transform.rotation,Quaternion.LookRotation(transform.forward),Time.deltaTime*200);
			yield return new WaitForEndOfFrame();
		}

		TubeToToggle.gameObject.SetActive (false);
		StrafeMan_Controller.playerComponent.enabled = false;

		myAnimator.SetTrigger("GoUp");
		loadTimer = 0;
		vp_Timer.In (2f, () => {                    
			StartCoroutine(GoUpExtra());
		}); 


		t = Strafe_Utils.PlayAudioAt(podTransition,transform.position,1,1,0,null,true,1,1.01f,0);
		t.outputAudioMixerGroup = sfx;
		if(MyTubeMesh!=null)
		{
			MyTubeMesh.SetActive(false);
		}
		// These delays set the order of effects: low-pass fade at 0.7 seconds, hiss off at 1.4
		// seconds, stars and rumble at 3.2 seconds. GoDownExtra cancels TurnOnStars if it has not
		// yet run.
		Invoke("FadeWait", .7f);
		Invoke("hissCut", 1.4f);
		Invoke ("TurnOnStars", 3.2f);

		// Mouse look starts out facing along the tube; GoDownExtra later switches facingDirection
		// to the destination tube.
		mouseControl = true;
		facingDirection = transform.forward;

		stars.gameObject.SetActive(true);
	}

	void FadeWait()
	{
		// Starts fading lowPassFade from 22000 toward 350; Update passes each step on to the
		// mixer.
		StartCoroutine(MusicController.FadeValue(22000,350,1,lowPassFade));
	}

	void hissCut()
	{
		AudioSource a = BoltUtils.FindComponent<AudioSource>(pod.gameObject);
		a.enabled = false;
	}

	void TurnOnStars()
	{		
		stars.start = true;
		if(MusicController.TheMusicController!=null)
		{
			MusicController.TheMusicController.Stop();
		}
		// Rumble loops only while this flag is true, and GoDownExtra clears it to end the shaking.
		Rumbling = true;
		StartCoroutine (Rumble ());
	}

	/// <summary>
	/// Polls every 0.05 seconds until loadTimer reaches MinimumLoadTimer, and keeps polling while
	/// loadTimer is still -1. For example, with the default of 1.5, a call made 0.4 seconds after
	/// the climb starts retries until about 1.5 seconds have passed.
	/// </summary>
	void GoBackDown()
	{
		if(loadTimer<MinimumLoadTimer)
		{
			Invoke("GoBackDown",0.05f);
			return;
		}

		if (AlreadyGoingDown)
			return;
		
		AlreadyGoingDown = true;
		
		KeyCardIcons.TurnOffKeycards();

		// The crash landing is chosen when the stored level is 3, when the run mod is Condensed,
		// or when the mod is ShortGame and the level is 2; the same test below selects the faster
		// crashed descent.
		if(levelOnLoad==3 || LevelGenManager.CurrentMod == LevelGenManager.RunMod.Condensed || (LevelGenManager.CurrentMod == LevelGenManager.RunMod.ShortGame && levelOnLoad==2))
		{
			myAnimator.SetTrigger("Crash");
			// BlowDoorsOff runs 1.7 seconds after the crash trigger; the debug path skips the
			// switch to the canyon lighting settings.
			vp_Timer.In(1.7f,BlowDoorsOff);
			if(!DebugGoToCanyon)
			{
				LightingSceneAdjuster.TheLightingSceneAdjuster.StartSwitch(LightingSceneAdjuster.TheLightingSceneAdjuster.CanyonRenderSettings,2.5f);
			}
		}
		else
		{	
			myAnimator.SetTrigger("GoDown");

		}
		if(levelOnLoad==3 || LevelGenManager.CurrentMod == LevelGenManager.RunMod.Condensed || (LevelGenManager.CurrentMod == LevelGenManager.RunMod.ShortGame && levelOnLoad==2))
		{
			StartCoroutine(GoDownExtra(true));
		}
		else
		{	
			StartCoroutine(GoDownExtra());
		}
	}

	/// <summary>
	/// Runs at most once. It passes the bounds of the root's box collider to
	/// LevelGenManager.ForceStayWhenUnloadingBounds, unloads the level, builds the next one and
	/// subscribes GoBackDown to DoneGenerating.
	/// </summary>
	void Unload()
	{
		if(Unloading)
			return;

		Unloading=true;

		LevelGenManager.ForceStayWhenUnloadingBounds = transform.root.GetComponent<BoxCollider>().bounds;

		LevelGenManager.TheLevelGenManager.UnloadLevel();
		LevelGenManager.TheLevelGenManager.BuildNextLevel();
		
		LevelGenManager.TheLevelGenManager.DoneGenerating += GoBackDown;
	}

	/// <summary>
	/// Gives control back to the player: it stops mouse look, fades the music to the canyon zone
	/// and disables the animator. It then re-equips the stored weapon, sets the camera angle from
	/// this transform's rotation and moves the player to the pod's height.
	/// </summary>
	void DoorsBlowOff()
	{
	
		mouseControl=false;

		MusicController.TheMusicController.FadeTo(MusicController.Zone.Canyon,0,10,true,0);

		myAnimator.enabled = false;
		
		if(weaponOnEnter!=null)
		{
			StrafeMan_Controller.playerComponent.myEventHandler.SetWeaponByName.Try (weaponOnEnter.name);
		}
		StrafeMan_Controller.playerComponent.myCamera.enabled = true;
		StrafeMan_Controller.playerComponent.myCamera.resetInitialRotation();
		StrafeMan_Controller.playerComponent.myCamera.Angle = new Vector2(gameObject.transform.rotation.eulerAngles.x,transform.rotation.eulerAngles.y);
		StrafeMan_Controller.playerComponent.myInput.enabled = true;
		
		StrafeMan_Controller.playerGameObject.transform.parent = null;
		
		StrafeMan_Controller.playerComponent.enabled = true;
		StrafeMan_Controller.playerComponent.StartMotor();
		StrafeMan_Controller.playerGameObject.transform.position = new Vector3(StrafeMan_Controller.playerGameObject.transform.position.x,
		                                                                       transform.position.y,
		                                                                       StrafeMan_Controller.playerGameObject.transform.position.z);
	}

	/// <summary>
	/// Normal landing: restarts the level timer, shows the tubes and hides the stars. If player
	/// input is already enabled, the release steps below are skipped; otherwise the player is
	/// re-armed, detached at the pod's height, and the level's music starts.
	/// </summary>
	void LandedAndOpen()
	{
		LevelGenManager.TheLevelGenManager.StartLevelTimer();
		
		TubeToToggle.gameObject.SetActive (true);
		TubeToToggle.transform.GetChild (0).gameObject.SetActive (false);
		if(OverTube!=null)
		{
			OverTube.SetActive(true);
		}
		stars.gameObject.SetActive(false);
		mouseControl=false;
		
		if(StrafeMan_Controller.playerComponent.myInput.enabled==true)
		{
			return;
		}
		
		if(weaponOnEnter!=null)
		{
			StrafeMan_Controller.playerComponent.myEventHandler.SetWeaponByName.Try (weaponOnEnter.name);
		}
		
		if(dest!=null)
		{
			transform.position = dest.transform.position;
			transform.rotation = dest.transform.rotation;
		}

		StrafeMan_Controller.playerGameObject.transform.parent = null;
		
		StrafeMan_Controller.playerComponent.myCamera.resetInitialRotation();
		StrafeMan_Controller.playerComponent.myCamera.Angle = new Vector2(StrafeMan_Controller.playerComponent.myCamera.transform.eulerAngles.x,StrafeMan_Controller.playerComponent.myCamera.transform.rotation.eulerAngles.y);
		StrafeMan_Controller.playerComponent.myCamera.enabled = true;
		StrafeMan_Controller.playerComponent.myInput.enabled = true;
		StrafeMan_Controller.playerComponent.enabled = true;
		StrafeMan_Controller.playerComponent.StartMotor();
		
		Vector3 toSet = new Vector3(StrafeMan_Controller.playerGameObject.transform.position.x,
		                            transform.position.y,
		                            StrafeMan_Controller.playerGameObject.transform.position.z);
		
		StrafeMan_Controller.playerComponent.SetPosition(toSet);		

		MusicController.TheMusicController.setAndPlayTrackByLevel(MusicController.Zone.Icarus,LevelGenManager.CurrentLevel);
		podFallPlayed = false;
		// Removes the handler that Unload added.
		LevelGenManager.TheLevelGenManager.DoneGenerating -= GoBackDown;
	}

	/// <summary>
	/// Crash landing: plays the explosion at dest and removes the animator. Each child rigidbody is
	/// then launched with a velocity-change blast of 15, radius 5, from a point 1.5 above and 0.2
	/// in front of TubeCenter.
	/// </summary>
	void BlowDoorsOff()
	{

		MusicController.TheMusicController.ClearAllAmbience();

		LevelGenManager.TheLevelGenManager.StartLevelTimer();

		AudioSource ao = Strafe_Utils.PlayAudioAt(podExplode,dest.transform.position,1,1,0,null);
	
		TubeToToggle.gameObject.SetActive (true);
		TubeToToggle.transform.GetChild (0).gameObject.SetActive (false);
		if(OverTube!=null)
		{
			OverTube.SetActive(true);
		}
		stars.gameObject.SetActive(false);
		mouseControl=false;
		
		Destroy(myAnimator);

		foreach(Rigidbody f in rbs)
		{
			if(f!=null)
			{
				f.isKinematic = false;
				f.velocity=Vector3.zero;
				f.angularVelocity=Vector3.zero;

				f.AddExplosionForce(15,TubeCenter.transform.position + (TubeCenter.up * 1.5f) + (TubeCenter.transform.forward * 0.2f),5,0,ForceMode.VelocityChange);
			}
		}
		
		// Same early return as in LandedAndOpen, taken when control has already been given back.
		if(StrafeMan_Controller.playerComponent.myInput.enabled==true)
		{
			return;
		}
		
		if(weaponOnEnter!=null)
		{
			StrafeMan_Controller.playerComponent.myEventHandler.SetWeaponByName.Try (weaponOnEnter.name);
		}
		
		if(dest!=null)
		{
			transform.position = dest.transform.position;
			transform.rotation = dest.transform.rotation;
			pod.transform.localPosition = Vector3.zero;
		}
		
		StrafeMan_Controller.playerGameObject.transform.parent = null;
		
		StrafeMan_Controller.playerComponent.myCamera.resetInitialRotation();
		StrafeMan_Controller.playerComponent.myCamera.Angle = new Vector2(StrafeMan_Controller.playerComponent.myCamera.transform.eulerAngles.x,StrafeMan_Controller.playerComponent.myCamera.transform.rotation.eulerAngles.y);
		StrafeMan_Controller.playerComponent.myCamera.enabled = true;
		StrafeMan_Controller.playerComponent.myInput.enabled = true;
		StrafeMan_Controller.playerComponent.enabled = true;
		StrafeMan_Controller.playerComponent.StartMotor();
		
		Vector3 toSet = new Vector3(StrafeMan_Controller.playerGameObject.transform.position.x,
		                            transform.position.y,
		                            StrafeMan_Controller.playerGameObject.transform.position.z);
		
		// Places the player at pod height, one unit along the tube's forward.
		toSet+=transform.forward;
		
		StrafeMan_Controller.playerComponent.SetPosition(toSet);
		
		MusicController.TheMusicController.Stop();
		MusicController.TheMusicController.setTrack(MusicController.Zone.Canyon,0);
		MusicController.TheMusicController.Play(true);
		MusicController.TheMusicController.ArmForBeatTransition();
		podFallPlayed = false;

		LevelGenManager.TheLevelGenManager.DoneGenerating -= GoBackDown;
		StrafeMan_Controller.playerComponent.CanJump=false;
	}



	/// <summary>
	/// Loop flag for Rumble; set in TurnOnStars and cleared in GoDownExtra.
	/// </summary>
	private bool Rumbling = true;
	
	private float rumble = 0.02f;
	/// <summary>
	/// Every 0.03 seconds, offsets the player's local position from its starting value by a random
	/// horizontal amount of up to 0.02. When Rumbling is cleared, that starting position is
	/// restored.
	/// </summary>
	protected IEnumerator Rumble()
	{
		float waitTime = 0.03f;
		
		Vector3 Pos = StrafeMan_Controller.playerGameObject.transform.localPosition;
		
		while(Rumbling)
		{   
			yield return new WaitForSeconds (waitTime);
			
			Vector3 randRumble = UnityEngine.Random.insideUnitSphere*rumble;
			randRumble.y=0;

			StrafeMan_Controller.playerGameObject.transform.localPosition = Pos+randRumble;
		}
		
		StrafeMan_Controller.playerGameObject.transform.localPosition = Pos;
		
	}

	/// <summary>
	/// Climb: adds 2 units per second to ForcedPos each frame and adds the offset to the pod, until
	/// 3 units have been summed, about 1.5 seconds. ForcedPos ends at about 3 upward and stays
	/// there, so LateUpdate keeps raising the pod until GoDownExtra starts.
	/// </summary>
	protected IEnumerator GoUpExtra()
	{
		float Distance = 0;
		
const float OrigSpeed = 2;
		float Speed = OrigSpeed;
		
		while(Distance < 3)
		{
			ForcedPos += Vector3.up*Speed*Time.deltaTime;
			Distance += Speed*Time.deltaTime;
			
			pod.transform.localPosition+=ForcedPos;
	
			yield return new WaitForEndOfFrame();
		}
	}

	/// <summary>
	/// Waits for the layer-0 animator state tagged Ready, then finds the destination tube and ends
	/// the stars and rumble. It then subtracts from ForcedPos at 2 units per second, or 8 when
	/// crashed, until 3 units are counted. This brings the offset of about 3 left by GoUpExtra back
	/// near zero.
	/// </summary>
	protected IEnumerator GoDownExtra(bool crashed = false)
	{
		float Distance = 0;
		
		while(!myAnimator.GetCurrentAnimatorStateInfo(0).tagHash.Equals(Animator.StringToHash("Ready")))
		{
			yield return new WaitForEndOfFrame();
		}
		
		// Tubes are found by name, tube followed by the level number, so level 5 looks for tube5;
		// the debug path uses tube4.
		dest = GameObject.Find("tube"+ LevelGenManager.CurrentLevel);
		
		if(OverTube == null)
		{
			OverTube = GameObject.Find("OverTube"+ LevelGenManager.CurrentLevel);
		}
		if(DebugGoToCanyon)
		{
			dest = GameObject.Find("tube"+ 4);
			
			OverTube = GameObject.Find("OverTube"+ 4);
		}
		
		facingDirection = dest.transform.forward;
		
		CancelInvoke("TurnOnStars");
		stars.start = false;
		Rumbling = false;
		if(OverTube != null)
		{
			OverTube.SetActive(false);
		}

		float speedMod = 1;

		if(crashed)
		{
			speedMod = 4;
		}

		bool audioplayed = false;

		while(Distance < 3)
		{
			ForcedPos -= Vector3.up*2*speedMod*Time.deltaTime;
			Distance += 2*speedMod*Time.deltaTime;

			// The crash sound plays once, after the first unit of descent.
			if(Distance > 1 && !audioplayed && crashed)
			{
				AudioSource crash = Strafe_Utils.PlayAudioAt(podStop,dest.transform.position,1f,1f,0,null);
				audioplayed = true;
			}

			yield return new WaitForEndOfFrame();
		}

		if(crashed)
		{
			// One second after a crash, the object named BarrelThatFlies becomes non-kinematic and
			// is sent along its own down axis at 7 units per second.
			yield return new WaitForSeconds(1);

			Rigidbody barrel = GameObject.Find("BarrelThatFlies").GetComponent<Rigidbody>();
			barrel.isKinematic = false;

			barrel.velocity = -barrel.transform.up * 7;
		}
		
		// Clearing both stops LateUpdate and the pod from drifting any further.
		ForcedPos = Vector3.zero;
		pod.transform.localPosition = Vector3.zero;
	}
}
