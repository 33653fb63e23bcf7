/*
 * Runs an enemy soldier that chases the player, turns its billboard sprite toward the camera and
 * fires when the camera is roughly in front of it. Start caches components, stores the base
 * acceleration and subscribes to health changes. Update starts seeking on sight or audio aggro.
 * FixedUpdate counts physics steps while the soldier faces the camera and starts the attack once
 * that count passes shootDelay. LateUpdate either holds a hurt sprite for 0.2 s after a health
 * change or recomputes the angle and animation, and updateSprite fires the shot on a set frame of
 * the Shoot animation.
 */
using System.Collections.Generic;
using UnityEngine;

public class LuftSoldier_Controller : Enemy_Controller, IHandlesHealth {

    #region memebers

    /// <summary>
    /// Consecutive physics steps spent in direction bucket 0; reset whenever the bucket changes.
    /// </summary>
    private int shootTimer;
    public int shootDelay=5;
    public int damage = 10;

    public List<GameObject> ammoDrop; 

    #endregion

    #region hiddenMembers

    private SpriteAnimator anim;
    private float Angle;
    private Vector3 pos;
    private Vector3 prevPos;
    private float prevHealth;
    private Enemy_EventHandler EHandler;
    /// <summary>
    /// Acceleration cached in Start so OnStop_Attack can restore it after OnStart_Attack zeroes it.
    /// </summary>
    private float myBaseSpeed;

    /// <summary>
    /// Keeps the single shot per Shoot animation from repeating while frame 2 is shown across
    /// several updates.
    /// </summary>
    private bool shotOnFrame;
    private bool wanderStarted;

    #endregion

    public AudioClip deathSound;
    public AudioClip shootSound;
    public UnityEngine.Audio.AudioMixerGroup mixer;

    private float hurtDelta;
    public Sprite hurtSprite;

    public List<AudioClip> HurtSounds;

    protected override void Start() {
        base.Start();

        myBaseSpeed = MotorAcceleration;
        anim = GetComponentInChildren<SpriteAnimator>();
        myHealth = gameObject.GetComponent<HealthHandler>();
        prevHealth = myHealth.health;
        myHealth.declareInterest(this);
        EHandler = GetComponentInChildren<Enemy_EventHandler>();
        m_EnemyPath.target = LuftMan.TheLuftMan.transform;
    }

    protected override void die() {
        // The hurt flash in LateUpdate may have frozen the animator, and the death animation would
        // not run while it stays frozen.
        if (anim.stopUpdating) {
            anim.stopUpdating = false;
        }

        Destroy(GetComponent<BehaviorDesigner.Runtime.BehaviorTree>());
        dead = true;
        Strafe_Utils.PlayAudioAt(deathSound, transform.position, 1f, 6f, 0, mixer, true);

        // handleDamage may already have set BarrelDeath for a lethal barrel hit, so Die only
        // replaces other animations.
        if (anim.getAnimationWithName("BarrelDeath") != anim.getCurrentAnim()) {
            anim.SetAnimation("Die");
        }

        // ammoDrop must hold at least one prefab, and it needs a Rigidbody; the drop is tossed up
        // at 10 with a random sideways push of 0 to 3 on x and z.
        GameObject spawnedPowerUp = Instantiate(ammoDrop[0]);
        spawnedPowerUp.transform.position = gameObject.transform.position;
        spawnedPowerUp.GetComponent<Rigidbody>().velocity = new Vector3(Random.value * 3f, 10, Random.value * 3);


        // Removing the controller, movement and pathing components leaves only the sprite playing
        // its death animation.
        Destroy(gameObject.GetComponent<LuftSoldier_Controller>());
        Destroy(gameObject.GetComponent<CharacterController>());
        Destroy(gameObject.GetComponent<Enemy_Path>());
        Destroy(gameObject.GetComponent<Seeker>());
    }

