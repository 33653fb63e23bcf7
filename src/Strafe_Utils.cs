using System.Collections;
using UnityEngine;
using System;
using pk.core;
using pk.audio;
using App42;
using LitJson;
using LevelGeneration;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Audio;
using PowerfulEntities;
using System.Text;
using System.Runtime.Serialization.Formatters.Binary;
using System.IO;

public class Strafe_Utils {
	
	public const float EnemyMovementFPSMax = 0.02f; 
	//Used for converting from a movement vector, which assumed the game is running at 50FPS to the framerate being used, this is necessary for framerate independent movement. Can also be used to convert away from a framerate of 50FPS when trying to make something framerate independent
	
	public static float DeltaToFixedMultiplier(float delta ){
		// Movement values are tuned for 50 FPS (0.02 s per frame). Example: delta 0.01 gives a
		// multiplier of 0.5.
		return delta / EnemyMovementFPSMax;
	}	

	public static float DeltaToFixedMultiplier(float delta, float lastDelta ){//pass the unity delta time and strafe's lastDelta time
		// Two frame times are summed. Example: 0.02 + 0.02 gives 2.
		return (delta + lastDelta) / EnemyMovementFPSMax;
	}

	/// <summary>
	/// These buffers are shared by every helper here. Overlap queries return at most 100 colliders
	/// and raycasts at most 25 hits. Later ones are dropped, and each call overwrites the results
	/// of the previous one.
	/// </summary>
	public static Collider[] _EnemyBuffer = new Collider[100];
	public static RaycastHit[] _HitBuffer = new RaycastHit[25];
	
	public static AudioClip lastSound;
	public static float lastSoundFrame; //this is used as an audio optimization. The more sounds that overlap at a single point, the more expensive it is to spawn more sounds. In games like Killing Floor, gunshots are one second long and their unreasonable volume allows them to be distinguishable over a consideral distance even after all falloff, so we get sounds that play 50 ticks in a row before falling to coroutine queue. This variable helps to deal with this problem by mean of PlayAudioAt. If a sound is going to play at the same time, and the exact same position, it will use itself with no distance attenuation rather then spawning a new object with the same sound.
	public static Vector3 lastSoundPos; //this is used as an audio optimization. The more sounds that overlap at a single point, the more expensive it is to spawn more sounds. In games like Killing Floor, gunshots are one second long and their unreasonable volume allows them to be distinguishable over a consideral distance even after all falloff, so we get sounds that play 50 ticks in a row before falling to coroutine queue. This variable helps to deal with this problem by mean of PlayAudioAt. If a sound is going to play at the same time, and the exact same position, it will use itself with no distance attenuation rather then spawning a new object with the same sound.

	protected static GameObject _StrafeUtilAudio;
	public static GameObject StrafeUtilAudio {
		get {
			if(_StrafeUtilAudio == null) {
				// This is loaded once and cached. Later calls reuse the same prefab reference.
				_StrafeUtilAudio = Resources.Load<GameObject>("Audio/Strafe_UtilAudio");
			}
			return _StrafeUtilAudio;
		}
	}
		
	////---------------------------  LAYER MASK FUNCTIONS  --------------------////
	public const int LayerStatic = LayerNumber.Static;
	public const int LayerNoBulletCollide = LayerNumber.DebrisBouncer;
	public const int LayerMonsters = LayerNumber.Enemies;

	public static int OnlyTheseLayers( params int[] layers ) { //returns an integer set the the layermask containted within the function,useful if // you need to press more than 32 layers into a single function.
		// Builds a bitmask with one bit per layer index. The & 31 wraps indices into 0..31, so
		// layer 33 sets the same bit as layer 1. Example: layers 0 and 14 give 1 | 16384 = 16385.
		// No layers give 0.
		int returnMask = 0;
		for ( int i = 0; i < layers.Length; i ++ ) {
			returnMask |= ( 1 << ( layers[i] & 31 ) );
		}
		return returnMask;
	}
	
	public static int AllLayersExcept( params int[] layers ){//returns an integer set the the layermask containted within the function,useful if // you need to press more than 32 layers into a single function.
		// The inverse of OnlyTheseLayers. With no layers it returns -1, which is every layer.
		return ~OnlyTheseLayers(layers);
	}
	
	public static int AddLayersToMask( int maskToAddTo , params int[] layers ){//takes amask to add to and returns a new mask with the added layers
		return maskToAddTo | OnlyTheseLayers(layers);
	}
	
	public static int RemoveLayersFromMask( int maskToModify , params int[] layers ){//takes a mask to modify and returns a new mask with the layers removed
		return maskToModify & AllLayersExcept(layers);
	}
	
	public static int CollisionSetFromMatrix(int layer){//This function generates a layermask corresponding to the collision matrix: eg: if layer 1 ( the player layer ) connects to none in the matrix, it will only return the bitmasksfor collision with the environment
		int returnMask = 0;
		for( int i = 0 ; i < 32 ; i ++ ){
			if( Physics.GetIgnoreLayerCollision(layer,i) == false ){
				returnMask |= (1 << ( i & 31 ) );
			}
		}
		
		return returnMask;
	}
	
