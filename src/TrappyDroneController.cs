/*
 * Enemy drone that idles until it sees the player: either it is damaged, or the player is within
 * detectionDistance with no world geometry in the line between them. After a one-second gear-up it
 * rises 3.25 units and starts three coroutines. Dash makes the drone hop in random-length jumps,
 * Trail draws a fading line from its previous position, and TeleportAway ramps up the stripe
 * effect before dissipating and destroying the drone. The shared Dissipating flag stops both Dash
 * and FlashScreen. As an ISpawnable, it accepts only ground spawns, tests flatness and clearance
 * at bake time, and checks spacing from SpawnableLetter objects at runtime.
 */
using System;
using System.Collections;
using UnityEngine;

public class TrappyDroneController : MonoBehaviour, ISpawnable{
		
		// Real Values
		public float detectionDistance = 15f;
		public float timeBeforeEscape = 8f;
		public float minTimeBetweenDashes = 1.5f;
		public float maxTimeBetweenDashes = 2f;
		public float minDashDistance = 5f;
		public float maxDashDistance = 6f;
		public GameObject batteryPack;
		/// <summary>
		/// Sentinel meaning "no dash target yet"; Dash keeps searching while NextPosition equals it
		/// and resets it after each hop.
		/// </summary>
		private Vector3 NextPosition = new Vector3(-2000, -2000, -2000);
		float dashTimer = 0f;
		float escapeTimer = 0f;
		//Not Finalized
		public float SearchSpeed = 20f;
		int SearchDirection = -1;
		public float TrailDissapationSpeed = 1f;
		public float FloatSpeed = 0.5f;
		public float FloatVariance = 0.25f;
		bool seenPlayer = false;
		HealthHandler health;
		Rigidbody myRB;
		RaycastHit hitInfo;
		float CheckTimer = 0f;
		public LineRenderer myTrail;
		public float FlashDelay = 0.25f;
		public GameObject Screen;
		float sineTimer = 0f;
		float middleY = 0f;
		
		
		/// <summary>
		/// Counts down one second once the player is seen. The activation block runs only on the
		/// frame it crosses zero, because it never goes back above zero.
		/// </summary>
		float GearingUp = 1f;
		
		Coroutine trailRoutine;
		
		//VFX
		public MeshRenderer Stripes;
		public float DissipationSpeed = 1f;
		public float MaxScrollSpeed = 2f;
		public TextureScrolling StripesScroll;
		public MeshRenderer[] MainBody;
		public textureAnimator[] FanBlades;
		public GameObject ParticleEffect;
		public MeshRenderer LightBody;
		private bool Dissipating = false;
		// Use this for initialization
		void Start () {
			health = GetComponent<HealthHandler>();
			myRB = GetComponent<Rigidbody>();
		}
		
		// Update is called once per frame
		void Update () {
			if(health.health <= 0){
				Instantiate(batteryPack, transform.position, Quaternion.identity);
				Destroy(gameObject);				
			}			

			if(GearingUp > 0 && seenPlayer){
				GearingUp -= Time.deltaTime;
				if(GearingUp <= 0){
					// oldPosition is set before the rise, so the first trail runs from the resting
					// spot to the raised spot 3.25 above it.
					oldPosition = transform.position;
					transform.rotation = Quaternion.Euler(0,transform.eulerAngles.y, 0);
					transform.position = new Vector3(transform.position.x, transform.position.y + 3.25f, transform.position.z);
					middleY = transform.position.y;
					trailRoutine = StartCoroutine(Trail());
					StartCoroutine(TeleportAway());
					StartCoroutine(Dash());
				}
			}
			if(!seenPlayer){
				// Detection also restores health to full, so damage taken before activation is
				// forgiven. The sight line starts 1 unit above the drone and is blocked only by
				// the World layer.
				if(health.health < health.MaxHealth || ((Vector3.Distance(transform.position, StrafeMan_Controller.playerComponent.transform.position) <= detectionDistance) && !(Physics.Linecast(transform.position + Vector3.up*1f, StrafeMan_Controller.playerComponent.transform.position, Strafe_Utils.OnlyTheseLayers(LayerNumber.World))))){
					seenPlayer = true;
					health.health = health.MaxHealth;
					StartCoroutine(FlashScreen());
				}
			}
			if(GearingUp <= 0 && seenPlayer){
				sineTimer += Time.deltaTime;
				// Bobbing: with FloatSpeed 0.5 and FloatVariance 0.25, y swings 0.25 above and
				// below middleY over a period of 4π, about 12.6 seconds.
				myRB.position = new Vector3(myRB.position.x, middleY + Mathf.Sin(sineTimer*FloatSpeed)*FloatVariance, myRB.position.z);				
			}
		}
		
