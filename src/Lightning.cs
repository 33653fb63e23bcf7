/*
 * Drives a held secondary-fire lightning beam that lives as long as the fire button stays down.
 * Each fixed step, it extends the beam's reach and pushes the camera's aim into a short delay
 * queue. Each late update, it applies the downward self-boost and runs damage ticks on a
 * damageRate timer. It also drains ammo, raycasts from the muzzle to find the end point, and
 * rebuilds the LineRenderer as a jittered curve bent toward the delayed aim. Releasing the button
 * or running out of loaded ammo destroys the object and its wall-impact effect.
 */
using UnityEngine;
using System.Collections.Generic;

public class Lightning : MonoBehaviour, ISecondaryDamageUpgrades
{
    public GameObject WallHitLightningFab;
    protected GameObject WallHit;
    public LineRenderer LR;
    public float damageRate;
    public vp_Shooter myShooter;
    public float vertDistance = 2;
    public float Deviation = 1;
    public float[] ammoCost = new float[4];
    public float damage = 5;
    public int bendAmount = 5;
    public float RocketJumpThresh = 25;
    public float RocketJumpDamagePerSec = 60;
    public float ForceTick = 0.1f;
    public float Speed = 1;
    public float maxDistance = 100;
    protected float TimeBank = 0; // How much time we pass up waiting for next damage
    protected float lifeTime = 0; // How much time has passed since the start of our firing
    private float TimeAlive = 0; // How much time we lived alive, for ammo purposes
    protected bool doDamage;
    protected bool MouseUp = false;
    protected float DamageCounter;
    protected Vector3 StartPos;
    protected Transform Muzzle;
    protected Transform PlayerCamtransform;
    protected Vector3 CamForward;
    protected Vector3 EndPos;
    protected Vector3 prevBendDir;
    protected Light myLight;
    /// <summary>
    /// Delay queue of camera forward vectors, bendAmount entries long; its oldest entry is the aim
    /// the middle of the beam bends toward.
    /// </summary>
    private List<Vector3> prevBends;
    /// <summary>
    /// Random sideways and vertical jitter for each beam vertex, filled by updateDeviations; slot i
    /// belongs to the vertex i * vertDistance along the beam.
    /// </summary>
    private Vector2[] Devs;
    protected float currentDistance;
    protected float startDeviation;
    private float Distance;
    /// <summary>
    /// Fractional ammo owed between damage ticks; only whole units are taken from the clip.
    /// </summary>
    private float partialAmmoUse;
    public float SecondaryMultiplier = 1f;
    //Implementing ISecondaryDamageUpgrades
    public float DamageMultiplier { get { return SecondaryMultiplier; } }
    /// <summary>
    /// Duration is not scaled for this weapon: -1 is reported and MultiplyDuration does nothing.
    /// </summary>
    public float DurationMultiplier { get { return -1f; } }

    // Use this for initialization
    public void Start()
    {
        startDeviation = Deviation;
        myLight = GetComponent<Light>();

        Muzzle = GameObject.Find("muzzle").transform;
        CamForward = StrafeMan_Controller.playerComponent.CameraForward;
        PlayerCamtransform = StrafeMan_Controller.playerComponent.myCamera.transform;
        LR = GetComponent<LineRenderer>();

        // One jitter slot per vertDistance step out to maxDistance; with the defaults, 100 / 2
        // gives 50 slots.
        Devs = new Vector2[(int)(maxDistance / vertDistance)];

        updateDeviations();

        prevBends = new List<Vector3>();
        // Seeding the queue with the current aim keeps the beam straight until newer directions
        // fill it.
        for (int i = 0; i < bendAmount; i++)
        {
            prevBends.Add(PlayerCamtransform.forward);
        }

        vp_FPWeaponShooterSecondary[] FindThis = FindObjectsOfType<vp_FPWeaponShooterSecondary>();
        // If more than one active secondary shooter exists, the last one in the returned array is
        // kept.
        foreach (vp_FPWeaponShooterSecondary Shooter in FindThis)
        {
            if (Shooter.isActiveAndEnabled)
            {
                myShooter = Shooter;
            }
        }
    }

    private void OnDisable()
    { // Only play the laser shutoff if we fired for a decent amount of Time
        if (TimeAlive > 2f)
        {
            AudioSource s = Strafe_Utils.PlayAudioAt("Railgun_Bolt_Release", transform.position, 1f, 1f, 0,
                        StrafeMan_Controller.playerComponent.sounds.PlayerWeapons, true, 1f,1.01f, 0);
            // A spatialBlend of zero plays the release sound in 2D, so it does not fade with
            // distance.
            s.spatialBlend = 0f;
        }
    }

    protected void FixedUpdate()
    {
        // Dropping the oldest entry and appending the newest keeps the queue at bendAmount
        // entries, so prevBendDir is the aim from bendAmount - 1 fixed steps ago (4 with the
        // default of 5).
        prevBends.RemoveAt(0);
        prevBends.Add(PlayerCamtransform.forward);
        prevBendDir = prevBends[0];
        // Reach grows by Speed units per second up to maxDistance; with the defaults of Speed 1
        // and maxDistance 100, full length takes 100 seconds.
        currentDistance = Mathf.Min(currentDistance + Speed * Time.fixedDeltaTime, maxDistance);
        myShooter.ShowMuzzleFlash();

    }

