/*
 * Enemy pilot for the Luftenstein minigame, built on Enemy_Controller. Enabling and disabling it
 * adjusts the shared pilot count read by LuftExitDoorController. Update starts the seek state on
 * sight or sound, and FixedUpdate starts an attack after the camera has stayed in the pilot's
 * front sector for several steps. LateUpdate either flashes the hurt sprite after a health change
 * or picks a directional sprite from the camera angle, firing shots on set frames of the Shoot
 * animation. On death the pilot spawns an ammo drop and strips its movement components.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
using BehaviorDesigner.Runtime.Tasks;
using BehaviorDesigner.Runtime;
using UnityEngine.Audio;

public class LuftPilot_Controller : Enemy_Controller, IHandlesHealth
{
    public int shootDelay = 5;
    public int damage = 5;
    private int shootTimer = 0;
    public List<GameObject> ammoDrop;
    private SpriteAnimator anim;
    private float Angle;
    private Vector3 pos;
    private Vector3 prevPos;
    private float prevHealth;
    private Enemy_EventHandler EHandler;
    private bool firstAttack = true;
    private float myBaseSpeed;
    private bool shotOnFrame = false;
    public AudioClip deathSound;
    public AudioClip shootSound;
    public Sprite hurtSprite;
    private float hurtDelta = 0.0f;        
    public List<AudioClip> HurtSounds;
    public AudioClip preFireAudio;
    public AudioMixerGroup mixer;

    protected override void OnEnable()
    {
        // Paired with the decrement in OnDisable, so the door counts only enabled pilots.
        LuftExitDoorController.currentSolCount += 1;
        base.OnEnable();
    }

    protected override void OnDisable()
    {
        LuftExitDoorController.currentSolCount -= 1;
        base.OnDisable();
    }

    protected override void Start()
    {
        base.Start();
        m_EnemyPath.target = LuftMan.TheLuftMan.transform;
        // Saved so OnStop_Attack can restore the value that OnStart_Attack sets to zero.
        myBaseSpeed = MotorAcceleration;
        anim = GetComponentInChildren<SpriteAnimator>();
        myHealth = gameObject.GetComponent<HealthHandler>();
        myHealth.declareInterest(this, 0);
        // Baseline for LateUpdate, which treats any change from this value as a hit.
        prevHealth = myHealth.health;
        EHandler = GetComponentInChildren<Enemy_EventHandler>();

    }

    protected override void die() {
        // LateUpdate sets stopUpdating during the hurt flash, and clearing it here lets the death
        // animation advance.
        if(anim.stopUpdating == true) {
            anim.stopUpdating = false;
        }
        dead = true;
        Destroy(gameObject.GetComponent<BehaviorTree>());
        Strafe_Utils.PlayAudioAt(deathSound, this.transform.position, 1f, 6f, 0f, mixer);

        // Keeps the BarrelDeath animation chosen in handleDamage instead of replacing it with Die.
        if(anim.getAnimationWithName("BarrelDeath") != anim.getCurrentAnim()) {
            anim.SetAnimation("Die");
        }
        // Spawns the first ammoDrop prefab, which needs a Rigidbody. It is tossed upward at 10
        // with a random 0 to 3 push along +x and +z.
        GameObject drop = Instantiate(ammoDrop[0]) as GameObject;
        drop.transform.position = gameObject.transform.position;
        drop.GetComponent<Rigidbody>().velocity = new Vector3(UnityEngine.Random.value * 3, 10, UnityEngine.Random.value * 3);

        Destroy(gameObject.GetComponent<LuftPilot_Controller>());
        Destroy(gameObject.GetComponent<CharacterController>());
        Destroy(gameObject.GetComponent<Enemy_Path>());
        Destroy(gameObject.GetComponent<Seeker>());
    }

    protected override void LateUpdate() {
        hurtDelta += Time.deltaTime;
        // Healing also differs from prevHealth, so it triggers the same flash and sound. The hurt
        // sprite holds until 0.2 seconds pass without a change.
        if(prevHealth != myHealth.health && !dead) {
            hurtDelta = 0;
            anim.myRenderer.sprite = hurtSprite;
            anim.stopUpdating = true;
            AudioClip hurtSound = vp_Utility.RandomObject(HurtSounds);
            Strafe_Utils.PlayAudioAt(hurtSound, this.transform.position, 1f, 6f, 0f, mixer);
        }
        else if(hurtDelta > 0.2) {
            anim.stopUpdating = false;
            // Order matters: updateSpriteAngle recomputes Angle, then updateSprite shifts it and
            // picks the sprite.
            updateSpriteAngle();
            updateSprite();
        }
        prevHealth = myHealth.health;
    }

    protected override void Update() {
        if(!dead) {
            base.Update();
        }

        if(EHandler.Seek.Active == false) {
            // Seek begins when the target is within visionDistance plus one unit and
            // simpleFOVCheck passes, or when AggroFromAudio is set.
            if(Vector3.Distance(m_EnemyPath.target.position, gameObject.transform.position) < (visionDistance + 1) && simpleFOVCheck() == true) {
                EHandler.Seek.Start(0);
            }
            if(AggroFromAudio == true) {
                EHandler.Seek.Start(0);
            }
        }
        if(gameObject.transform.position.y < -200) {
                Debug.Log("I fell really far... you probably have a bad spawn placed");
            myHealth.health = 0;
        }
    }

    protected override void FixedUpdate()
    {
        base.FixedUpdate();
        if(dead == true) {
            return;
        }
        if (EHandler.Seek.Active == true)
        {
            // Angle here already carries updateSprite's +22.5 shift, so sector 0 means the camera
            // is within about 22.5 degrees of the pilot's facing. For example, a raw 350 becomes
            // 372.5, which is sector 8 and wraps to 0.
            var a = Angle / 45;
            int i = (int)a;
            if (i > 7) { i = 0;}
            
            if (i == 0)
            {
                shootTimer++;
                // With shootDelay 5, the attack starts on the sixth consecutive fixed step in
                // sector 0; leaving the sector resets the count.
                if (shootTimer > shootDelay)
                {
                    EHandler.Attack.Start(0);
                }
            }
            else
            {
                shootTimer = 0;
            }
        }
    }

    public void OnStart_Attack()
    {
        if (firstAttack)
        {
            Strafe_Utils.PlayAudioAt(preFireAudio, transform.position, 1f, 6f, 0f, mixer);
            firstAttack = false;
        }
        MotorAcceleration = 0;
    }
    public void OnStop_Attack()
    {
        MotorAcceleration = myBaseSpeed;
    }

    public void updateSprite() {
        // Adding half a sector makes truncation pick the nearest of eight 45-degree sectors. For
        // example, 100 becomes 122.5, which is sector 2, and raw values of 337.5 or more wrap to
        // 0.
        Angle += 22.5f;

        var a = Angle / 45;
        int i = (int)a;
        if (i > 7) { i = 0; }
        bool isWalk = false;
        if (m_MotorThrottle.magnitude > 0.01)
        {
            isWalk = true;
        }
        if (!dead) {
            Ray ray = new Ray();
            RaycastHit hit = new RaycastHit();
            float rayDist = 2f;

            ray = new Ray(fovReferenceTransform.position, fovReferenceTransform.forward);
            //Special Shit from the hitting of the wall.
            if (UnityEngine.Random.value > 0.9f && Physics.Raycast(ray, out hit, rayDist))
            {
                if (hit.collider.gameObject.GetComponent<ScriptedMovement>() != null)
                {
                    hit.collider.gameObject.GetComponent<ScriptedMovement>().play();
                }
            }
            if (EHandler.Attack.Active == true)
            {
                // This check uses index 10 while SetAnimation uses the name Shoot, so both must be
                // the same clip or the animation would restart on every call.
                if(this.anim.Animations[10] != this.anim.getCurrentAnim()) {
                    anim.SetAnimation("Shoot");
                    this.shotOnFrame = false;
                    anim.getCurrentAnim().setPlayHead(0);
                    anim.getCurrentAnim().Loop = false;
                }

                // Shots fire once each on frames 2, 4, 6 and 8, and frames 3, 5 and 7 re-arm the
                // flag. A frame shown across several updates therefore fires only once, giving up
                // to four shots per pass.
                if (anim.getCurrentAnim().getCurrentFrameIdex() == 3 || anim.getCurrentAnim().getCurrentFrameIdex() == 5 || anim.getCurrentAnim().getCurrentFrameIdex() == 7) {
                    this.shotOnFrame = false;
                }
                if (anim.getCurrentAnim().getCurrentFrameIdex() == 2 && !this.shotOnFrame) {
                    this.shotOnFrame = true;
                    shootThePlayer();
                }
                if (anim.getCurrentAnim().getCurrentFrameIdex() == 4 && !this.shotOnFrame) {
                    this.shotOnFrame = true;
                    shootThePlayer();
                }
                if(anim.getCurrentAnim().getCurrentFrameIdex() == 6 && !this.shotOnFrame) {
                    this.shotOnFrame = true;
                    shootThePlayer();
                }
                if((anim.getCurrentAnim().getCurrentFrameIdex() == 8) && !this.shotOnFrame) {
                    this.shotOnFrame = true;
                    shootThePlayer();
                }
                if (anim.getCurrentAnim().getCurrentFrameIdex() == (anim.getCurrentAnim().Sprites.Count - 1)) {
                    EHandler.Attack.Stop(0);
                }
            }
            else if (isWalk)
            {
                // Switching direction keeps the walk cycle's frame and timing, with -1 treated as
                // frame 0. The modulo fits shorter clips, so frame 5 moved into a 4-frame clip
                // gives 1.
                var currentFrame = anim.getCurrentAnim().getCurrentFrameIdex();
                if (currentFrame == -1) { currentFrame = 0; }
                var delta = anim.getCurrentAnim().getDeltaHolder();
                if (anim.Animations[i] != anim.getCurrentAnim())
                {
                    anim.SetAnimation(i);
                    anim.Animations[i].setPlayHead(currentFrame %anim.Animations[i].Sprites.Count);
                    anim.Animations[i].setDeltaHolder(delta);
                }
                
            }
            else
            {
                anim.SetAnimation("Stand");
                // In Stand, the frame index is the direction sector, so the clip holds one
                // standing sprite per direction.
                anim.getCurrentAnim().setPlayHead(i);
            }
        }
    }
    public void shootThePlayer()
    {
        Vector3 targetLocation = m_EnemyPath.target.position;
        targetLocation = new Vector3(targetLocation.x, targetLocation.y + 1, targetLocation.z);
        Strafe_Utils.PlayAudioAt(shootSound, transform.position, 1f, 6f, 0f, mixer);
        Vector3 vectorBetween = targetLocation - fovReferenceTransform.position;
        vectorBetween = vectorBetween.normalized;

        Ray ray = new Ray();
        RaycastHit hit = new RaycastHit();
        float rayDist = 20;
        int layerMask = Strafe_Utils.AddLayersToMask(0, LayerNumber.Player);

        ray = new Ray(fovReferenceTransform.position, vectorBetween);
        if (Physics.Raycast(ray, out hit, rayDist))
        {
            // The first collider along the ray takes the damage if getHandler finds a
            // HealthHandler for it, so an object in the way can absorb the shot.
            HealthHandler enemy = HealthHandler.getHandler(hit.collider.gameObject);
            if (enemy != null)
            {
                float randomPerc = UnityEngine.Random.value;
                // Miss chance is twice the distance, capped at 50, divided by 100. At 10 units it
                // is 0.2, so about 80% of shots land, and from 25 units on it stays at 0.5.
                float distance = Vector3.Distance(fovReferenceTransform.position, targetLocation);
                distance = distance * 2;
                distance = Mathf.Clamp(distance, 0, 50);
                distance = distance / 100;
                if (randomPerc > distance)
                {
                    enemy.sendDamage(gameObject, enemy, "Pilot", 5f, false);
                }
            }
        }
    }

    public void updateSpriteAngle() {
        pos = fovReferenceTransform.position;
        Quaternion oldRot = fovReferenceTransform.rotation;
        // The reference transform faces the camera only long enough to measure the yaw between its
        // old and new rotation. It is then restored so FOV checks and the wall ray keep the
        // pilot's real facing.
        fovReferenceTransform.LookAt(Camera.main.transform);
        Vector3 old = oldRot.eulerAngles;
        Vector3 neww = fovReferenceTransform.rotation.eulerAngles;
        Quaternion rotDif = Quaternion.Inverse(oldRot) * fovReferenceTransform.rotation;
        // eulerAngles gives 0 to 360, so 0 means the camera is straight ahead of the pilot.
        Angle = rotDif.eulerAngles.y;
        fovReferenceTransform.rotation = Quaternion.Euler(UnityEngine.Random.value * 360, 0, 0);
        fovReferenceTransform.rotation = oldRot;
        prevHealth = myHealth.health;
        prevPos = new Vector3(pos.x, pos.y, pos.z);
    }

    public void handleDamage(ref HealthHandler.DamageInfo info) {

        // BarrelDeath plays only when this barrel hit would take health to zero or below.
        if(info.Source == "LuftBarrel" && myHealth.health - info.Damage <= 0) {
            anim.SetAnimation("BarrelDeath");
            anim.Play();
        }
        // Hits from LuftMan within 4 units of the main camera's root become 99 damage through the
        // ref parameter.
        if (info.Source == "LuftMan" && Vector3.Distance(Camera.main.transform.root.transform.position, transform.position) < 4f) {
            info.Damage = 99f;
        }
    }
}