	public static AudioSource PlayAudioAt(AudioClip clip, Vector3 position, float Volume = 1f , float MinDist = 1f, float Spread = 0,AudioMixerGroup mixer = null,bool autoDestroy = true, float pitchRandMin = 1f, float pitchRandMax = 1.01f, ulong delay = 0) {
		if(clip==null){Debug.LogError("WHY IS THERE A NULL AUDIO CLIP");return null;}//sanity check

		GameObject temp = vp_Utility.Instantiate( StrafeUtilAudio ) as GameObject; //we want to use vp_utility so that players can use vp_timescale without issue
		AudioPoolable temppoolable = temp.GetComponent<AudioPoolable>();
		temp.transform.position = position ; 
		
		temppoolable.clip = clip;
		temppoolable.volume = Volume;
		temppoolable.minDistance = MinDist;
		temppoolable.spread = Spread;
		temppoolable.spatialBlend = 1.0f;
		temppoolable.pitch = UnityEngine.Random.Range(pitchRandMin,pitchRandMax);
		temppoolable.PlayDelayed = delay;
		temppoolable.outputAudioMixerGroup = mixer;
		temppoolable.AutoDestroy = autoDestroy;
		
		bool alreadyHasSource = false;
		
		// This only counts as a repeat when the sound is in the same frame, uses the same clip and
		// is within 2 units of the last sound. Init(true) then lets the poolable reuse a source
		// instead of stacking a second identical one. Any other call starts a fresh source.
		if( lastSoundFrame == Time.frameCount && lastSound == clip && Vector3.Distance(lastSoundPos,position) < 2f ){
			alreadyHasSource = true;
		}

		temppoolable.Init( alreadyHasSource );

		// The last-sound record is updated after Init on every call, including calls that were
		// repeats. A burst on one spot in one frame therefore keeps matching the first sound's
		// clip and position.
		lastSoundFrame = Time.frameCount;
		lastSound = clip;
		lastSoundPos = position;

		return temppoolable.PooledSource;
	}

	public static string ConvertFromPKHex(string s) {
		string result = s.Replace("\n", string.Empty);
		return result;
	}

	public static string ConvertToPKHex(int value) {
		// Always returns 8 uppercase hex digits. Example: 255 gives "000000FF" and -1 gives
		// "FFFFFFFF".
		return value.ToString("X8");
	}
	
	public static AudioSource PlayAudioAt(string clipname, Vector3 position, float Volume = 1f, float MinDist = 1f, float Spread = 0,AudioMixerGroup mixer = null,bool autoDestroy = true, float pitchRandMin = 1f, float pitchRandMax = 1.01f, ulong delay = 0) {
		AudioClip clip = NoRefSFX.GetClip(clipname);
		return PlayAudioAt(clip,position,Volume,MinDist,Spread,mixer,autoDestroy,pitchRandMin,pitchRandMax,delay);
	}
	
	public static void ResetAudioSourceSettings(AudioSource s){//This function is mostly necessary for Audiomanager that pools the audio sources
		s.clip = null;
		s.outputAudioMixerGroup = null;
		s.mute = false;
		s.bypassEffects = false;
		s.bypassListenerEffects = false;
		s.bypassReverbZones = false;
		// These values put a pooled source back to AudioSource defaults, so no settings carry over
		// from its last use.
		s.playOnAwake = true;
		s.loop = false;
		s.priority = 128;
		s.volume = 1.0f;
		s.pitch = 1.0f;
		s.panStereo = 0.0f;
		s.spatialBlend = 0.0f;
		s.reverbZoneMix = 1.0f;
		s.dopplerLevel = 1.0f;
		s.spread = 0.0f;
		s.rolloffMode = AudioRolloffMode.Logarithmic;
		s.minDistance = 1.0f;
		s.maxDistance = 500.0f;
		
	}
	
	public static float ForceOffCollision(Rigidbody local, Collision c){
		if(local == null){Debug.LogError("Impossible to determine force without local rigidbody");}
		// Only the first contact point is used. The result is the closing speed along that normal
		// times this body's mass.
		return Vector3.Dot(c.contacts[0].normal, c.relativeVelocity ) * local.mass;
	}
	
	public static string printMaskAsBinaryString(int layerMask){
		// This produces 32 characters with the highest bit first. Example: mask 5 ends in "101".
		BitArray bits = new BitArray(BitConverter.GetBytes(layerMask));
		StringBuilder builder = new StringBuilder();
		for( int i = 0 ; i < bits.Length ; i ++ ){
			if(bits[i]){
				builder.Insert(0, '1');
			}else{
				builder.Insert(0, '0');
			}
		}
		return builder.ToString();
	}
	
	/*
	 * This class contains double packed values. This means that even if someone where to edit such a value in game memory,
	 * unless they knew the class/seed/offset of all of the elements packed within as well as the internal value, this 
	 * value would remain locked to that edited state. This is useful for anti-tamper using the SemiProtectedValueSet class
	 * */
	public class SemiProtectedValue{
		
