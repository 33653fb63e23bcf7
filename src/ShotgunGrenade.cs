/*
 * Launches a grenade from the muzzle, unless it is marked as an enemy's, tilted upward at a fixed
 * speed with randomized spin on each axis. While it flies, each physics step checks every live C4
 * and detonates through myExploder when one is within c4Forgiveness. A collision with anything
 * that has a HealthHandler detonates it at once. Other collisions may play a clink and start the
 * fuse instead.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.Audio;
public class ShotgunGrenade : MonoBehaviour
{
	public float FireForce;
	public float XSpinForce;
    public bool xRandomDirection;
	public float ySpinForce;
    public bool yRandomDirection;
	public float zSpinForce;
    public bool zRandomDirection;
	public Exploder myExploder;
	public Rigidbody myRB;
	public List<AudioClip> Dinks;
    [SerializeField]
    private bool enemyGrenade = false;

    public float xspinMinMultiplier = 0.3f;
    public float yspinMinMultiplier = 0.3f;
    public float zspinMinMultiplier = 0.3f;

    public float c4Forgiveness = 2;
    public float UpAngleModification = 20;
    public AudioMixerGroup group;
    public float dinkThresh = 1f;

	protected virtual void OnEnable()
	{
		if (!enemyGrenade)
			transform.position = GameObject.Find ("muzzle").transform.position;

		// Rotating by -UpAngleModification about local right pitches the nose up, so 20 launches
		// it 20 degrees above where it was facing.
		transform.rotation = Quaternion.LookRotation (transform.forward, Vector3.up) * Quaternion.AngleAxis(-UpAngleModification,Vector3.right);
		// Zeroing the roll keeps transform.right and transform.up level, and the spin axes below
		// are built from them.
		transform.rotation = Quaternion.Euler (transform.rotation.eulerAngles.x, transform.rotation.eulerAngles.y, 0);
		myRB.velocity = transform.forward * FireForce;

        // Each axis gets a random fraction between its min multiplier and 1, so with 0.3 the spin
        // is 30% to 100% of the force.
        float effectiveXSpin = 1 * Random.Range(xspinMinMultiplier, 1);
        // The sign of a value centered on zero flips the direction about half the time.
        if (xRandomDirection)
            effectiveXSpin *= Mathf.Sign(Random.value - 0.5f);

        float effectiveYSpin = 1 * Random.Range(yspinMinMultiplier, 1);
        if (yRandomDirection)
            effectiveYSpin *= Mathf.Sign(Random.value - 0.5f);

        float effectiveZSpin = 1 * Random.Range(zspinMinMultiplier, 1);
        if (zRandomDirection)
            effectiveZSpin *= Mathf.Sign(Random.value - 0.5f);
        
		myRB.angularVelocity = transform.right * XSpinForce * effectiveXSpin;
        myRB.angularVelocity += transform.up * ySpinForce * effectiveYSpin;
        // zSpinForce scales the roll spin the same way as the other axes.
        myRB.angularVelocity += transform.forward * zSpinForce * effectiveZSpin;
	}
	protected virtual void FixedUpdate()
	{//this is attached to grenades, but this is checking for C4 not being already destroyed too.
		if (C4.LivingC4 != null) {
			for(int i = 0; i < C4.LivingC4.Count;i++)
			{
				C4 findC4 = C4.LivingC4 [i];
				if (findC4 != null && Vector3.Distance (transform.position, findC4.transform.position) < c4Forgiveness) {
					myExploder.Explode ();
				}
			}
		}
	}
	void OnCollisionEnter(Collision Col)
	{
		HealthHandler Health = HealthHandler.getHandler (Col.collider.gameObject);

		if (Health != null) 
		{
			myExploder.Explode ();
		} else 
		{
			// Only impacts faster than dinkThresh make a sound, so slow rolls and resting contacts
			// stay silent.
			if(Col.relativeVelocity.magnitude > dinkThresh)
				Strafe_Utils.PlayAudioAt(vp_Utility.RandomObject<AudioClip>(Dinks), transform.position, 1,3,0f,group,true);
			myExploder.StartFuse();
		}
	}
}
