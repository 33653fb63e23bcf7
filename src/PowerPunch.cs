using UnityEngine;
using UnityEngine.Audio;

public class PowerPunch : MonoBehaviour {

	protected float currLife = 0.0f;
	protected float lifetime = 0.2f;
	public AudioClip[] ImpactSounds;
	public AudioMixerGroup Mixer;
	public SphereCollider myTrigger;
	private bool AudioPlayed = false;
	public float GrowSpeed = 1.0f;
	public float DistancePush = 1.0f;
	public float AddedForward = 0.0f;
	public float AttackForce = 15000;
    public float RocketJumpThresh = 22;
    public float RocketJumpAmount= 0.25f;

	// Use this for initialization
	public void Start () {
        myTrigger = GetComponent<SphereCollider>();
        // This moves the shockwave 2 units ahead of the spawn point, plus AddedForward, before it
        // is parented to the camera. The later raycast uses the same length.
        transform.position += transform.forward * (2.0f + AddedForward);
        transform.parent = StrafeMan_Controller.playerComponent.myCamera.transform; //set the shocwave to fly with the player.

        // An angle of 0 means the camera points straight down. With the default threshold of 22,
        // any aim within 22 degrees of straight down counts as a rocket jump.
        float angle = Vector3.Angle(Vector3.down, StrafeMan_Controller.playerComponent.myCamera.transform.forward); //do rocket jumping things

        if (angle <= RocketJumpThresh) //if you are aiming basically down, you'll attempt to send yourself up in the air to help you jump.
        {
            Ray ray = new Ray(transform.position, transform.forward);
            RaycastHit hit;
            if (Physics.Raycast(ray, out hit, 2.0f + AddedForward))
            {
                StrafeMan_Controller player = StrafeMan_Controller.playerComponent;

                // The throttle is set before FallSpeed, so the upward push is in place before the
                // slide-down speed limit applies.
                player.setMotorThrottleY(0.01f); //first just impart a force of some magnitude upwards, as that's pretty essential in launching yourself in the air.
                player.FallSpeed = RocketJumpAmount; //then just set the fallspeed so if you are too slow, you will slide down the wall.

                HealthHandler hh = HealthHandler.getHandler(player.gameObject); //throw some damage as well.
                // The player takes 20 damage from their own jump. The source tag "PowerJump" lets
                // handlers tell it apart from "PowerPunch".
                hh.sendDamage(this.gameObject, hh, "PowerJump", 20);
            }
        }
	}
	
	// Update is called once per frame
	public void Update () {
		// With GrowSpeed 1 and a lifetime of 0.2 s, the scale grows by about 0.2 in total.
		transform.localScale = transform.localScale + Vector3.one * GrowSpeed * Time.deltaTime;
        transform.position = transform.position + transform.forward * DistancePush * Time.deltaTime;

        Ray ray = new Ray(StrafeMan_Controller.playerComponent.myCameraComponent.transform.position, StrafeMan_Controller.playerComponent.CameraForward);
        RaycastHit hit;  //do a sphere cast to see if in your period of expansion the shockwave hits a bullet.

        // The cast starts at the camera and is limited to one trigger radius. Trigger colliders
        // are included so bullets on layer 8 can be hit.
        if (Physics.SphereCast(ray, myTrigger.radius, out hit, myTrigger.radius, Strafe_Utils.OnlyTheseLayers(LayerNumber.Bullets), QueryTriggerInteraction.Collide)) //we'll only care about those at explosion, so we won't waste any time casting to other layers
        {
            GameObject o = hit.collider.gameObject;
            ReliableBullet r = o.GetComponent<ReliableBullet>();
            AcidBubbleBullet AC = o.GetComponent<AcidBubbleBullet>();

            if (o != null)
            {
                // Acid bubbles are destroyed outright. Only ReliableBullet shots are reflected.
                if (AC != null)
                {
                    Destroy(o);
                }
                else if (r != null) //if there is such a component present we can reflect off it
                {
                    r.Reflect(StrafeMan_Controller.playerComponent.CameraForward, 2f); //use the existing player camera's forward to make reflection consistent with respect to aim direction
                }
            }
        }

		// The lifetime check runs after the bullet check, so the frame that goes past lifetime
		// still deflects.
		currLife += Time.deltaTime;
		if (currLife > lifetime)
		{
			Destroy(gameObject);
		}
	}

	public void OnTriggerEnter(Collider C)
	{
        HealthHandler h = HealthHandler.getHandler(C.gameObject);
        Rigidbody r = C.gameObject.GetComponent<Rigidbody>();
        // The bracketed sum is normalized and scaled by AttackForce here, matching the push
        // on the rigidbody.
        Enemy_Controller.AttemptAddForce((transform.forward + Vector3.up * 0.6f).normalized * AttackForce, transform.position, C.transform, C);

        if (r != null) //adding force for physical objects. so they could be flung towards you.
        {
            r.AddForce((transform.forward + Vector3.up * 0.6f).normalized * AttackForce);
        }

        if (h != null)
        {
            // The shockwave never damages or plays sound on the player. Force has already been
            // applied above, though, because the push code runs before this check.
            if (h == HealthHandler.getHandler(StrafeMan_Controller.playerGameObject))
            {
                return;
            }
            h.sendDamage(this.gameObject, h, "PowerPunch", 15);
            // The impact sound plays once per shockwave, even when several targets are hit.
            // ImpactSounds must not be empty.
            if (!AudioPlayed)
            {
                AudioSource A = Strafe_Utils.PlayAudioAt(ImpactSounds[Random.Range(0, ImpactSounds.Length)], transform.position, 1.0f, 1.0f, 0.0f, Mixer, true, 0.9f, 1.1f);
                A.spatialBlend = 0.5f;
                AudioPlayed = true;
            }
        }

	}
}
