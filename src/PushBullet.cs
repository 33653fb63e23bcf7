/*
 * A push projectile built on ReliableBullet. Start steps it half a unit forward; if the player
 * looks within RocketJumpThresh degrees of straight down with a surface under 5 units ahead, it
 * sets the player's fall speed for a rocket jump. HasHit stops the bullet at the hit point and
 * handles damage, force, decal and fracture, then calls Push, which kills, ragdolls or shoves the
 * enemy and arms collision listeners that damage parts striking things. Update ages the bullet and
 * calls explode at maxLifeTime, while LateUpdate inflates any GrowParts as it ages.
 */
using UnityEngine;
using System;
using System.Linq;
using System.Collections.Generic;
using Random = UnityEngine.Random;
using BehaviorDesigner.Runtime.Tactical;
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;

public class PushBullet : ReliableBullet
{

	public AudioClip PushSFX;
	public UnityEngine.Audio.AudioMixerGroup Mixer;
	protected float lifeTime;
	public List<GameObject> effectsToSpawn;
	public float explosionForce;
	public float explosionRadius;
	public float explosionUpModifier;
	public Color StartColor;
	public Color EndColor;
	protected bool grow;
	public GameObject ExplosionDecal;
	public MeshRenderer RendererToChangeColor;
	protected Material m;
	public float MinLifeTime = 1f;

	/// <summary>
	/// Filled by PickBodyParts; LateUpdate scales these transforms and explode damages the first
	/// one.
	/// </summary>
	protected List<Transform> GrowParts;

	protected bool MouseDown = true;

	public GameObject BloodyExplosionEffect;
	public float force;
	public int maxLifeTime = 5;
	public float maxDamage = 50f;
	public float forceToExplode = 500;
	public float MaxGrow = 2.5f;
	public float multiplierForRagDolls = 1f;
	public float RocketJumpThresh = 22f;
	public float RocketJumpAmount = 0.27f;
	protected override void Start()
	{
		base.Start();

		transform.position += transform.forward * 0.5f;
		var angle = Vector3.Angle (Vector3.down, StrafeMan_Controller.playerComponent.myCamera.transform.forward );
		if (angle <= RocketJumpThresh)
		{
			var ray = new Ray (transform.position, transform.forward) ;
			RaycastHit hit;
			if (Physics.Raycast (ray, out hit, 5f))
			{
				StrafeMan_Controller player = StrafeMan_Controller.playerComponent;
				player.setMotorThrottleY (.01f); 
				player.FallSpeed=RocketJumpAmount;
			}
		}

	}


	protected void Update()
	{

		lifeTime += Time.deltaTime;

		lifeTime = Mathf.Clamp(lifeTime,0f,maxLifeTime);
		
		// Clamping makes lifeTime land exactly on maxLifeTime, so this equality fires; with the
		// default of 5, explode is called after 5 seconds.
		if (lifeTime == maxLifeTime)
		{
			explode();
			
		}
	
	}

	public override void HasHit (Ray ray, RaycastHit hitInfo)
	{

		shouldLerp = false;
		
		TrailRenderer t = GetComponentInChildren<TrailRenderer>();
		if (t != null)
		{
			t.enabled = false;
		}
		
		shouldLerp = false;
		
		transform.position = hitInfo.point;
		
		if (hitInfo.collider.gameObject.layer == LayerNumber.EnemiesFlying || hitInfo.collider.gameObject.layer == LayerNumber.Enemies) {
			
			StrafeMan_Controller.playerComponent.myEventHandler.HitsThisLevel.Set(StrafeMan_Controller.playerComponent.myEventHandler.HitsThisLevel.Get() + 1);
			
			Enemy_Controller controller = Enemy_Controller.GetEnemyController (hitInfo.collider.gameObject);
			if (controller != null)
				controller.bulletHit(hitInfo);
			
		}
		
		// Layers in NoDecalOnTheseLayers get no impact prefab. Otherwise the prefab is nudged 0.01
		// off the surface and parented so it follows the hit object.
		List<int> dontHandleTheseLayers = new List<int>(NoDecalOnTheseLayers);
		if (!dontHandleTheseLayers.Contains(hitInfo.collider.gameObject.layer))
		{	
			
			if (m_ImpactPrefab != null) {
				GameObject go = vp_Utility.Instantiate( m_ImpactPrefab, hitInfo.point, Quaternion.LookRotation(hitInfo.normal)) as GameObject; 
				go.transform.Translate(Vector3.forward*.01f);
				go.transform.parent = hitInfo.collider.gameObject.transform;
				
			}
		}
		
		Strafe_Utils.applyAudioAggro (transform.position, 20, 3, null, "Default");
		
		// HANDLE FRACTURING
		FracturedChunk fracture = hitInfo.collider.GetComponent<FracturedChunk>();
		if (fracture != null)
			fracture.DetachFromObject(true);
		
		
		// CHECK IF IT HAS HEALTH
		HealthHandler h = HealthHandler.getHandler(hitInfo.collider.gameObject);
		
		if(h != null)
		{
			h.sendDamage(this.gameObject, h, DamageMethodName, (int)Damage);		
		}
		
		
		
		if (hitInfo.collider.attachedRigidbody != null)
			hitInfo.collider.attachedRigidbody.AddForceAtPosition(transform.forward * Force, hitInfo.point);
		Enemy_Controller.AttemptAddForce (transform.forward * Force, hitInfo.point, hitInfo.transform, hitInfo.collider);
		
		// Parenting to the hit collider keeps the bullet on a moving target until it explodes.
		transform.parent = hitInfo.collider.transform;
		
		playImpact ();
		Push (hitInfo);

	}