		private decimal value;
		private int RNGOffset;
		private System.Random rand;
		
		public SemiProtectedValue(int seed, decimal val){
			rand = new System.Random(seed);
			this.Assign(val);
		}
		
		public void Assign(decimal val){
			// Each assignment draws a fresh offset in about ±2.1e9. The stored number is the real
			// value plus that offset, so memory never holds the plain value. Decimal keeps val +
			// offset - offset exact, where float would round.
			this.RNGOffset = rand.Next(-2147483647,2147483647);
			this.value = val + this.RNGOffset;
		}
		
		public void Increment(decimal val){
			// The real value is recovered with the old offset before a new one is drawn. Swapping
			// these two steps would lose the value.
			decimal cur = this.value - this.RNGOffset;	//no point in hiding it, we're 'assigning' it now
			this.RNGOffset = rand.Next(-2147483647,2147483647);
			this.value = cur + val + this.RNGOffset;

		}
		
		public void Decrement(decimal val){
			decimal cur = this.value - this.RNGOffset; //no point in hiding it, we're 'assigning' it now
			this.RNGOffset = rand.Next(-2147483647,2147483647);
			this.value = cur - val + this.RNGOffset;
		}
		
		/// <summary>
		/// Reading rerolls the offset and advances this instance's Random. Get is therefore not a
		/// pure read, and every call changes the internal state.
		/// </summary>
		public decimal Get(){ // because of this function, all other SemiProtectedValues from the same set must be incremented, not just the one you work on
			
			// Example: value 1000000042 with offset 1000000000 returns 42, then stores 42 plus a
			// new offset.
			decimal toRet = this.value - this.RNGOffset; //this way we dont actually change 'this.value' because thats actuall causing us trouble, so instead we opt for a new field set
			this.RNGOffset = rand.Next(-2147483647,2147483647); //actually pick some offset
			this.value = toRet + this.RNGOffset; //reset our value to the correct value, but with a new offset. 
			return toRet;
		}
		
	}
	
	/*
	 * In order to make use of SemiProtectedValues using the same seed, we must have something that compares them to see if they 
	 * somehow desynced. This class has an array of values named "vals" which are assigned with their own calls to "Assign"
	 * The consequence of Assigning from this class is that an entirely unique SemiProtectedValue is created for each value in
	 * this set. When "Get" is called from the class, it iterates through its array of values to see if any of them have an 
	 * internal and external representation( the value returned by get ) that do not synchronize. If it finds one, it grabs the 
	 * majority element from the group and reintializes all of the values in order to preemptively remove the spoofed value.*/
	public class SemiProtectedValueSet{
		SemiProtectedValue[] vals;
		System.Random rand;
		/// <summary>
		/// Each member gets its own random seed, so the members hold the same logical value under
		/// different offsets. TamperChecks must be at least 1, because Get always reads vals[0].
		/// </summary>
		public SemiProtectedValueSet(int TamperChecks, float value){
			this.vals = new SemiProtectedValue[TamperChecks];
			this.rand = new System.Random();
			for( int i = 0 ; i < TamperChecks ; i ++ ){
				vals[i] =  new SemiProtectedValue(this.rand.Next(),(decimal)value);
			}
		}
		
		public void Assign(float val){
			for( int i = 0 ; i < this.vals.Length; i++){
				vals[i].Assign((decimal)val);
			}
		}
		
		public void Increment(float val){
			for( int i = 0 ; i < this.vals.Length; i++){
				vals[i].Increment((decimal)val);
			}
		}
		
		public void Decrement(float val){
			for( int i = 0 ; i < this.vals.Length; i++){
				vals[i].Decrement((decimal)val);
			}
		}
		
		public double Get(){
			bool bAllEqual = true;
			// Only neighbouring pairs are compared, so one mismatch anywhere clears bAllEqual.
			// Each Get here also rerolls that member's offset. With a single member the loop does
			// not run, and the value is returned directly.
			for( int i = 0; i < vals.Length -1; i++){
				decimal cur = vals[i].Get();
				decimal next = vals[i+1].Get();
				if(cur != next){bAllEqual = false; break;}
			}
			
			if(bAllEqual){
				return (double) vals[0].Get();
			}
			
			// The members are grouped by the value they report. The largest group wins.
			// OrderByDescending is stable, so on a tie the group that appears first in vals wins.
			// Example: values 5, 5, 9 give 5, and the member holding 9 is rebuilt.
			var group = vals.GroupBy(v => v.Get())
				.OrderByDescending(g => g.Count())
				.Take(1)
				.Select(g => g.Key);

			decimal majority = group.FirstOrDefault();
			for( int i = 0; i < vals.Length; i++){
				decimal cur = vals[i].Get();
				// A member that disagrees is replaced by a new SemiProtectedValue with a fresh
				// seed, not reassigned. This drops the old Random sequence along with the wrong
				// value.
				if(cur != majority){ vals[i] = new SemiProtectedValue(this.rand.Next(),majority);}
			}
			
			return (double) majority;
		}
	}
	
