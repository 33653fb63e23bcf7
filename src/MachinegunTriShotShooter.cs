/*
 * Fires three spread projectiles per shot. The centre one uses CenterBullet, and the side ones use
 * ProjectilePrefab with muzzleL or muzzleR forced as their muzzle. increaseBloom is empty, so
 * bloom only falls here and rests at bloomMin. decreaseBloom also winds down recoil shake and
 * schedules the smoke fade-out.
 */
using UnityEngine;

public class MachinegunTriShotShooter : StrafeMachineGunShooter {

	protected  float StartSpread;
    public GameObject CenterBullet;
    protected float bloomMin = 3f;
    protected override void Start() {
        base.Start();
        shake = Vector3.zero;
        StartSpread = ProjectileSpread;
        bloom_Default = bloomMin;
        bloom_Current = bloom_Default;
    }

    protected override void FixedUpdate() {
        // Bloom decays only after a full firing interval has passed since the last shot, and base
        // FixedUpdate is not called.
        if (Time.time - m_LastFireTime > ProjectileFiringRate) {
            decreaseBloom();
        }
    }

    protected override void EjectShell() {
        for (int i = 0; i < 3; i++) {
            base.EjectShell();
        }
    }

    protected override void SpawnProjectiles() {
        // At bloom 3 the spread equals StartSpread. Each bloom point above 3 adds 5 degrees.
        ProjectileSpread = StartSpread + (bloom_Current-bloomMin) * 5;
        for (int i = 0; i < ProjectileCount; i++) {
            if (ProjectilePrefab != null) {
                // Yaw for index i is -S + S*i plus jitter in [-bloom, bloom), so with three
                // projectiles they go to -S, 0 and +S. Any index from 2 up takes the right-muzzle
                // branch.
                Quaternion spawnRotation = m_OperatorTransform.rotation * Quaternion.Euler(0,0,0) * Quaternion.Euler(0, -ProjectileSpread + ProjectileSpread * i + (Random.value * bloom_Current * 2f - bloom_Current), 0);
                GameObject spawned;
                if (i == 1) {
                    spawned = vp_Utility.Instantiate(CenterBullet, m_OperatorTransform.position, spawnRotation) as GameObject;
                } else {
                    spawned = vp_Utility.Instantiate(ProjectilePrefab, m_OperatorTransform.position, spawnRotation) as GameObject;
                    if (i == 0) {
                        spawned.GetComponent<ReliableBullet>().ForcedMuzzle = GameObject.Find("muzzleL");
                    } else {
                        spawned.GetComponent<ReliableBullet>().ForcedMuzzle = GameObject.Find("muzzleR");
                    }
                }
                spawned.transform.localScale = new Vector3(ProjectileScale, ProjectileScale, ProjectileScale);
            }
        }
    }

    protected override void increaseBloom() {
    }

    private void endSmoke() {
        if (smoke != null && smoke.GetComponent<GunSmokeSharp>() != null) {
            smoke.GetComponent<GunSmokeSharp>().done = true;
            Destroy(smoke, 2f);
        }
    }

    protected override void decreaseBloom() {
        bloom_Current -= bloomDecrement;
        // Bloom never drops below bloom_Default, which Start set to bloomMin.
        bloom_Current = Mathf.Clamp(bloom_Current, bloom_Default, bloom_Max);
        // Shake falls by a third of the decrement on each axis and is clamped to 0 through 3, or
        // 1.5 on z, before becoming the recoil.
        shake -= new Vector3(bloomDecrement/3f, bloomDecrement/3f, bloomDecrement/3f);
        shake.x = Mathf.Clamp(shake.x, 0, 3f);
        shake.y = Mathf.Clamp(shake.y, 0, 3f);
        shake.z = Mathf.Clamp(shake.z, 0, 1.5f);
        MotionRotationRecoil = shake;

        // IsInvoking limits this to a single pending endSmoke call.
        if (smoke != null && !IsInvoking()) {
            // The smoke lasts (bloom/max - 0.5) * 5 seconds, clamped to smokeLastMinMax; for
            // example, bloom 3 with max 6 gives 0 before the clamp.
            float prog = (bloom_Current / bloom_Max)-.5f;

            prog *= 5;
            prog = Mathf.Clamp(prog, smokeLastMinMax.x, smokeLastMinMax.y);

            Invoke("endSmoke", (float)prog);
        }
    }
}