    protected override void LateUpdate() {
        hurtDelta += Time.deltaTime;

        // Any health change counts, including a rise, and restarts the 0.2 s hurt window during
        // which the sprite stays on hurtSprite.
        if (prevHealth != myHealth.health && !dead) {
            hurtDelta = 0;
            anim.myRenderer.sprite = hurtSprite;
            anim.stopUpdating = true;

            AudioClip clip = vp_Utility.RandomObject(HurtSounds);
            Strafe_Utils.PlayAudioAt(clip, transform.position, 1f, 6f, 0, mixer, true);
        
        }else if(hurtDelta > .2){
            anim.stopUpdating = false;
            updateSpriteAngle();
            updateSprite();
        }

        prevHealth = myHealth.health;
    }
    
    protected override void Update() {
        if (!dead) {
            base.Update();
        }


        if (!EHandler.Seek.Active) {
            // The target must be within visionDistance plus one unit and also pass the
            // field-of-view check.
            if (Vector3.Distance(m_EnemyPath.target.position, gameObject.transform.position) < visionDistance + 1 && this.simpleFOVCheck()) {
                EHandler.Seek.Start();
            }

            if (AggroFromAudio) {
                EHandler.Seek.Start();
            }
        }
        
        // Zeroing health leaves the death handling to the health system instead of calling die
        // here.
        if(gameObject.transform.position.y < -200) {
            Debug.Log("I fell really far... you probably have a bad spawn placed");
            myHealth.health = 0;
        }
    }
    
    protected override void FixedUpdate() {
        base.FixedUpdate();

        if (dead) {
            return;
        }       
        
        if (EHandler.Seek.Active) {
            // Angle still carries the 22.5 offset added in updateSprite, so bucket 0 means the
            // camera lies within about 22.5 degrees of the soldier's facing.
            int pastDirectionsIndex = ((int)Angle / 45);
            if (pastDirectionsIndex > 7) {
                pastDirectionsIndex = 0;
            }

            if (pastDirectionsIndex == 0) {
                shootTimer++;
                // With shootDelay 5, the attack starts on the sixth consecutive step in bucket 0.
                if (shootTimer > shootDelay) {
                    EHandler.Attack.Start();
                }
            } else {
                shootTimer = 0;
            }
        }
    }

    public void OnStart_Attack() {
        // Zeroing acceleration stops the soldier from moving while it fires.
        MotorAcceleration = 0;
    }

    public void OnStop_Attack() {
        MotorAcceleration = myBaseSpeed;
    }

    public void updateSprite() {
        
        // The offset centres each 45 degree bucket on its direction, so 350 becomes 372.5, which
        // gives index 8 and wraps to 0, while 10 becomes 32.5 and also gives 0.
        Angle += 22.5f;
        
        bool activeAnimation = false;
        int pastDirectionsIndex = ((int)Angle / 45);
        if (pastDirectionsIndex > 7) {
            pastDirectionsIndex = 0;
        }

        if(m_MotorThrottle.magnitude > .01) {
            activeAnimation = true;
        }

        if (!dead) {
            Ray rayMan = new Ray(fovReferenceTransform.position, fovReferenceTransform.forward);
            RaycastHit hit;
            // On roughly one frame in ten, a ScriptedMovement object within 2 units straight ahead
            // is started.
            if(Random.value > .9 && Physics.Raycast(rayMan,out hit, 2f) && hit.collider.gameObject.GetComponent<ScriptedMovement>() != null) {
                hit.collider.gameObject.GetComponent<ScriptedMovement>().play();
            }

            if (EHandler.Attack.Active) {
                if (anim.Animations[10] != anim.getCurrentAnim()) {
                    anim.SetAnimation("Shoot");
                    shotOnFrame = false;
                    anim.getCurrentAnim().setPlayHead(0);
                    anim.getCurrentAnim().Loop = false;
                }

                // The shot is tied to frame 2 of the Shoot animation, and reaching the last frame
                // ends the attack, which restores movement.
                if (anim.getCurrentAnim().getCurrentFrameIdex() == 2 && !shotOnFrame) {
                    shotOnFrame = true;
                    shootThePlayer();
                }

                if (anim.getCurrentAnim().getCurrentFrameIdex() == anim.getCurrentAnim().Sprites.Count - 1) {
                    EHandler.Attack.Stop();
                }

            } else if (activeAnimation) { //Move animation
                // The frame and time accumulator are carried over so the walk cycle continues when
                // the direction changes, for example frame 3 stays frame 3 modulo the new clip's
                // length.
                int prevFrame = anim.getCurrentAnim().getCurrentFrameIdex();
                float prevDelta = anim.getCurrentAnim().getDeltaHolder();
                if (anim.Animations[pastDirectionsIndex] != anim.getCurrentAnim()) {
                    anim.SetAnimation(pastDirectionsIndex);
                    anim.Animations[pastDirectionsIndex].setPlayHead(prevFrame % anim.Animations[pastDirectionsIndex].Sprites.Count);
                    anim.Animations[pastDirectionsIndex].setDeltaHolder(prevDelta);
                }
            } else { //Stand animation
                anim.SetAnimation("Stand");
                // The Stand animation holds one frame per direction, and the frame is picked by
                // the direction index.
                anim.getCurrentAnim().setPlayHead(pastDirectionsIndex);
            }
        }
    }
    