	public static void applyAudioAggro(Vector3 pos, float audioTravelDistance, float baseVolume, GameObject target = null, string source = "Default", int mask = -1) { //target null and source "Default" is just for debugging
		
		int count = 0;
		
		// -1 is the marker for "use the default enemy layer 14"; any other mask is passed straight
		// through.
		if(mask == -1){
			count = Physics.OverlapSphereNonAlloc(pos,audioTravelDistance,_EnemyBuffer,Strafe_Utils.OnlyTheseLayers(LayerNumber.Enemies));
		}else{
			count = Physics.OverlapSphereNonAlloc(pos,audioTravelDistance,_EnemyBuffer,mask);
		}
		
		bool isRPG = LevelGenManager.CurrentMod == LevelGenManager.RunMod.RPG;
		
		for(int i = 0; i < count; i++){
			Collider cur = _EnemyBuffer[i];
			if(cur.tag == "Jelly"){//Hard code in interaction with jelly fishies
				BigJellyFish jellyNRG = cur.GetComponent<BigJellyFish>();
				if(jellyNRG!=null){
					float distToCur = Vector3.Distance(pos,cur.transform.position);
					// Loudness falls off linearly with distance. Example: baseVolume 10, enemy 5
					// units away, radius 20 gives 10 - 10 * 0.25 = 7.5.
					distToCur = baseVolume - (baseVolume * (distToCur / audioTravelDistance));
					// Rounding turns the sight factor into 0 or 1: 0.5 rounds to the even number
					// 0, and blocked values are 0.4 or below. The clamp then caps it at 0.5. A
					// jellyfish in clear sight gets half volume, and one behind any wall gets
					// none.
					distToCur *= Mathf.Clamp(Mathf.Round(getLineOfSightFactor(pos, cur.transform)) , 0, 0.5f);
					jellyNRG.sendAudioAggro(distToCur, target, source);
				}
			}else{
				Enemy_Controller eCont = Enemy_Controller.GetEnemyController(cur.gameObject);//check if its null
				if(eCont != null){
					// Enemies that were already aggroed are skipped, so repeated noise cannot
					// re-trigger them or roll the charm chance again.
					if(eCont.HasBeenAudioAggrod){continue;}//check if we're already audioaggro'ed
				
					float distToCur = Vector3.Distance(pos,cur.transform.position);
					
					distToCur = baseVolume - (baseVolume * (distToCur / audioTravelDistance));
					distToCur *= getLineOfSightFactor(pos, eCont);
					
					// The charm roll happens only in RPG runs and only when sendAudioAggro returns
					// true.
					if(eCont.sendAudioAggro(distToCur, target, source) && isRPG){
						//RnD!
						if(StrafeMan_Controller.playerComponent.Charisma > 0 && UnityEngine.Random.value < StrafeMan_Controller.playerComponent.Charisma * 0.08f){
							if(eCont is Stalker2_Controller || eCont is Glutton2_Controller){
								//Troublesome Isn't likely very useful
								HostileEnemy hostCont = eCont.gameObject.AddComponent<HostileEnemy>();
								GameObject head = eCont.getBodyPartById("Head");
								// This object is parented to the "Head" body part, so it follows
								// that bone.
								UnityEngine.GameObject tv11Charmed = (UnityEngine.GameObject)UnityEngine.GameObject.Instantiate(UnityEngine.Resources.Load("Charmed"));
								tv11Charmed.transform.parent = head.transform;
								tv11Charmed.transform.localPosition = Vector3.zero;
								
								hostCont.Radius = 15;
								hostCont.TryStart();
								
								if(eCont is Glutton2_Controller){
									for(int j = 0; j < eCont.SeekSpeeds.Length; j++){
										// A charmed Glutton moves at double speed here, while the
										// box version uses 1.5.
										eCont.SeekSpeeds[j] *= 2f;
									}
								}
								
								
								
							}
						}
						
					}
					
				}
			}
		}
	}
	
	
	/// <summary>
	/// These clone functions really need hardcoding, xml serializer is saying my class needs a parameter less constructor, thats nonsense considering its called icloneable!!
	/// </summary>
	/// <returns>The list.</returns>
	/// <param name="oldList">Old list.</param>
	/// <typeparam name="T">The 1st type parameter.</typeparam>
	/// <summary>
	/// Gives up on the level being generated and builds it again from the start, a frame later so
	/// the running generation step can end first.
	/// </summary>
	public static void RestartLevel()
	{
		LevelGenManager gen = LevelGenManager.TheLevelGenManager;
		if (gen == null) return;
		gen.ForceStopLevelGen();
		gen.StartCoroutine(RebuildNextFrame(gen));
	}

	static IEnumerator RebuildNextFrame(LevelGenManager gen)
	{
		yield return null;
		gen.RebuildLevel();
	}

	public static List<T> CloneList<T>(List<T> oldList)  
	{
	    BinaryFormatter formatter = new BinaryFormatter ();
	    MemoryStream stream = new MemoryStream();
	    // This is a deep copy through binary serialization, so T and everything it references must
	    // be marked Serializable.
	    formatter.Serialize(stream, oldList );
	    stream.Position = 0;
	    return (List<T>)formatter.Deserialize(stream);
	}

