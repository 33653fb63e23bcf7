/*
 * Moves a disc projectile by hand rather than through physics. Start places it at the muzzle and
 * folds part of the player's velocity into its heading and speed. Each LateUpdate then sweeps a
 * sphere of Radius along that frame's travel, and on a hit it explodes, hides its mesh and fades
 * out over one second.
 */
using UnityEngine;

public class SpinFusor : MonoBehaviour {

	public float Speed;
	public float Radius;
    public float inHeritence_0To1 = 1;
    public float maxDamage = 100;
    public float Force;
	public AudioSource TrailSound;
	public GameObject ExplosionPrefab;
    public float explosionDamageRadius = 1;
    public float explosionForceRadius = 1;
    public GameObject DecalPrefab;
	protected Transform PlayerCam;
	Vector3 AdjustedForward;
	TrailRenderer TR;
	/// <summary>
	/// A one-element array lets the fade coroutine write the volume back, and LateUpdate copies
	/// that value onto TrailSound.
	/// </summary>
	float[] Volume = {1};//damn you references
	void Start () 
	{
		Volume [0] = TrailSound.volume;
		TR = GetComponent<TrailRenderer> ();
		transform.position = GameObject.Find("muzzle").transform.position;
		// With player velocity (10,0,0), inheritance 0.5 and Speed 40 forward, the sum is
		// (5,0,40), so Speed becomes about 40.3 and AdjustedForward becomes its unit direction.
		AdjustedForward = StrafeMan_Controller.playerComponent.Velocity * inHeritence_0To1;
		AdjustedForward += transform.forward * Speed;
		Speed = AdjustedForward.magnitude;
		AdjustedForward = AdjustedForward.normalized;
		PlayerCam = StrafeMan_Controller.playerComponent.myCamera.transform;
		transform.rotation = PlayerCam.rotation;
	}

	void LateUpdate () 
	{
		TrailSound.volume = Volume [0];
		Vector3 fDir = AdjustedForward * Speed * Time.deltaTime;
		// The cast starts at the disc, and its length is this frame's travel, so
		// the disc never moves into a surface it would hit.
		Ray mRay = new Ray (transform.position, AdjustedForward);
		RaycastHit hitInfo;
		if (Physics.SphereCast (mRay,Radius,out hitInfo,Speed * Time.deltaTime,Strafe_Utils.AllLayersExcept(LayerNumber.Bullets,LayerNumber.IgnorePlayerWeapons,LayerNumber.DebrisBouncer))) {
			Explode (hitInfo);
		} else {
			transform.position = transform.position + fDir;
		}
	}
    void Explode(RaycastHit hitInfo)
    {
        transform.position = hitInfo.point;
        Speed = 0;
        ////because this one only checks for explosion impact, I just handle score and stuff here
        if (hitInfo.collider.gameObject.layer == LayerNumber.EnemiesFlying || hitInfo.collider.gameObject.layer == LayerNumber.Enemies)
        {
            // Only hits on the two enemy layers raise the level hit count and reach the enemy
            // controller, which gets both rocketHit and bulletHit.
            StrafeMan_Controller.playerComponent.myEventHandler.HitsThisLevel.Set(StrafeMan_Controller.playerComponent.myEventHandler.HitsThisLevel.Get() + 1);

            Enemy_Controller find = Enemy_Controller.GetEnemyController(hitInfo.collider.gameObject);
            if (find != null)
            {
                find.rocketHit(hitInfo);
                find.bulletHit(hitInfo);
            }
        }

        if (ExplosionPrefab != null)
        {
            // The explosion sits 0.2 units off the surface and is nudged a further 0.01 along its
            // forward, which faces along the normal.
            GameObject buabua = vp_Utility.Instantiate(ExplosionPrefab, hitInfo.point + hitInfo.normal * 0.2f, Quaternion.LookRotation(hitInfo.normal, transform.up)) as GameObject;
            buabua.transform.Translate(Vector3.forward * 0.01f);
        }

        if (DecalPrefab != null && !Spawner1.DoesSurfaceBreakHeightVariance(hitInfo, hitInfo.point + hitInfo.normal, 0.35f, 0.01f))
        {
            Quaternion qd = Quaternion.LookRotation(hitInfo.normal, transform.up);
            GameObject buabua = Instantiate(DecalPrefab, hitInfo.point + hitInfo.normal * 0.05f, qd) as GameObject;
            // Parenting to the hit transform makes the decal move with whatever was struck.
            buabua.transform.parent = hitInfo.transform;
        }

        Strafe_Utils.applyAudioAggro(transform.position, 40f, 3f, null, "Default");
        FracturedChunk Chunk = hitInfo.collider.GetComponent<FracturedChunk>();
        if (Chunk != null)
        {
            Chunk.DetachFromObject(true);
        }
        Speed = 0;
        // Removing the first child's mesh hides the disc at once, while the object stays alive for
        // the one-second sound fade and destroy timer.
        Destroy(transform.GetChild(0).GetComponent<pb_Object>());
        Destroy(transform.GetChild(0).GetComponent<MeshRenderer>());
        vp_Timer.In(1f, delegate ()
        {
            Destroy(gameObject);
        });

        StartCoroutine(MusicController.FadeValue(TrailSound.volume, 0f, 1f, Volume));

        Exploder myExploder = GetComponent<Exploder>();
        if (myExploder != null)
            myExploder.Explode();
    }
}