		IEnumerator Dash(){
			while(true){
				yield return new WaitForSeconds(UnityEngine.Random.Range(minTimeBetweenDashes, maxTimeBetweenDashes));
				if(Dissipating){
					break;
				}
				
				oldPosition = transform.position;
				
				while(NextPosition == new Vector3(-2000, -2000, -2000)){
					// CheckTimer counts degrees turned, so a direction is tested about every 20
					// degrees of rotation rather than every step.
					float Rotation = SearchSpeed*Time.deltaTime*SearchDirection;					
					transform.Rotate(0f, Rotation, 0f);
					CheckTimer -= Mathf.Abs(Rotation);
					if(CheckTimer <= 0f){
						// A direction is accepted when a 0.3-radius sphere meets no collider
						// within maxDashDistance and a 2.5-radius sphere cast, starting 3 units
						// ahead, finds no player within 20 units. The hop length is random between
						// minDashDistance and maxDashDistance.
						if(!Physics.SphereCast(new Ray(transform.position, transform.forward), 0.3f, maxDashDistance) && !Physics.SphereCast(new Ray(transform.position + transform.forward*3f, transform.forward), 2.5f, 20f, Strafe_Utils.OnlyTheseLayers(LayerNumber.Player))){								
							NextPosition = transform.position + transform.forward*(UnityEngine.Random.Range(minDashDistance, maxDashDistance));
						}
						CheckTimer = 20f;
					}					
					yield return new WaitForFixedUpdate();					
				}
				// Checked again because the search can span many physics steps, during which
				// dissipation may have started.
				if(Dissipating){
					break;
				}
				// Teleports at the current hover height, then snaps to 3.25 above any world ground
				// within 50 units below.
				myRB.position = new Vector3(NextPosition.x, middleY , NextPosition.z);
				
				if(Physics.Raycast(myRB.position, Vector3.down, out hitInfo, 50f, Strafe_Utils.OnlyTheseLayers(LayerNumber.World))){
					myRB.position = new Vector3(myRB.position.x, hitInfo.point.y + 3.25f, myRB.position.z);
				}
				// Resets the bob phase so the new middleY is the centre of the swing.
				sineTimer = 0f;
				middleY = myRB.position.y;
				// Stops the previous trail so that only one coroutine writes the LineRenderer at a
				// time.
				if(trailRoutine != null){
					StopCoroutine(trailRoutine);
				}
				trailRoutine = StartCoroutine(Trail());
				NextPosition = new Vector3(-2000, -2000, -2000);
				// Range(0,100) returns 0 to 99, so 51 to 99 (49 of 100 values) give +1 and the
				// rest give -1.
				if(UnityEngine.Random.Range(0,100) > 50){
					SearchDirection = 1;
				}else{
					SearchDirection = -1;
				}
			}
		}
		Vector3 oldPosition;
		/// <summary>
		/// Draws from the current position back to oldPosition, then moves the far end toward the
		/// start at TrailDissapationSpeed per second. It hides the line once that end is within 0.1
		/// of a point 0.1 below the drone.
		/// </summary>
		IEnumerator Trail(){
			yield return new WaitForFixedUpdate();
			Vector3 StartofLine = transform.position;
			Vector3 EndofLine = oldPosition;
			myTrail.useWorldSpace = true;
			myTrail.SetPosition (0, StartofLine);
			myTrail.SetPosition (1, EndofLine);
			myTrail.enabled = true;					
			while(true){
				yield return new WaitForFixedUpdate();			
				EndofLine = Vector3.MoveTowards(EndofLine, StartofLine, TrailDissapationSpeed*Time.deltaTime);
				myTrail.SetPosition (1, EndofLine);
				if(Vector3.Distance(EndofLine, transform.position + transform.up*-0.1f) < 0.1f){
					myTrail.enabled = false;
					break;
				}
			}
		}
		
		
		/// <summary>
		/// From one second on, stripe alpha and scroll grow linearly. With timeBeforeEscape 8, at
		/// 4.5 seconds the fraction is 0.5, giving alpha 0.375 and scroll -MaxScrollSpeed/2. The
		/// loop keeps running until the object is destroyed.
		/// </summary>
		IEnumerator TeleportAway(){
			float timer = 0f;
			while(true){
				timer += Time.deltaTime;
				
				if(timer >= 1f){
					Color currentCol = Stripes.material.GetColor("_TintColor");
					Stripes.material.SetColor("_TintColor", new Color(currentCol.r, currentCol.g, currentCol.b, 0.75f*((timer - 1f)/(timeBeforeEscape - 1f))));
					StripesScroll.YScrollSpeed = ((timer - 1f)/(timeBeforeEscape - 1f))*-MaxScrollSpeed;
				}
				
				// Runs once, on the first step after the limit. Dissipating stops dashes and flashing, and
				// the object is removed after 10 seconds.
				if(timer > timeBeforeEscape && !Dissipating){
					// Requires at least two FanBlades entries.
					FanBlades[0].enabled = false;
					FanBlades[1].enabled = false;
					for(int i = 0; i < MainBody.Length; i++){
						MainBody[i].enabled = false;
					}
					StartCoroutine(FadeOutBody());
					ParticleEffect.SetActive(true);	
					
					
					// Disabling the box colliders leaves the fading drone with no collision during
					// its 10-second remainder.
					BoxCollider[] Cols = GetComponents<BoxCollider>();
					for(int i = 0; i < Cols.Length; i++){
						Cols[i].enabled = false;
					}
					Destroy(gameObject, 10f);
					Dissipating = true;
				}
				yield return new WaitForFixedUpdate();	
			}
		}
		/// <summary>
		/// Toggles the screen object every FlashDelay seconds until dissipation begins.
		/// </summary>
		IEnumerator FlashScreen(){			
			while(true){	
				if(Dissipating){
					break;
				}
				Screen.SetActive(!Screen.activeSelf);
				yield return new WaitForSeconds(FlashDelay);				
			}
		}
		