	public static void applyAudioAggroBox(Vector3 pos, Vector3 extents, float baseVolume, GameObject target = null, string source = "Default"){
		int count = Physics.OverlapBoxNonAlloc(pos, extents, _EnemyBuffer, Quaternion.identity, Strafe_Utils.OnlyTheseLayers(LayerNumber.Enemies));
		
		bool isRPG = LevelGenManager.CurrentMod == LevelGenManager.RunMod.RPG;
		
		for(int i = 0; i < count; i++){
			Collider cur = _EnemyBuffer[i];
			// A box has no single radius, so its largest half-extent is used as the falloff
			// distance. Example: extents (10, 3, 40) give 40.
			float audioTravelDistance = Mathf.Max(new float[]{extents.x,extents.y,extents.z});//if a big level, channeling might need to travel more, this should be enough...
			
			if(cur.tag == "Jelly"){//Hard code in interaction with jelly fishies
				BigJellyFish jellyNRG = cur.GetComponent<BigJellyFish>();
				if(jellyNRG!=null){
					float distToCur = Vector3.Distance(pos,cur.transform.position);
					distToCur = baseVolume - (baseVolume * (distToCur / audioTravelDistance));
					// This path does not round or clamp the sight factor the way the sphere
					// version does, so jellyfish get the full 0..1 factor.
					distToCur *= getLineOfSightFactor(pos, cur.transform);
					jellyNRG.sendAudioAggro(distToCur, target, source);
				}
			}else{
				Enemy_Controller eCont = Enemy_Controller.GetEnemyController(cur.gameObject);//check if its null
				if(eCont != null){
					if(eCont.HasBeenAudioAggrod){continue;}//check if we're already audioaggro'ed
				
					float distToCur = Vector3.Distance(pos,cur.transform.position);
					
					distToCur = baseVolume - (baseVolume * (distToCur / audioTravelDistance));
					distToCur *= getLineOfSightFactor(pos, eCont);
					
					if(eCont.sendAudioAggro(distToCur, target, source) && isRPG){
						//RnD!
						if(StrafeMan_Controller.playerComponent.Charisma > 0 && UnityEngine.Random.value < StrafeMan_Controller.playerComponent.Charisma * 0.08f){
							if(eCont is Stalker2_Controller || eCont is Glutton2_Controller){
								//Troublesome Isn't likely very useful
								HostileEnemy hostCont = eCont.gameObject.AddComponent<HostileEnemy>();
								GameObject head = eCont.getBodyPartById("Head");
								UnityEngine.GameObject tv11Charmed = (UnityEngine.GameObject)UnityEngine.GameObject.Instantiate(UnityEngine.Resources.Load("Charmed"));
								tv11Charmed.transform.parent = head.transform;
								tv11Charmed.transform.localPosition = Vector3.zero;
								
								hostCont.Radius = 15;
								hostCont.TryStart();
								
								if(eCont is Glutton2_Controller){
									for(int j = 0; j < eCont.SeekSpeeds.Length; j++){
										eCont.SeekSpeeds[j] *= 1.5f;
									}
								}
								
								
								
							}
						}
						
					}
					
				}
			}
			
		}
		
	}
	
	public static float getLineOfSightFactor(Vector3 point1, Enemy_Controller enemy){
		
		Vector3 y = enemy.transform.position;
			
		Ray ray = new Ray(point1,y - point1);
	
		float tdis = Vector3.Distance(point1, y);
		
		// The ray is drawn with the unit direction, so the debug line is one unit long and not the
		// full distance.
		Debug.DrawRay(ray.origin,ray.direction,Color.magenta,100000);
		
		// Only layer-0 geometry between the point and the enemy counts as an obstruction. Every
		// hit collider counts, up to the 25 slots of _HitBuffer.
		int collided = Physics.RaycastNonAlloc(ray, _HitBuffer, tdis, Strafe_Utils.OnlyTheseLayers(new int[1]{LayerNumber.World}));
		
		if(collided == 0){//line of sight is good
			return 1f;
		}else{
			// Clear sight gives 1. The first obstruction drops this to 0.5 - 0.1 = 0.4, and each
			// further one removes another 0.1, down to about 0 after five. Float steps can leave a
			// tiny value near zero.
			float max = 0.5f;
			while(max > 0 && collided > 0){
				max -= 0.1f;
				collided--;
			}
			return max;
		}
	
	}
	
	public static float getLineOfSightFactor(Vector3 point1, Transform enemy){
		
		Vector3 y = enemy.position;
			
		Ray ray = new Ray(point1,y - point1);
	
		float tdis = Vector3.Distance(point1, y);
		
		Debug.DrawRay(ray.origin,ray.direction,Color.magenta,100000);
		
		int collided = Physics.RaycastNonAlloc(ray, _HitBuffer, tdis, Strafe_Utils.OnlyTheseLayers(new int[1]{LayerNumber.World}));
		
		if(collided == 0){//line of sight is good
			return 1f;
		}else{
			float max = 0.5f;
			while(max > 0 && collided > 0){
				max -= 0.1f;
				collided--;
			}
			return max;
		}
		
	}
	
