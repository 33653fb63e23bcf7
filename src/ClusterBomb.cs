/*
 * Runs a cluster projectile that can split in flight. A root bomb launches from the muzzle tilted
 * upward and carries child rigidbodies with collisions off. A static counter tracks live roots,
 * and the launcher uses it to block refiring. Pressing Secondary while a root is alive spawns
 * AmountInside smaller sub-bombs with upgraded damage and releases the carried children as debris.
 * On any collision the bomb explodes and, on a flat enough surface, leaves a scorch decal.
 */
using UnityEngine;
using UnityEngine.Audio;

public class ClusterBomb : MonoBehaviour {
	public TrailRenderer trail;
	public float bulletSpeedDivider = 1.25f;
	public bool cleave;
	public float rangeImpactReduction;
	protected float lifetime;
	/// <summary>
	/// Counts root bombs in flight. It rises in a root's first Update, falls in its OnDisable, and
	/// is clamped at zero.
	/// </summary>
	public static int Clusters =0;
	public Exploder MyExploder;
	public float force;
	public float AmountInside = 2;
	public float reduction = 1;
	public float forceDecrease;
	public float ProjectileSpread = 5;
	public GameObject SeperateInsidePrefab;
	public GameObject SmokeEffect;
	public float scaleDecreaseDivder = 2;
	public float UpAngleModifier = 20;
	protected Vector3 myDir;
	protected float Speed;
	public Rigidbody MyRB;
	public bool root = true;//clusters inside don't have this property.
	public Transform MyCenter;
	protected bool firstupdate = true;
	public GameObject ExplosionDecal;
	protected Rigidbody[] childRBs;
	public AudioClip Cluster_Decompress;
	public AudioClip Cluster_Launch;
	public AudioClip[] PossibleClusterLaunch;
	public AudioMixerGroup group;
	public float fuse = .3f;
	// Use this for initialization
	virtual protected void Start () {
		// Every bomb, root or sub-bomb, starts moving along its forward axis at force and leaves
		// its parent.
		MyRB.velocity = transform.forward*force;
		transform.parent = null;
		if(!root){return;}
		// Only root bombs are moved to the object named muzzle; sub-bombs keep the spawn position
		// they were given.
		transform.position= GameObject.Find("muzzle").transform.position;
		transform.position +=transform.forward*.3f;//so it spawns in front of the weapon/player.
		if(root){
			// Rigidbodies that still have a parent ride inside the bomb and get no collisions
			// until they are released by the split.
			childRBs = GetComponentsInChildren<Rigidbody>() ;
			foreach(Rigidbody rb in childRBs){
				if(rb.transform.parent!=null){
					rb.detectCollisions =false;
				}
			}
		}
		// A random clip from PossibleClusterLaunch, when there is one, replaces the Cluster_Launch
		// set in the inspector.
		if (PossibleClusterLaunch != null && PossibleClusterLaunch.Length > 0) {
			Cluster_Launch = PossibleClusterLaunch [UnityEngine.Random.Range (0, PossibleClusterLaunch.Length)];
		}
		if (Cluster_Launch != null) {
			var CLSound = Cluster_Launch.PlayAudioAt (transform.position,1.0f,5f,1,group,true);
			CLSound.spatialBlend = 1f;
		}
	}
	public virtual void OnEnable(){
			if(root){
				// A negative angle about the local right axis pitches the root's forward upward by
				// UpAngleModifier degrees.
				transform.rotation *= Quaternion.AngleAxis (-UpAngleModifier, Vector3.right);
			}
	}
	public virtual void OnDisable(){
		if (root) {
			ClusterBomb.Clusters--;
			ClusterBomb.Clusters = Mathf.Clamp (ClusterBomb.Clusters, 0, int.MaxValue);
		}
	}
	virtual public void Update () {
		if(firstupdate){//hacky way to count all clusters.
			firstupdate=false;
			if(root){
				ClusterBomb.Clusters++;
			}
		}
		// Only root bombs split; every spawned sub-bomb has root set to false.
		if(root && Input.GetButtonDown("Secondary")){
			// Aims halfway between straight down and the current heading, so the spread cone
			// points forward and downward.
			transform.rotation = Quaternion.LookRotation((Vector3.down+transform.forward).normalized);//to make sure all bullets go roughly forward;
			// The loop runs while i is below a float count, so AmountInside 2.5 gives three
			// sub-bombs.
			for(int i=0;i<AmountInside;i++){
				// The integer Random.Range excludes its upper bound, so the roll is 0 to 359
				// degrees. The yaw offset is up to ProjectileSpread each way.
				int RandomAngle=UnityEngine.Random.Range(0,360);
				float RandAngle = UnityEngine.Random.Range(-ProjectileSpread,ProjectileSpread);
				Quaternion SpreadRot = transform.rotation*Quaternion.Euler(0,0,RandomAngle)*Quaternion.Euler(0,RandAngle,0);
				GameObject temp;
				if(SeperateInsidePrefab!=null){
				temp = Instantiate (SeperateInsidePrefab, MyCenter.position, SpreadRot) as GameObject;
				}
				else{
				// Root is cleared during the self-clone so the copy is instantiated as a non-root
				// and skips the root-only tilt in its OnEnable.
				root = false;
				temp = Instantiate(this.gameObject, MyCenter.position, SpreadRot) as GameObject;
				root = true;
				}
				// Each sub-bomb is smaller by scaleDecreaseDivder; with the default of 2, a scale
				// of 1 becomes 0.5.
				temp.transform.localScale = new Vector3(transform.localScale.x/scaleDecreaseDivder,transform.localScale.y/scaleDecreaseDivder,transform.localScale.z/scaleDecreaseDivder);
				ClusterBomb Sub = temp.GetComponent<ClusterBomb>();
				Sub.root = false;
				Sub.enabled=true;
				ISecondaryDamageUpgrades damageupgrades = GetComponent<ISecondaryDamageUpgrades>();
				// Scales the sub-bomb's exploder by the upgrade component on this bomb. Damage
				// values already on the prefab are multiplied, not replaced.
				Sub.MyExploder.MaxDamage*=damageupgrades.DamageMultiplier;
				Sub.MyExploder.MinDamage*=damageupgrades.DamageMultiplier;
				//end of upgradable values.
				Sub.AmountInside-=reduction;
				// Sub-bombs inherit the speed measured in the last FixedUpdate, limited to
				// 0..1000.
				Sub.force=Speed;
				Sub.force = Mathf.Clamp(Sub.force,0f,1000f);
			
			}
			if(root){
					Instantiate(SmokeEffect,MyCenter.position,Quaternion.identity);
					if(Cluster_Decompress!=null){
						AudioSource AS=Cluster_Decompress.PlayAudioAt(transform.position,1f,15f,0f,group,true);
						AS.spatialBlend=1f;
					}
					// Read once, before the loop, so all released pieces share the bomb's velocity
					// at the moment of the split.
					Vector3 releaseVelocity = MyRB.velocity;
					for(int i = 0; i< childRBs.Length;i++){
						Rigidbody rb = childRBs[i];
						rb.detectCollisions=true;
						rb.isKinematic = false;
						rb.transform.parent=null;
						rb.gameObject.layer = LayerNumber.Static;
						// With a velocity of 20 and a divider of 1.25, each piece leaves at 16
						// plus a random jitter of up to 0.5 in any direction.
						rb.velocity = releaseVelocity/bulletSpeedDivider+UnityEngine.Random.onUnitSphere/2f;
						rb.angularVelocity = UnityEngine.Random.onUnitSphere*(3f);
					}
				}
				Destroy (this.gameObject);
			}
	}
	/// <summary>
	/// Caches the heading and speed that the split uses. Rotation follows velocity only when it is
	/// nonzero, because LookRotation of a zero vector is undefined.
	/// </summary>
	virtual public void FixedUpdate(){
		myDir = MyRB.velocity.normalized;
		Speed = MyRB.velocity.magnitude;
		if(MyRB.velocity.sqrMagnitude>0){
			transform.rotation = Quaternion.LookRotation(MyRB.velocity.normalized);
		}
	}
	virtual public void OnCollisionEnter(Collision Col){
		MyExploder.Explode();
		// Destroy takes effect at the end of the frame, so the decal code below still runs.
		Destroy(this.gameObject);
			//test if is surface is too sloped
	Ray ray = new Ray(MyCenter.position,(Col.contacts[0].point-MyCenter.position).normalized);
		RaycastHit hit = new RaycastHit();
		if(Physics.Raycast(ray,out hit,1,Strafe_Utils.AllLayersExcept (new int[]{LayerNumber.Player,LayerNumber.Bullets}))){
			// No decal is placed when Spawner1.DoesSurfaceBreakHeightVariance reports the surface
			// as breaking its limits.
			if(  !Spawner1.DoesSurfaceBreakHeightVariance(hit,ray.origin,.35f,.01f)  ){
			Quaternion rot = Quaternion.LookRotation(hit.normal);
			rot*=Quaternion.AngleAxis(UnityEngine.Random.value*360,Vector3.forward);
		
				// Lifted 0.05 off the surface along the normal and spun randomly around it, so
				// decals do not overlap in the same pattern.
				GameObject explosionDecal = MonoBehaviour.Instantiate (ExplosionDecal, hit.point+hit.normal*.05f, rot) as GameObject;
				explosionDecal.transform.localScale = Vector3.one*2;
				// Keeps its world position while parenting, so the decal follows a moving hit
				// object.
				explosionDecal.transform.SetParent(hit.transform,true);
		//move it to the terrain so it moves with it.
			}
		}
	}
}