    public void shootThePlayer() {
        Vector3 playerVec = m_EnemyPath.target.position;
        // Aims one unit above the target's origin.
        playerVec = new Vector3(playerVec.x, playerVec.y + 1f, playerVec.z);
    

        Strafe_Utils.PlayAudioAt(shootSound, transform.position, 1f, 6f, 0, mixer, true);



        Vector3 rayVec = playerVec - fovReferenceTransform.position;
        rayVec = rayVec.normalized;
        Ray rayMan = new Ray(fovReferenceTransform.position, rayVec);
        RaycastHit hit;
        int avoidLayers = 0;
        avoidLayers = Strafe_Utils.AddLayersToMask(avoidLayers, LayerNumber.Player);
        // A hit on anything with a HealthHandler within 20 units can take damage, not only the
        // player.
        if (Physics.Raycast(rayMan, out hit, 20)) {
            
            HealthHandler h = HealthHandler.getHandler(hit.collider.gameObject);
            if (h != null) {
                float chance = Random.value;
                // The miss chance grows with distance: twice the distance, capped at 50, then
                // divided by 100. At 10 units the miss chance is 0.2, so about 80% of shots land.
                // At 25 units or more it reaches 0.5.
                float range = Vector3.Distance(fovReferenceTransform.position, playerVec);
                range *= 2;
                range = Mathf.Clamp(range, 0, 50f);
                range /= 100;
                if (chance > range) {
                    h.sendDamage(gameObject, h, "Soldier", damage);
                }
                
            }
        }

    }

    public void updateSpriteAngle() {
        pos = fovReferenceTransform.position;

        // The transform is turned toward the camera only to measure the yaw, then put back, so its
        // facing for FOV checks is unchanged.
        Quaternion prevRotation = fovReferenceTransform.rotation;
        
        fovReferenceTransform.LookAt(Camera.main.transform);
        

        Quaternion difRot = Quaternion.Inverse(prevRotation) * fovReferenceTransform.rotation;

        // This is the camera's yaw relative to the soldier's facing, in the range 0 to 360.
        Angle = difRot.eulerAngles.y;
        fovReferenceTransform.rotation = Quaternion.Euler((Random.value ) * 360, 0, 0);
        fovReferenceTransform.rotation = prevRotation;

        prevHealth = myHealth.health;
        prevPos = new Vector3(pos.x, pos.y, pos.z);
    }

    public void handleDamage(ref HealthHandler.DamageInfo info) {

        if(info.Source == "LuftBarrel") {
            // The damage has not been applied yet, so this predicts a lethal barrel hit and starts
            // BarrelDeath, which die then keeps.
            if(myHealth.health - info.Damage <= 0) {
                Debug.Log("Death From Barrel");
                anim.SetAnimation("BarrelDeath");
                anim.Play();
            }
        }

        if(info.Source == "LuftMan") {
            //if luftman gets explode on you, very close, it hurts you alot
            
            if(Vector3.Distance(Camera.main.transform.root.transform.position,transform.position) < 4)
            {
                // info is passed by ref, so this override changes the damage that is actually
                // applied.
                info.Damage = 99;
            }
        }
    }

}