	public static GameObject Instantiate( GameObject orig, Vector3 pos, Quaternion rot ){
		// Prefabs with an IPoolable_STRAFE component come from Strafe_Pooling. All other prefabs
		// are instantiated normally.
		Component poolable = orig.GetComponent(typeof(IPoolable_STRAFE));
		if(poolable == null){
			return UnityEngine.Object.Instantiate(orig, pos, rot) as GameObject ;
		}
		
		GameObject ret = Strafe_Pooling.Request(orig);
		ret.transform.position = pos;
		ret.transform.rotation = rot;
		
		return ret;
	}
	
	public static void RecursiveSetLayer( Transform trans, int layer ){
		// The tag only protects this one object. Its children are still visited and changed unless
		// they carry the tag too.
		if(!trans.CompareTag("DontChangeLayer")){
			trans.gameObject.layer = layer;
		}
		for ( int i = 0 ; i < trans.childCount ; i ++ ){
			RecursiveSetLayer( trans.GetChild(i), layer );
		}
	}
	
	public static void RecursiveSetLayer( GameObject go, int layer ){
		if(!go.CompareTag("DontChangeLayer")){
			go.layer = layer;
		}
		for ( int i = 0 ; i < go.transform.childCount ; i ++ ){
			RecursiveSetLayer( go.transform.GetChild(i), layer );
		}
	}
	
	public static float DecreaseFromPercentageIncrease(float PreviousIncrease){
		// This gives the multiplier that undoes a percentage increase. Example: +25% (0.25) gives
		// 1 - 0.25 / 1.25 = 0.8, and 1.25 * 0.8 = 1. An input of -1 divides by zero.
		return 1 - (PreviousIncrease / (1 + PreviousIncrease));
	}

	public static bool inState(Animator anim, string s){
		// Only animator layer 0 is checked. It needs at least one current clip, because index 0 is
		// read without a length check.
		string animcurClip = anim.GetCurrentAnimatorClipInfo(0)[0].clip.name;
		string animnextClip = String.Empty;
		AnimatorClipInfo[] nextClips = anim.GetNextAnimatorClipInfo(0);
		if(nextClips.Length > 0){
			animnextClip = anim.GetNextAnimatorClipInfo(0)[0].clip.name;
		}
		// A match on the next clip counts too, so this is true during a transition into s.
		if(animcurClip == s || animnextClip == s){
			return true;
		}
		return false;
	}

	public static Mesh CreateInvertedMesh(Mesh toInvert){
		if(toInvert == null){return null;}
		Mesh invertMesh = new Mesh();
			
		//copy trivial data
		invertMesh.vertices = toInvert.vertices;
		invertMesh.normals = toInvert.normals;
		invertMesh.triangles = toInvert.triangles;
		invertMesh.tangents = toInvert.tangents;
			
		//invert winding order on the triangles
		int[] invertedTris = invertMesh.triangles;
		int triCount = invertedTris.Length / 3;
		// Swapping the first two indices of each triangle reverses its winding, so the faces point
		// the other way.
		for(int i = 0; i < triCount; i ++){ //manually iterate over this mesh's tri's
			
			int temp = invertedTris[ i * 3 ]; 	//save the first vert in the line so that we can switch verts
			invertedTris[ i * 3 ] = invertedTris[ (i * 3) + 1]; //switch verts
			invertedTris[ ( i * 3 ) + 1 ] = temp; //switch verts
			
		}
		invertMesh.triangles = invertedTris; //once we're finsihed inverting the triangles, re value them
			
		//invert normals
		Vector3[] invertedNormals = invertMesh.normals;
		for(int i = 0; i < invertedNormals.Length; i ++){
			// The normals are negated so that lighting agrees with the flipped faces.
			invertedNormals[i] = -invertedNormals[i];//invert the normal to match the switched winding order
		}
		invertMesh.normals = invertedNormals;//once were finished inverting , re assign
			
		return invertMesh;		//return the new mesh so the original mesh stays intact
	}
	
	public static Vector3 RoundToCardinalDir(Vector3 Dir){
		float[] candidates = new float[3]{Dir.x,Dir.y,Dir.z};
		int firstMax = -1;
		float firstMaxVal = -1;
		// Only the axis with the largest magnitude is kept, and the others are zeroed. The strict
		// > keeps the earlier axis on a tie. The kept value is clamped, not set to ±1. Example:
		// (0.3, -0.8, 0.5) gives (0, -0.8, 0), and (3, 1, 0) gives (1, 0, 0).
		for(int i = 0; i < candidates.Length; i++){
			float curr = Mathf.Abs(candidates[i]);
			if(curr > firstMaxVal ){
				if(firstMax != -1){
					candidates[firstMax] = 0f;
				}
				firstMax = i;
				firstMaxVal = curr;
			}else{
				candidates[i] = 0;
			}
		}
		return new Vector3(Mathf.Clamp(candidates[0],-1,1),Mathf.Clamp(candidates[1],-1,1),Mathf.Clamp(candidates[2],-1,1));
	}
	