		/// <summary>
		/// Shows the light body and lowers its tint alpha by DissipationSpeed per second until it
		/// reaches zero. Starting from alpha 1 with speed 1, that takes about one second.
		/// </summary>
		IEnumerator FadeOutBody(){			
			LightBody.gameObject.SetActive(true);
			while(LightBody.material.GetColor("_TintColor").a > 0f){
				yield return new WaitForFixedUpdate();	
				Color currentCol = LightBody.material.GetColor("_TintColor");
				LightBody.material.SetColor("_TintColor", new Color(currentCol.r, currentCol.g, currentCol.b, currentCol.a - DissipationSpeed*Time.deltaTime));
			}			
		}
		
		public GameObject SpawnableType{
			get{
				return gameObject;
			}
		}
		
		public string SpawnID{
			get{
				return "Standard-Biped";
			}
		}
		
		/// <summary>
		/// Only ground spawn points are accepted.
		/// </summary>
		public bool AcceptableSpawntype(SpawnType type)
		{
			if(type == SpawnType.Ground)
			{
				return true;
			}
			return false;
		}
		
		public ValidSpawn BakedPlacementTest(Vector3 Position, RaycastHit Hit, LevelNode1 owner, Spawner1 Spawner)
		{
			// Rejects uneven ground, then rejects the spot if any collider overlaps a 1.5-radius
			// sphere centred 1.7 above the hit. Otherwise it places the drone 0.3 above the hit
			// with a random yaw.
			if(Spawner1.DoesSurfaceBreakHeightVariance(Hit, Position, 1f, 0.5f))
			{
				return null;
			}
			
			bool OK = Physics.CheckSphere(Hit.point+new Vector3(0,1.7f,0), 1.5f);
			if(OK){
				return null;
			}
			
			return new ValidSpawn(gameObject, Quaternion.Euler(0, 360f*UnityEngine.Random.value, 0), Hit.point+new Vector3(0,0.3f,0), owner,Spawner);
		}
		
		public bool RuntimeSpawnTest(ValidSpawn Spawn, GameObject G)
		{
			var POT = Spawn.Owner.myOctree;
			var oldPosition = G.transform.position;
			var Position = Spawn.GetPositionInRoom(G);
			// The spacing check runs only when the owner has an octree: it needs the space free of
			// SpawnableLetter objects within 15 units.
			if(POT != null && !Spawn.Owner.HasSufficientSpace(Position, new [] { typeof(SpawnableLetter) }, new [] { 15f}))
			{
				return false;
			}
			return true;
		}

		public void StoreBakedData(System.Collections.Generic.List<ValidSpawn> spawns)
		{
		}
		
		public void PlacedByGeneration(ValidSpawn VS)
		{
			// Drops the drone onto world ground within 10 units below, gives it a fixed tilt with
			// random yaw, and leaves it inactive.
			Ray ray = new Ray(VS.GetPositionInRoom(), Vector3.down);
			RaycastHit Hit;
			if(Physics.Raycast(ray, out Hit, 10f, Strafe_Utils.OnlyTheseLayers(LayerNumber.World)))
			{
				transform.position = Hit.point;
			}
			transform.rotation = Quaternion.Euler(-21.4f,UnityEngine.Random.value*360, 30.45f);
			gameObject.SetActive(false);
		}
		
		public ValidSpawn SuggestSpawn(System.Collections.Generic.List<RoomWithRelevantSpawner> RoomsAndSpawners)
			{
				return null;
			}
	}
