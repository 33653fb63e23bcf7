/*
 * Shotgun shooter that fires a full volley from each of two barrels, offset to either side of the
 * operator, and ejects two shells per shot. Each pellet gets its own random spread. Each barrel's
 * volley also gets a 7.5 degree yaw tilt in opposite directions, scaled by how far
 * ProjectileSpread has moved from its value at Start.
 */
using UnityEngine;
using System;
using cakeslice;

public class StrafeDoubleBarrelShotGunShooter : StrafeShotGunShooter
{
    public GameObject muzzle1;
    public GameObject muzzle2;
    private float startSpread = 0;
    public float BarrellDistance = 0.2f;
    // Use this for initialization
    protected override void Start()
    {
        base.Start();
        // Baseline spread used to scale the barrel tilt.
        startSpread = ProjectileSpread;
        Refresh();
    }

    protected override void SpawnProjectiles()
    {
        // Muzzles are looked up by name on every volley and handed to each pellet as its forced
        // muzzle.
        muzzle1 = GameObject.Find("muzzle1");
        muzzle2 = GameObject.Find("muzzle2");

        for (int i = 0; i < ProjectileCount; ++i)
        {
            if (ProjectilePrefab != null)
            {
                // A random roll about the aim axis followed by a random yaw spreads pellets in any
                // direction, up to ProjectileSpread degrees off the aim.
                int angle = UnityEngine.Random.Range(0, 360);

                float randomSpread = UnityEngine.Random.Range(-ProjectileSpread, ProjectileSpread);

                Quaternion rotation = m_OperatorTransform.rotation * Quaternion.Euler(0, 0, angle) * Quaternion.Euler(0, randomSpread, 0);

                // World-space yaw tilt of -7.5 degrees at the starting spread; if the spread is
                // halved it becomes -3.75.
                rotation = Quaternion.Euler(0, (-7.5f * (ProjectileSpread / startSpread)), 0) * rotation;


                // The right barrel sits BarrellDistance to the side; the left sits the same
                // distance to the other side.
                var go = vp_Utility.Instantiate(ProjectilePrefab, m_OperatorTransform.position + (m_OperatorTransform.right * BarrellDistance), rotation) as GameObject;
                ReliableBullet bullet = go.GetComponent<ReliableBullet>();
                bullet.ForcedMuzzle = muzzle1;
                go.transform.localScale = new Vector3(ProjectileScale, ProjectileScale, ProjectileScale);

            }
        }

        for (int i = 0; i < ProjectileCount; ++i)
        {
            if (ProjectilePrefab != null)
            {
                int angle = UnityEngine.Random.Range(0, 360);

                float randomSpread = UnityEngine.Random.Range(-ProjectileSpread, ProjectileSpread);

                Quaternion rotation = m_OperatorTransform.rotation * Quaternion.Euler(0, 0, angle) * Quaternion.Euler(0, randomSpread, 0);

                // The mirror tilt of +7.5 degrees, scaled the same way, for the other barrel.
                rotation = Quaternion.Euler(0, (7.5f * (ProjectileSpread / startSpread)), 0) * rotation;

                var go = vp_Utility.Instantiate(ProjectilePrefab, m_OperatorTransform.position - (m_OperatorTransform.right * BarrellDistance), rotation) as GameObject;
                ReliableBullet bullet = go.GetComponent<ReliableBullet>();
                bullet.ForcedMuzzle = muzzle2;
                go.transform.localScale = new Vector3(ProjectileScale, ProjectileScale, ProjectileScale);

            }
        }
    }

    protected override void EjectShell()
    {
        base.EjectShell();
        base.EjectShell();
    }
}