	public static Vector3 RoundToCardinalDirXZ(Vector3 Dir){
		float[] candidates = new float[2]{Dir.x,Dir.z};
		int firstMax = -1;
		float firstMaxVal = -1;
		// This is the same rule on the X and Z axes only, with y always 0.
		for(int i = 0; i < candidates.Length; i++){
			float curr = Mathf.Abs(candidates[i]);
			if(curr > firstMaxVal ){
				if(firstMax != -1){
					candidates[firstMax] = 0f;
				}
				firstMax = i;
				firstMaxVal = curr;
			}else{
				candidates[i] = 0;
			}
		}
		return new Vector3(Mathf.Clamp(candidates[0],-1,1),0f,Mathf.Clamp(candidates[1],-1,1));
	}
	
	public static bool CheckEnemiesInArea(Bounds Area){
		
		int hits = Physics.OverlapBoxNonAlloc(Area.center,Area.extents,_EnemyBuffer,Quaternion.identity,
			Strafe_Utils.OnlyTheseLayers(new int[]{LayerNumber.Enemies})
			);
		
		// Only enemies with a HealthHandler and health above 0 count. Corpses still on layer 14
		// are ignored.
		for(int i = 0 ; i < hits ; i++ ){
			Enemy_Controller curEnemy = _EnemyBuffer[i].GetComponent<Enemy_Controller>();
			if(curEnemy == null){continue;}
			HealthHandler hp = curEnemy.GetComponent<HealthHandler>();
			if(hp != null && hp.health > 0){ return true; }
		}
		
		return false;
	}
	
	public static void GetEnemiesInArea(Bounds Area, List<Enemy_Controller> results){
		
		int hits = Physics.OverlapBoxNonAlloc(Area.center,Area.extents,_EnemyBuffer,Quaternion.identity,
			Strafe_Utils.OnlyTheseLayers(new int[]{LayerNumber.Enemies})
			);
		
		results.Clear();
		
		for(int i = 0 ; i < hits ; i++ ){
			Enemy_Controller curEnemy = _EnemyBuffer[i].GetComponent<Enemy_Controller>();
			if(curEnemy == null){continue;}
			HealthHandler hp = curEnemy.GetComponent<HealthHandler>();
			if(hp != null && hp.health > 0){ results.Add(curEnemy);}
		}
		
	}
	
	public static bool CheckEnemiesInArea(Vector3 Center, Vector3 Extents, Quaternion Rotation = new Quaternion()){
			int hits = Physics.OverlapBoxNonAlloc(Center,Extents,_EnemyBuffer,Quaternion.identity,
					Strafe_Utils.OnlyTheseLayers(new int[]{LayerNumber.Enemies})
			);
			for(int i = 0 ; i < hits ; i++ ){
				Enemy_Controller curEnemy = _EnemyBuffer[i].GetComponent<Enemy_Controller>();
				if(curEnemy == null){continue;}
				HealthHandler hp = curEnemy.GetComponent<HealthHandler>();
				if(hp != null && hp.health > 0){ return true;}
			}
			return false;
		
	}
	
	public static bool CheckEnemiesInArea(BoxCollider Area){
		
		// This overload uses the collider's size scaled to world space and its rotation.
		// HowManyEnemiesInArea(BoxCollider) below uses the world axis-aligned bounds instead.
		int hits = Physics.OverlapBoxNonAlloc(Area.bounds.center,Vector3.Scale(Area.size, Area.transform.lossyScale)/2 ,_EnemyBuffer,Area.transform.rotation,
			Strafe_Utils.OnlyTheseLayers(new int[]{LayerNumber.Enemies})
			);
		
		for(int i = 0 ; i < hits ; i++){
			Enemy_Controller curEnemy = _EnemyBuffer[i].GetComponent<Enemy_Controller>();
			if(curEnemy == null){continue;}
			HealthHandler hp = curEnemy.GetComponent<HealthHandler>();
			if(hp != null && hp.health > 0){ return true; }
		}
		
		return false;
	}	
	
	
	public static bool CheckEnemiesInArea(Vector3 Center, float Radius){
				
		int hits = Physics.OverlapSphereNonAlloc(Center,Radius,_EnemyBuffer,Strafe_Utils.OnlyTheseLayers(new int[]{LayerNumber.Enemies}));
		for(int i = 0 ; i < hits ; i++ ){
			Enemy_Controller curEnemy = _EnemyBuffer[i].GetComponent<Enemy_Controller>();
			if(curEnemy == null){continue;}
			HealthHandler hp = curEnemy.GetComponent<HealthHandler>();
			if(hp != null && hp.health > 0){ return true;}
		}
		return false;
		
	}
	
