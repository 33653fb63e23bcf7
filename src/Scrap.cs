/*
 * A scrap pickup that shows a random model and attaches a 2-unit trigger child if none is
 * assigned. When triggered by the player, it adds its value to the player's Scrap item and level
 * tally, then destroys itself. While the player holds a ScrapCollector and the pickup delay has
 * elapsed, nearby scrap loses gravity and FixedUpdate pulls it in at a growing speed. A static
 * pitch shared by all scrap rises for quick successive pickups.
 */
using UnityEngine;
using System;
using UnityEngine.Audio;
using DG.Tweening;

public class Scrap : MonoBehaviour {

    public AudioClip[] sfx;

    private Vector3 player;
    private bool suckIn;
    private float suckSpeed;
    private Rigidbody myRB;



    public PlayerTrigger pickUpTrigger;
    protected vp_FPPlayerEventHandler Player;

    public GameObject[] ScrapModels;

    public bool EffectPitchOnGrab = true;
    private float _InitialSuckSpeed = -1;
    private float _InitialPickUpDelay = -1;
    private int _InitialValue = -1;

    public int value = 75;
    public float maxSuckSpeed = 20.0f;
    public float pickupDistance = 8f;
    public float suckAcceleration = 0.5f;
    public float pickupDelay = 90f;
    public AudioMixerGroup pickups;

    void OnEnable()
    {
        ResetModel();
        // Integer Range excludes the upper bound, so this picks model 0 or 1.
        SetModel(UnityEngine.Random.Range(0,2));
        suckIn = false;
        if (myRB == null)
            myRB = GetComponent<Rigidbody>();

        // The -1 sentinels mean Start hasn't run yet; because Start follows the first OnEnable,
        // only later re-enables restore the captured values.
        if (_InitialValue != -1)
        {
            pickupDelay = _InitialPickUpDelay;
            suckSpeed = _InitialSuckSpeed;
            value = _InitialValue;
        }
    }


    // Use this for initialization
    void Start()
    {
        if (pickUpTrigger != null)
            pickUpTrigger.triggerCallbacks += playerTrigger;
        Player = StrafeMan_Controller.playerComponent.myEventHandler;

        _InitialPickUpDelay = this.pickupDelay;
        _InitialSuckSpeed = this.suckSpeed;
        _InitialValue = value;
    }

    void playerTrigger()
    {
        if (sfx != null)
        {
            DoAudio();
        }

        vp_FPPlayerEventHandler player = StrafeMan_Controller.playerComponent.myEventHandler;
        if (player != null)
        {
            player.AddItem.Try("Scrap", value);
        }

        Player.ScrapGottenThisLevel.Set.Invoke(Player.ScrapGottenThisLevel.Get.Invoke() + value);

        value = 0;

        vp_Utility.Destroy(gameObject);
    }

    public void FixedUpdate()
    {
        if (suckIn)
        {
            player = StrafeMan_Controller.playerComponent.transform.position;
            // Speed grows per physics step, not per second: at 0.5 per step with a cap of 20, full
            // speed is reached after 40 steps.
            suckSpeed += suckAcceleration;
            if (suckSpeed > maxSuckSpeed)
            {
                suckSpeed = maxSuckSpeed;
            }


            transform.position = Vector3.MoveTowards(transform.position, player + Vector3.up, suckSpeed * Time.fixedDeltaTime);
        }
    }

    void Update()
    {
        if (pickUpTrigger == null)
        {
            GameObject Trige = new GameObject();
            Trige.transform.parent = transform;
            Trige.transform.position = transform.position;
            Trige.transform.rotation = transform.rotation;
            SphereCollider scol = Trige.AddComponent<SphereCollider>();
            scol.radius = 2.0f;
            scol.isTrigger = true;
            PlayerTrigger pt = Trige.AddComponent<PlayerTrigger>();
            pt.DestroySelf = false;
            pt.triggerCallbacks += playerTrigger;
            pickUpTrigger = pt;
        }

        // Counts down in 60 Hz frames, so the default of 90 lasts 1.5 seconds.
        pickupDelay -= Time.deltaTime * 60.0f;


        if (StrafeMan_Controller.playerComponent == null)
        {
            return;
        }
        if (StrafeMan_Controller.playerComponent.myEventHandler == null)
        {
            return;
        }
        if (myRB == null)
        {
            return;
        }
        if (StrafeMan_Controller.playerComponent.myEventHandler.GetItemCount.Send("ScrapCollector") > 0 && pickupDelay <= 0)
        {
            if (Vector3.Distance(StrafeMan_Controller.playerComponent.transform.position + Vector3.up * 1.5f, transform.position) < pickupDistance)
            {
                suckIn = true;
                StrafeMan_Controller.playerComponent.usingScrapCollector = true;
                myRB.useGravity = false;
                
            }
            else
            {
                suckIn = false;
                myRB.useGravity = true;
            }
        }

        // Above a squared speed of 0.1, about 0.32 units per second, the moving model 4 is shown.
        if(myRB == null || myRB.velocity.sqrMagnitude > 0.1f)
        {
            SetModel(4);
        }
        else
        {
            // When the scrap comes to rest after moving, a random model 0 to 2 replaces model 4
            // and leftover drift is cleared; the object is then kept upright, keeping only its
            // yaw.
            if(ScrapModels[4].gameObject.activeSelf)
            {
                SetModel(UnityEngine.Random.Range(0, 3));
                myRB.velocity = Vector3.zero;
            }
            
            Vector3 rot = new Vector3(0, transform.rotation.eulerAngles.y, 0);
            transform.rotation = Quaternion.Euler(rot);
        }
    }

    public static float pitch = 1;
    public static float lastPickUp;

    private void DoAudio()
    {

        // Pickups within a second of the last one raise the shared pitch by 0.015. A longer gap
        // lowers it by 0.5 per elapsed second, and the clamp keeps it between 1 and 1.75, so after
        // a 2 s gap the pitch is back at 1.
        float time = Time.time - lastPickUp;
        if (time < 1f)
        {
            if(EffectPitchOnGrab)
                pitch += 0.015f;
        }
        else
        {
            pitch -= 0.5f * time;
        }
        pitch = Mathf.Clamp(pitch, 1f, 1.75f);

        AudioClip pos = getRandomClip();
        AudioSource asc = Strafe_Utils.PlayAudioAt(pos, transform.position, 1f, 1f, 2f, pickups); asc.pitch = pitch;
        lastPickUp = Time.time;
    }

    public AudioClip getRandomClip()
    {
        return SeededRandom.GetSeededRandom(sfx, UnityEngine.Random.value);
    }

    protected void ResetModel()
    {
        for (int i = 0; i < ScrapModels.Length; i++)
        {
            if(i == 4)
            {
                ScrapModels[i].gameObject.SetActive(false);
            }
            else
                ScrapModels[i].gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Activates the chosen model and deactivates all others except indices 3 and 5, which keep
    /// their current state.
    /// </summary>
    public void SetModel(int child)
    {
        for (int i = 0; i < ScrapModels.Length; i++)
        {
            if(i == child)
            {
                ScrapModels[i].gameObject.SetActive(true);
            }
            else if(i != 3 && i != 5)
            {
                ScrapModels[i].gameObject.SetActive(false);
            }
        }
    }
}