    protected void LateUpdate()
    {
        TimeAlive += Time.deltaTime;
        float LowTiltAngle = Vector3.Angle(Vector3.down, PlayerCamtransform.forward);
        // Aiming within RocketJumpThresh degrees of straight down, at a surface within 10 units of
        // the muzzle, lifts the player and costs health every frame.
        if (LowTiltAngle <= RocketJumpThresh)
        {
            Ray lowerTilt = new Ray(Muzzle.position, PlayerCamtransform.forward);
            RaycastHit hit;

            if (Physics.Raycast(lowerTilt, out hit, 10))
            {
                StrafeMan_Controller player = StrafeMan_Controller.playerComponent;
                // Boost the player to help them fly
                if (player.Grounded)
                {
                    player.setMotorThrottleY(0.01f);
                }
                player.FallSpeed += ForceTick * Time.deltaTime;

                HealthHandler ownHH = HealthHandler.getHandler(player.gameObject);
                // Fractional damage accumulates so the per-second rate holds at any frame rate. At
                // 60 per second with a 0.02 s frame, a counter at 0.5 reaches 1.7; one point is
                // sent and 0.7 carries over.
                DamageCounter += Time.deltaTime * RocketJumpDamagePerSec;
                ownHH.sendDamage(gameObject, ownHH, "PowerJump", (int)(DamageCounter / 1), false);
                DamageCounter %= 1;
            }
        }

        // The spread returns to its base every frame; hitting a health holder further down narrows
        // it again for this frame only.
        Deviation = startDeviation;

        // True during the second half of each 0.1 s window of game time, so the jitter is
        // re-rolled every frame for 0.05 s and then held for 0.05 s.
        if (Time.time % 0.1f > 0.05f)
        {
            updateDeviations();
        }

        lifeTime += Time.deltaTime;
        // At most one damage tick happens per frame, and subtracting keeps the remainder. With
        // damageRate 0.2 and 0.15 s frames, ticks fall on the 2nd, 3rd, 4th and 6th frames.
        if (lifeTime >= damageRate)
        {
            lifeTime -= damageRate;
            TimeBank += damageRate;// add the time taken to damage bank.
            doDamage = true;
        }
        else
        {
            doDamage = false;
        }
        // Individual frames make tube wiggle because no time to reset, so lets turn it off
        LR.SetVertexCount(0);

        if (Input.GetKeyDown(KeyCode.LeftShift))
        {
        }

        // Until the button is released, the shooter's next fire time is pushed to the maximum
        // float, so it cannot fire while the beam exists.
        if (!MouseUp) // Hold down
        {
            // Block firing rate as hard as possible, Rev'd rifle always applies to heavy we're occupying
            myShooter.NextAllowedFireTime = float.MaxValue;
        }

        if (!Input.GetButton("Secondary"))
        { // Mouse up or button up
            // MouseUp is never set back to false, so one release ends the beam for good.
            MouseUp = true;
            // Allow firing rate
            myShooter.NextAllowedFireTime = Time.time;
        }

        // Since Kill doens't work, just turn off laser and graphics, also do this if we're out of ammo
        if (MouseUp || StrafeMan_Controller.playerComponent.myEventHandler.GetLoadedAmmo.Send(StrafeMan_Controller.playerComponent.myEventHandler.CurrentWeapon.Get().name) == 0)
        {
            // Unity defers Destroy to the end of the frame, so the rest of this update still runs
            // once more.
            Destroy(gameObject);
            if (WallHit != null)
            {
                Destroy(WallHit);
            }
        }

        int ammoCount = StrafeMan_Controller.playerComponent.myEventHandler.CurrentWeaponAmmoCount.Get();

        // If we've doen damage, remove ammoCost
        if (doDamage)
        {
            // Use an average
            partialAmmoUse += ammoCost[StrafeMan_Controller.playerComponent.SecondaryUpgrades] / 2;
            // Each damage tick owes half of ammoCost for the current upgrade level, and whole
            // units leave the count. With a cost of 3, 1.5 is owed, one round is removed and 0.5
            // carries over; an owed total of exactly 1 waits until it exceeds 1.
            while (partialAmmoUse > 1)
            {
                partialAmmoUse -=1;
                ammoCount -=1;
            }
        }

        // The count is held between zero and the StrafeRailgun clip size before it is written
        // back.
        ammoCount = Mathf.Clamp(ammoCount, 0, StrafeMan_Controller.playerComponent.myEventHandler.GetClipSize.Send("StrafeRailgun"));

        StrafeMan_Controller.playerComponent.myEventHandler.CurrentWeaponAmmoCount.Set(ammoCount);

        StartPos = Muzzle.position;
        // If we hit something set distance to it
        RaycastHit hits;
        Ray LaserRay = new Ray(Muzzle.position, PlayerCamtransform.forward);


        // The ray is only as long as the current reach, so the beam stops on surfaces only once it
        // has grown far enough to touch them.
        if (Physics.Raycast(LaserRay, out hits, currentDistance, Strafe_Utils.AllLayersExcept(
            LayerNumber.Enemies,
            LayerNumber.EnemiesFlying,
            18, //Items
            24, //IgnoreProjectileCollision
            LayerNumber.Static)))//LevelNodes 
        {
            EndPos = hits.point;
            // The impact effect is created on the first wall hit and reused after that, placed at
            // the hit point and facing out along the surface normal.
            if (WallHit == null)
            {
                WallHit = Instantiate(WallHitLightningFab);
            }

            WallHit.transform.position = EndPos;
            WallHit.transform.rotation = Quaternion.LookRotation(hits.normal);
            Distance = hits.distance;

            // Every collider up to the first hit gets damaged, so the beam pierces; the first hit
            // can appear here as well but is only damaged once.
            RaycastHit[] extraHits = Physics.RaycastAll(LaserRay, Distance);

            HealthHandler hh = HealthHandler.getHandler(hits.collider.gameObject);
            if (hh != null)
            {
                // Striking anything with a health handler tightens the spread to a quarter for
                // this frame and re-rolls the jitter.
                Deviation = startDeviation / 4;
                Debug.Log(Deviation);
                updateDeviations();
            }

            if (hh != null && doDamage)
            {

                {
                    hh.sendDamage(gameObject, hh, "lightning", damage, false);
                }
            }

            foreach (RaycastHit hit in extraHits)
            {
                // Update the HealthHandler System
                HealthHandler ehh = HealthHandler.getHandler(hit.transform.gameObject);

                if (ehh != null)
                {
                    Deviation = startDeviation / 4;
                    updateDeviations();
                }


                if (ehh != null && ehh != hh && doDamage)
                {
                    ehh.sendDamage(gameObject, ehh, "lightning", damage, false);
                }

            }

        }
        else
        {
            Distance = currentDistance - 0;
            // With nothing hit, the end point is measured from the camera rather than the muzzle,
            // out to the current reach.
            EndPos = PlayerCamtransform.position + PlayerCamtransform.forward * currentDistance + PlayerCamtransform.up * 0;
        }

        // One vertex per vertDistance of beam length; for example, 30 units at the default of 2
        // gives 15. This local count hides the bendAmount field, and because Distance never
        // exceeds maxDistance, indices stay inside Devs.
        int bendAmount = (int)(Distance / (vertDistance));
        LR.SetVertexCount(bendAmount);

        LR.SetPosition(0, StartPos);

        for (int i = 1; i < bendAmount; i++)
        {
            Vector3 Deviation = PlayerCamtransform.right * Devs[i].x;
            Deviation += PlayerCamtransform.up * Devs[i].y;
            Vector3 vertDevia = Vector3.zero;
            // The path direction blends from the live aim toward the delayed aim over the first
            // half, then back to the live aim, so the beam's middle trails the player's turning.
            // With 15 vertices, half is 7: vertex 3 is 3/7 of the way toward the delayed aim, and
            // vertex 10 is 3/8 of the way back.
            if (i < bendAmount / 2)
            {
                vertDevia = Vector3.Lerp(PlayerCamtransform.forward, prevBendDir, (float)i / (bendAmount / 2));
            }
            if (i >= bendAmount / 2)
            {
                vertDevia = Vector3.Lerp(prevBendDir, PlayerCamtransform.forward, ((float)i - (bendAmount / 2)) / (bendAmount - (bendAmount / 2)));
            }

            // Each vertex sits i * vertDistance from the muzzle along its blended direction,
            // pushed sideways and up by that slot's jitter.
            LR.SetPosition(i, Muzzle.position + vertDevia * (i) * (vertDistance) + Deviation);
        }

        // The light sits 0.2 units short of the end point, back toward the camera.
        myLight.transform.position = EndPos - PlayerCamtransform.forward * 0.2f;
    }

    public void updateDeviations()
    {

        for (int i = 0; i < Devs.Length; i++) // Dev.Length should be distance / vertDistance Amount
        {
            // Spread grows linearly with slot index, using integer division in the divisor. With
            // 50 slots and Deviation 1, slot 10 gets 1 * 10 / 5 = 2, so both offsets fall in [-2,
            // 2]; slot 0 gets none.
            float dev = Deviation * i / (Devs.Length / 10);
            Devs[i] = new Vector2(Random.value * dev * 2 - dev, Random.value * dev * 2 - dev);
        }
    }

    //Implementing ISecondaryDamageUpgrades
    public void MultiplyDamage(float Multiplier)
    {
        // Damage compounds across repeated calls, while SecondaryMultiplier keeps only the latest
        // factor.
        damage *= Multiplier;
        SecondaryMultiplier = Multiplier;
    }
    public void MultiplyDuration(float Multiplier) { }
}