	public static int HowManyEnemiesInArea(BoxCollider Area){
		
		int hits = Physics.OverlapBoxNonAlloc(Area.bounds.center,Area.bounds.extents,_EnemyBuffer,Quaternion.identity,
			Strafe_Utils.OnlyTheseLayers(new int[]{LayerNumber.Enemies})
			);
		
		int count = 0;
		
		for(int i = 0 ; i < hits ; i++ ){
			Enemy_Controller curEnemy = _EnemyBuffer[i].GetComponent<Enemy_Controller>();
			if(curEnemy == null){continue;}
			HealthHandler hp = curEnemy.GetComponent<HealthHandler>();
			if(hp != null && hp.health > 0){ count++;}
		}
		
		return count;
	}
	
	public static int HowManyEnemiesInArea(BoxCollider Area, LevelNode1 Node){
	
		int hits = Physics.OverlapBoxNonAlloc(Area.bounds.center,Area.bounds.extents,_EnemyBuffer,Quaternion.identity,
			Strafe_Utils.OnlyTheseLayers(new int[]{LayerNumber.Enemies})
			);
		
		int count = 0;
		
		Ray ray = new Ray(Vector3.zero,Vector3.down);
		
		for(int i = 0 ; i < hits ; i++ ){
			Enemy_Controller curEnemy = _EnemyBuffer[i].GetComponent<Enemy_Controller>();
			if(curEnemy == null){continue;}
			HealthHandler hp = curEnemy.GetComponent<HealthHandler>();
			if(hp != null && hp.health > 0){ 
				// The ray starts 0.2 units above the enemy and goes down 25 units. The enemy
				// counts only if some layer-0 collider under it has Node as its root, which keeps
				// enemies standing in neighbouring nodes out of the count.
				ray.origin = curEnemy.transform.position + Vector3.up * 0.2f;
				int collideCount = Physics.RaycastNonAlloc(ray , _HitBuffer, 25,Strafe_Utils.OnlyTheseLayers(new int[]{LayerNumber.World}));//environment only dude
				
				bool found = false;
			
				
				for(int j = 0; j < collideCount; j ++){
					if(_HitBuffer[j].collider.transform.root == Node.transform){
						found = true;
						break;
					}
				}
				
				if(found){
					count++;
				}
			}
		}
		
		
		
		
		return count;
	}
	
	public static void GetEnemiesInArea(Bounds Area, LevelNode1 Node, List<Enemy_Controller> results){
		
		int hits = Physics.OverlapBoxNonAlloc(Area.center,Area.extents,_EnemyBuffer,Quaternion.identity,
			Strafe_Utils.OnlyTheseLayers(new int[]{LayerNumber.Enemies})
			);
		
		results.Clear();
		
		Ray ray = new Ray(Vector3.zero,Vector3.down);
		
		for(int i = 0 ; i < hits ; i++ ){
			Enemy_Controller curEnemy = _EnemyBuffer[i].GetComponent<Enemy_Controller>();
			if(curEnemy == null){continue;}
			HealthHandler hp = curEnemy.GetComponent<HealthHandler>();
			if(hp != null && hp.health > 0){
				ray.origin = curEnemy.transform.position + Vector3.up * 0.2f;
				int collideCount = Physics.RaycastNonAlloc(ray , _HitBuffer, 25,Strafe_Utils.OnlyTheseLayers(new int[]{LayerNumber.World}));
				
				bool found = false;
			
				for(int j = 0; j < collideCount; j ++){
					if(_HitBuffer[j].collider.transform.root == Node.transform){
							found = true;
							break;
					}
				}
				
				if(found){
					results.Add(curEnemy);
				}
			}
		}
		
	}
	
	
	public static void KillEnemiesInArea(Bounds Area){
		
		int hits = Physics.OverlapBoxNonAlloc(Area.center,Area.extents,_EnemyBuffer,Quaternion.identity,
			Strafe_Utils.OnlyTheseLayers(new int[]{LayerNumber.Enemies})
			);
		
		for(int i = 0 ; i < hits ; i++ ){
			Enemy_Controller curEnemy = _EnemyBuffer[i].GetComponent<Enemy_Controller>();
			if(curEnemy == null){continue;}
			HealthHandler hp = curEnemy.GetComponent<HealthHandler>();
			if(hp != null && hp.health > 0){ 
				// The damage is attributed to the player with source "ForcedKill". The amount is
				// large enough to exceed any health value.
				curEnemy.GetComponent<HealthHandler>().sendDamage(StrafeMan_Controller.playerGameObject,curEnemy.GetComponent<HealthHandler>(),"ForcedKill",10000000, false);//10.000.000 damage should be plenty to clear a glutton 	
			}
		}
	}
	
	public static void DeleteEnemiesInArea(Bounds Area){
		
		int hits = Physics.OverlapBoxNonAlloc(Area.center,Area.extents,_EnemyBuffer,Quaternion.identity,
			Strafe_Utils.OnlyTheseLayers(new int[]{LayerNumber.Enemies})
			);
		
		for(int i = 0 ; i < hits ; i++ ){
			Enemy_Controller curEnemy = _EnemyBuffer[i].GetComponent<Enemy_Controller>();
			if(curEnemy == null){continue;}
			// There is no health check, so dead enemies are destroyed too. The whole GameObject is
			// removed, not just the controller.
			UnityEngine.Object.Destroy(curEnemy.gameObject);
		}
		
	}

}
