/*
 * A cluster projectile that leaves the player's muzzle and, while its root copy is alive, splits
 * when Shoot is pressed. The split spawns AmountInside smaller projectiles with random spread,
 * releases the child rigidbodies as debris and destroys the bullet. The root adds one to the
 * shared ClusterBomb.Clusters count on its first Update, and ScifiLauncher holds off firing while
 * that count is above zero. Spawned pieces are marked non-root, so they neither move to the muzzle
 * nor split.
 */
using UnityEngine;

public class ScifiBullet : ClusterBomb
{
	public AudioClip[] ScatterSFX;

    public float UpAndDownSpread = 5;

    public float BlastSpeed = 12;

	public override void OnEnable()
	{
		Physics.IgnoreCollision (GetComponent<Collider>(), StrafeMan_Controller.playerComponent.GetComponentInChildren<Collider>());
	}

	override protected void Start()
	{
		MyRB.velocity = transform.forward*force;	
		// Adds a third of the player's forward speed, so moving forward at 9 adds 3; moving
		// backward adds nothing.
		float scrollDir = StrafeMan_Controller.playerGameObject.transform.InverseTransformDirection(StrafeMan_Controller.playerComponent.Velocity).z;
		if(scrollDir > 0)
			MyRB.velocity += transform.forward * (scrollDir / 3f);

		transform.parent = null;
		if(root == false) return;
		transform.position = GameObject.Find("muzzle").transform.position;
		transform.position = transform.position + transform.forward * 0.3f;

		if(root)
		{
			childRBs = GetComponentsInChildren<Rigidbody>();
			for(int i = 0; i < childRBs.Length ; i++)
			{
				var RB = childRBs[i];
				if(RB.transform.parent != null)
				{
					// The root's own body was just unparented, so only its children lose
					// collisions until the split.
					RB.detectCollisions = false;
				}
			}
		}

		if(Cluster_Launch != null)
		{
			var audioOut =Strafe_Utils.PlayAudioAt (Cluster_Launch, transform.position, 1f, 5f, 1f, group);
			audioOut.spatialBlend = 1;
		}
	}

	public override void Update()
	{
		if(firstupdate)
		{
			firstupdate = false;

			if(root)
				Clusters += 1;
		}

		if(root && Input.GetButtonDown("Shoot"))
		{
			//Explode cluster as a whole
			for(int i = 0; i < AmountInside; i++)
			{
				int aloft = Random.Range(0, 360);
                float radSpread = Random.Range(-ProjectileSpread,ProjectileSpread);
				// Yaw is random within plus or minus ProjectileSpread degrees and pitch within
				// plus or minus UpAndDownSpread.
				Quaternion TheRot = transform.rotation * Quaternion.AngleAxis(radSpread, Vector3.up);

                float upShoot = Random.Range(-UpAndDownSpread, UpAndDownSpread);
                TheRot *= Quaternion.AngleAxis(upShoot, Vector3.right);
                
                GameObject Decompressed;
                if(SeperateInsidePrefab != null)
                {
                    Decompressed = Instantiate(SeperateInsidePrefab,MyCenter.position,TheRot) as GameObject;
                }
                else
                {
                    Decompressed = Instantiate(this.gameObject,MyCenter.position,TheRot) as GameObject;
                }
				Decompressed.transform.localScale = new Vector3(transform.localScale.x/scaleDecreaseDivder,
					transform.localScale.y/scaleDecreaseDivder,
					transform.localScale.z/scaleDecreaseDivder);
				ClusterBomb cb = Decompressed.GetComponent<ClusterBomb>();
				cb.root = false;
				cb.enabled = true;
				cb.AmountInside -= reduction;
				cb.force = BlastSpeed;
				// Each piece gets BlastSpeed as its launch force, held to 0 to 1000, and
				// AmountInside lowered by reduction.
				cb.force = Mathf.Clamp(cb.force, 0, 1000);
			}
			if(root)
			{
				Instantiate(SmokeEffect, MyCenter.position, Quaternion.LookRotation(transform.forward));


				// A random ScatterSFX clip plays, and only when Cluster_Decompress is also
				// assigned.
				if(Cluster_Decompress != null && ScatterSFX != null && ScatterSFX.Length > 0)
				{
					var audioOut = Strafe_Utils.PlayAudioAt (ScatterSFX[Random.Range(0, ScatterSFX.Length)], transform.position, 1f, 15f, 0, group);
					audioOut.spatialBlend = 1;
				}

				Vector3 releaseVelocity = MyRB.velocity;
				for(int i = 0 ; i < childRBs.Length ; i ++)
				{
					Rigidbody childRB = childRBs[i];
					childRB.detectCollisions = true;
					childRB.isKinematic = false;
					childRB.transform.parent = null;
					childRB.gameObject.layer = LayerNumber.Static;
					// Debris keeps the bullet's velocity divided by 1.4, e.g. 14 becomes 10, plus
					// a random nudge of up to 0.5.
					childRB.velocity = (releaseVelocity/1.4f) + Random.onUnitSphere/2.0f;
					childRB.angularVelocity = Random.onUnitSphere*3.0f;
				}
			}
			Destroy(this.gameObject);
		}

	}
}
