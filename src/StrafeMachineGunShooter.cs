/*
 * Adds spread bloom to the networked shooter. Each Fire raises bloom_Current, and each FixedUpdate
 * with no shot for ProjectileFiringRate seconds lowers it, always clamped between bloom_Default
 * and bloom_Max. FixedUpdate copies bloom into ProjectileSpread, so bloom that has built up widens
 * later shots. The same events build recoil shake and spawn or retire a muzzle smoke object. A
 * crosshair created on enable has its four child pieces pushed outward in LateUpdate in proportion
 * to bloom, less an amount based on the player's accuracy stat.
 */
using UnityEngine;

public class StrafeMachineGunShooter : NetworkedShooter {

    public GameObject CrossHair;
    public Vector3 CrossHair_ScreenPos = new Vector3(0.506f, 0.5f, 0.2f);
    public GameObject visibleCrosshair;
    public Vector2 scale;

    protected float bloom_Default;
    public float bloomIncrement = 0.4f;
    protected float bloom_Current;
    public float bloomDecrement = 0.6f;
    public float bloom_Max = 9f;
    protected GameObject smoke;
    protected Vector2 smokeLastMinMax = new Vector2(0.3f, 2f);
    protected Vector3 shake;
    /// <summary>
    /// Rest positions of the four crosshair pieces, recorded on enable and scaled every frame.
    /// </summary>
    protected Vector3[] crossLocalDis = new Vector3[4];

    protected override void Start()
    {
        base.Start();
        shake = Vector3.zero;
        // The inspector spread becomes the bloom floor.
        bloom_Default = ProjectileSpread;
        bloom_Current = bloom_Default;
    }

    protected override void OnEnable()
    {
        base.OnEnable();// call on enable from parent

        // create crosshair object
        visibleCrosshair = Instantiate(CrossHair);
        visibleCrosshair.transform.rotation = StrafeMan_Controller.playerComponent.myCamera.transform.rotation;
        visibleCrosshair.transform.position = StrafeMan_Controller.playerComponent.myCameraComponent.ViewportToWorldPoint(CrossHair_ScreenPos);
        visibleCrosshair.transform.parent = StrafeMan_Controller.playerComponent.myCamera.mainCamera.transform;//keep the crosshair parented to our camera
        visibleCrosshair.transform.localScale = new Vector3(scale.x, scale.y, 1f);
        visibleCrosshair.transform.localPosition = new Vector3(visibleCrosshair.transform.localPosition.x, visibleCrosshair.transform.localPosition.y, CrossHair_ScreenPos.z);

        // The CrossHair prefab needs at least four children; pieces 0 to 3 are recorded at their
        // unscaled positions.
        for (int i = 0; i < 4; i++)
        {
            Vector3 child = visibleCrosshair.transform.GetChild(i).localPosition;
            crossLocalDis[i] = new Vector3(child.x, child.y, child.z);
        }
    }

    protected override void OnDisable()
    {
        base.OnDisable();

        // destory  crosshair
        Destroy(visibleCrosshair);
    }

    protected override void LateUpdate()
    {
        base.LateUpdate();
        if (visibleCrosshair == null)
        {
            return;
        }

        if (CrossHair != null)
        {
            // 1. move crosshair pieces outwards
            for (int i = 0; i < 4; i++)
            {
                // 2. move crosshair inwards
                float randAmt = 0;
                // Jitter from -0.5 to 0.5 is added only while bloom is off its default, so a
                // settled crosshair holds still.
                if (bloom_Current != bloom_Default)
                {
                    randAmt = Random.value - 0.5f;
                }
                // Accuracy shrinks the drawn bloom but never below the default: bloom 4, accuracy
                // 2 and SpreadDecreasePer 0.5 give 3, so each piece sits at its rest offset times
                // 3 plus jitter.
                float realBloom = Mathf.Clamp(bloom_Current - StrafeMan_Controller.playerComponent.myEventHandler.AccuracyStat.Get() * SpreadDecreasePer, bloom_Default, float.MaxValue);
                visibleCrosshair.transform.GetChild(i).localPosition = crossLocalDis[i] * (realBloom + randAmt);
            }
        }
    }

    protected override void Update()
    {
        base.Update();
    }

    protected override void FixedUpdate()
    {
        ProjectileSpread = bloom_Current;
        // Decay runs once per physics step while the gun is idle: with bloomDecrement 0.6, bloom 3
        // falls to the default of 1 in four steps.
        if (Time.time - m_LastFireTime > ProjectileFiringRate)
        {
            decreaseBloom();
        }
    }

    protected override void Fire()
    {
        base.Fire();
        increaseBloom();
    }

    protected virtual void increaseBloom()
    {
        // Each shot adds half the increment: with 0.4, ten shots raise bloom by 2.
        bloom_Current += bloomIncrement / 2;
        bloom_Current = Mathf.Clamp(bloom_Current, bloom_Default, bloom_Max);
        // Shake grows by a third of the increment on each axis, capped at 3, 3 and 1.5, and
        // becomes the rotation recoil.
        shake += new Vector3(bloomIncrement / 3, bloomIncrement / 3, bloomIncrement / 3);
        shake.x = Mathf.Clamp(shake.x, 0, 3f);
        shake.y = Mathf.Clamp(shake.y, 0, 3f);
        shake.z = Mathf.Clamp(shake.z, 0, 1.5f);
        MotionRotationRecoil = shake;
        // Smoke spawns once bloom passes half of bloom_Max and no smoke exists, and it is parented
        // to the object named "muzzle".
        if (bloom_Current / bloom_Max > 0.5f && smoke == null)
        {
            smoke = Instantiate(Resources.Load("Weapons/GunSmoke")) as GameObject;
            smoke.layer = 31;
            GameObject muzzle = GameObject.Find("muzzle");
            smoke.transform.parent = muzzle.transform;
            smoke.transform.localPosition = Vector3.zero;
        }
    }

    void endSmoke()
    {
        if (smoke != null && smoke.GetComponent<GunSmokeSharp>() != null)
        {
            smoke.GetComponent<GunSmokeSharp>().done = true;
            // Marks the smoke done and destroys it two seconds later.
            Destroy(smoke, 2);
        }
    }

    protected virtual void decreaseBloom()
    {
        bloom_Current -= bloomDecrement;
        bloom_Current = Mathf.Clamp(bloom_Current, bloom_Default, bloom_Max);
        shake -= new Vector3(bloomDecrement / 3, bloomDecrement / 3, bloomDecrement / 3);
        shake.x = Mathf.Clamp(shake.x, 0, 3f);
        shake.y = Mathf.Clamp(shake.y, 0, 3f);
        shake.z = Mathf.Clamp(shake.z, 0, 1.5f);
        MotionRotationRecoil = shake;
        if (smoke != null)
        {
            // Only one endSmoke is scheduled at a time; its delay is (bloom / max - 0.5) × 5
            // seconds, clamped to 0.3–2.
            if (!IsInvoking())
            {
                float life = bloom_Current / bloom_Max - 0.5f;
                life *= 5;
                life = Mathf.Clamp(life, smokeLastMinMax.x, smokeLastMinMax.y);
                Invoke("endSmoke", life);
            }
        }
    }

}