	override protected void LateUpdate()
	{
		base.LateUpdate();

		if (GrowParts!=null && GrowParts.Count > 0)
		{
			for (int i = 0; i < GrowParts.Count; i++){
				// With MaxGrow 2.5 and maxLifeTime 5, a lifeTime of 3 gives 1.5; below 2 seconds
				// the floor keeps the amount at 1.
				float amount = Mathf.Clamp((MaxGrow *(lifeTime/maxLifeTime)), 1f, MaxGrow );
				Debug.Log(amount);
				Vector3 diff = Vector3.one;
				// The first part's capsule decides the axis for every part. Its direction axis (0
				// is X, 1 is Y, 2 is Z) is set to 1, then all axes are multiplied by 1.3, so an
				// amount of 1.5 on a Y capsule gives about (1.95, 1.3, 1.95).
				CapsuleCollider col = GrowParts[0].GetComponent<CapsuleCollider>();
				diff.Scale(new Vector3(amount + Random.value* 0.2f, amount + Random.value* 0.2f ,amount + Random.value* 0.2f ));
				if (col != null)
				{
					if (col.direction == 0)
					{
						diff.x = 1f;
					}

					if (col.direction == 1)
					{
						diff.y = 1f;
					}

					if (col.direction == 2)
					{
						diff.z = 1f;
					}

					diff *= 1.3f;

				}
				Vector3 previousScale = GrowParts[i].localScale;
				GrowParts[i].localScale = diff;

				for (int j = 0; j < GrowParts[i].childCount; j ++ )
				{
					// Children are scaled by the ratio of the old to the new parent scale, so their
					// size stays steady from frame to frame.
					Vector3 childScale = GrowParts[i].GetChild(j).localScale;
					// A parent X scale going from 2 to 2.5 multiplies the child's X scale by 0.8.
					childScale.Scale(new Vector3(previousScale.x / diff.x, previousScale.y / diff.y, previousScale.z / diff.z));
					GrowParts[i].GetChild(j).localScale = childScale;
				}
			}
		}
	}

	
	/// <summary>
	/// Picks the hit collider as the part to grow only when its root has an Enemy_Controller. It
	/// then needs a BehaviorTree on this bullet to set Damage Accum.
	/// </summary>
	public void PickBodyParts(RaycastHit hit)
	{
		
		if (hit.collider.transform.root.GetComponent<Enemy_Controller>() != null)
		{
			GrowParts = new List<Transform> ();
			GrowParts.Add(hit.collider.transform);
		}
		

		BehaviorTree tree = GetComponent<BehaviorTree>();
		tree.SetVariableValue("Damage Accum", 4);
	}

