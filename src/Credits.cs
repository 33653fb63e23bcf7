/*
 * A credit pickup whose tier is chosen by SetValue, an index into the parallel CreditValues,
 * Colors and particleColors arrays. Each frame Update counts down pickupDelay, then switches on a
 * magnet pull without gravity while the player is within pickupDistance. That range is doubled
 * when the player holds a ScrapCollector item. FixedUpdate accelerates the pulled credit toward a
 * point 1.5 units above the player. Within 1.75 units, Consume adds Value as a "Credit" item,
 * destroys the credit and plays the pickup sound at a pitch set by its tier.
 */
using UnityEngine;

public class Credits : MonoBehaviour {
	
	public int[] CreditValues;
	public Material[] Colors;
	public Color[] particleColors;

	private Rigidbody rb;
	public float pickupDistance;
	private bool suckIn;
	private float suckSpeed;
	public float maxSuckSpeed = 20f;
	public float suckAcceleration = 0.05f;
	
	GameObject strafeman;
	Vector3 player;

    private float extraPickupDist = 1f;

    public AudioClip sfx;
	public UnityEngine.Audio.AudioMixerGroup pickups;

    public bool EffectPitchOnGrab = true;

	protected int Value;
    /// <summary>
    /// Counted in 60ths of a second, so the default of 120 means two seconds.
    /// </summary>
    public float pickupDelay = 120f;
	/// <summary>
	/// Static, so it holds the time of the most recent pickup by any credit.
	/// </summary>
	public static float lastPickUp;
    public int defaultValueIndex = -1;

	public void Start () {
        // A value of -1 means no tier is set here, and Value stays 0 unless SetValue is called.
        if (defaultValueIndex != -1) {
            SetValue(defaultValueIndex);
        }
		rb = GetComponent<Rigidbody>();
		strafeman = StrafeMan_Controller.playerGameObject;
	}

	/// <summary>
	/// The index must be valid in all three arrays, and the object needs a Renderer and a child
	/// ParticleSystem.
	/// </summary>
	public void SetValue(int index) {
		Value = CreditValues[index];
		GetComponent<Renderer>().material = Colors[index];
		GetComponentInChildren<ParticleSystem>().startColor = particleColors[index];
	}
	
	public void Update () 
	{
        // Subtracting 60 per second makes the delay frame-rate independent. At 30 fps, 2 units are
        // removed each frame.
        pickupDelay -= Time.deltaTime * 60;

		if (StrafeMan_Controller.playerComponent.myEventHandler.GetItemCount.Send("ScrapCollector") >= 1) {
            extraPickupDist = 2f;
        } else {
            extraPickupDist = 1f;
        }

        // Before the delay runs out, suckIn and gravity keep whatever state they last had.
        if (pickupDelay <= 0f) {
            if (Vector3.Distance(StrafeMan_Controller.playerComponent.transform.position, this.transform.position) < pickupDistance * extraPickupDist) {
                suckIn = true;
				rb.useGravity = false;
            }
            else {
                suckIn = false;
                rb.useGravity = true;
            }
        }

		// The 1.75-unit consume check is not gated by pickupDelay, so touching the player collects
		// the credit at once.
		if (Vector3.Distance(StrafeMan_Controller.playerComponent.transform.position, this.transform.position) < 1.75f) {
            Consume();
		}
	}

	protected void Consume() {
		StrafeMan_Controller.playerComponent.myEventHandler.AddItem.Try("Credit", Value);

		// Destroy takes effect at the end of the frame, so the transform is still readable for the
		// sound below.
		GameObject.Destroy(this.gameObject);

		// The static pitch is shared by all credits. A Value matching none of the first three
		// tiers plays at whatever pitch the last pickup set.
		if (Value == CreditValues[0]) {
            pitch = 0.75f;
        }
		else if (Value == CreditValues[1]) {
            pitch = 1f;
        } else if (Value == CreditValues[2]) {
            pitch = 1.25f;
        }

		AudioSource temp = Strafe_Utils.PlayAudioAt(sfx, transform.position, 1f, 1f, 2f, pickups, true, 1f, 1.01f);
		temp.pitch = pitch;

		lastPickUp = Time.time;
	}

	public static float pitch = 1f;

	public void FixedUpdate() {
		if (suckIn) {
            player = StrafeMan_Controller.playerComponent.transform.position;
			// The speed grows by a fixed amount each physics step. With the defaults, 0.05 per
			// step reaches the cap of 20 after 400 steps.
			suckSpeed += suckAcceleration;
            if (suckSpeed > maxSuckSpeed)
            {
                suckSpeed = maxSuckSpeed;
            }
			// MoveTowards never overshoots, so the credit comes to rest at the target point if it
			// is not consumed first.
			transform.position = Vector3.MoveTowards(transform.position, player + (Vector3.up * 1.5f), suckSpeed * Time.fixedDeltaTime);

		}
	}

}