	public void Push(RaycastHit hit)
	{
		Enemy_Controller controller  = hit.collider.transform.root.GetComponent<Enemy_Controller>();

		// The first entry of effectsToSpawn is spawned facing into the surface on every hit, enemy
		// or not.
		Instantiate(effectsToSpawn[0],hit.point,Quaternion.LookRotation(-hit.normal)* Quaternion.AngleAxis(-90,Vector3.right));

		bool exclude = true;

		// Nothing more happens unless the root has an Enemy_Controller and no
		// WarMachine_Controller.
		if (controller != null && controller.GetComponent<WarMachine_Controller>() == null) exclude = false;
		
		if (exclude == false){

			// Bio zombies are killed outright and skip the push.
			if (controller.GetComponent<BioZombie_Controller>() != null)
			{
				controller.GetComponent<BioZombie_Controller>().ForceDeath();
				return;
			}

			Strafe_Utils.PlayAudioAt (PushSFX, transform.position, 1f, 1f, 0f, Mixer, true, 1f, 1.01f, 0ul);

			// Enemies with ragdoll parts take 200 Push damage and get a force on each original
			// part that has a collider. They then lose their Animator and have their behaviour
			// tree disabled.
			if (controller.RagdollTransforms!=null && controller.RagdollTransforms.Count > 0)
			{
				HealthHandler h= hit.collider.transform.root.GetComponent<HealthHandler>();
				h.sendDamage (gameObject, h, "Push", 200f);
			
				foreach(var t in controller.OriginalTransforms)
				{
					if (t == null)
					{
						// A destroyed original transform is skipped.
						continue;
					}

					var c = t.GetComponent<Collider>();
					if (c == null)
						continue;

					Enemy_Controller.AttemptAddForce( (transform.forward + Vector3.up + Random.insideUnitSphere * .3f) * force * multiplierForRagDolls * .6f, transform.position, t, c, ForceMode.Acceleration );
					
					// The listener goes on the ragdoll counterpart of each original part.
					Transform r = controller.OriginalToRagDollTransform[t];

					CollisionListener listener = r.gameObject.AddComponent<CollisionListener>();

					// HitWall is attached 0.1 s later, so collisions in that first tenth of a
					// second deal no damage.
					vp_Timer.In(.1f, delegate{
						
						listener.OnEnterCallBacks += HitWall;
					});
				}

				Destroy(hit.collider.transform.root.GetComponent<Animator>());

				BehaviorTree btree = hit.collider.transform.root.GetComponent<BehaviorTree>();
				if (btree != null)
					btree.enabled =false;

			}
			else
			{
				// Other enemies get a shove scaled down by 1000, so a force of 5000 gives 5, and
				// the rigidbodies of child colliders become non-kinematic.
				controller.AddForce((transform.forward + Vector3.up + Random.insideUnitSphere * .3f) * (force / 1000f));
				
				foreach(Transform t in controller.transform)
				{
					if (t.GetComponent<Collider>() != null)
					{
						Rigidbody rig = t.GetComponent<Rigidbody>();
						if (rig != null)
						{
							rig.isKinematic =false;
						}
						
						CollisionListener listener = t.gameObject.AddComponent<CollisionListener>();
						
						vp_Timer.In(.1f, delegate{
							
							listener.OnEnterCallBacks += HitWall;
						});
						
					}
				}
			}		
		}
	}

	/// <summary>
	/// Each collision of a listened part deals 500 ForceGun damage, credited to the player, to that
	/// part's health handler if it has one.
	/// </summary>
	public static void HitWall(Collider collider, Collision collision)
	{
		
		HealthHandler h= HealthHandler.getHandler(collider.gameObject);
		
		if (h!=null){
			h.sendDamage (StrafeMan_Controller.playerGameObject, h, "ForceGun", 500);
		}
		
	}

	public void explode()
	{	

		// Destroy takes effect at the end of the frame, so the damage below still runs.
		Destroy(gameObject);

		if (GrowParts != null && GrowParts[0] != null)
		{
			HealthHandler h = HealthHandler.getHandler(GrowParts[0].gameObject);
			h.sendDamage (gameObject, h, "Growth", 50f);

			HealthHandler[] os = GrowParts[0].GetComponentsInChildren<HealthHandler>();

			if (BloodyExplosionEffect != null)
			{
				Instantiate(BloodyExplosionEffect, GrowParts[0].position + Vector3.up * 2f,Quaternion.identity );
			}

			// At most the first four handlers take the extra 50, so if 7 are found, only 4 are
			// hit.
			for (int i = 0; i < Mathf.Clamp(os.Length, 0, 4);i++)
			{
				os[i].sendDamage(gameObject, os[i], "Growth", 50f);
			}
	
		}
	}
}
