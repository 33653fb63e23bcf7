/*
 * Raises a projectile's damage and force by the player's damage upgrade count whenever it is
 * enabled. It writes into whichever of ReliableBullet or RailgunShot the object has. Base values
 * are captured on the first enable, so re-enabling recomputes from them instead of stacking.
 */
using UnityEngine;

public class BulletUpgrader : MonoBehaviour
{
    public Vector3 ColorDest;
    public float DamagePer;
    public int ForcePer;
    public bool ChangeTrail;
    protected int damageUpgrades;
    protected float TotalDamage;
    /// <summary>
    /// -1 marks the base value as not yet captured.
    /// </summary>
    protected float initialDamage = -1;
    protected float initialForce = -1;
    protected RailgunShot rs;
    protected ReliableBullet rBullet;

    public virtual void OnEnable()
    {
        if (StrafeMan_Controller.playerComponent == null)
            return;
        if (StrafeMan_Controller.playerComponent.myEventHandler == null)
            return;
        if (StrafeMan_Controller.playerComponent.myEventHandler.DamageStat == null)
            return;
        // If the player, its event handler or DamageStat is missing, no upgrade is applied.
        damageUpgrades = StrafeMan_Controller.playerComponent.myEventHandler.DamageStat.Get();

        AddDamage();
        AddForce();
        // Cleared after use, since findAndSetDamageUpgrade has already written the sum into the
        // bullet.
        TotalDamage = 0f;
    }
    public virtual void AddDamage()
    {
        // DamagePer 2 with 3 upgrades gives 6, or 12 under DoubleDamage; a base Damage of 10 then
        // becomes 22.
        TotalDamage = DamagePer * damageUpgrades;
        if (StrafeMan_Controller.playerComponent.DoubleDamage)
            TotalDamage *= 2;
        findAndSetDamageUpgrade();
    }

    public virtual void findAndSetDamageUpgrade()
    {
        if (rBullet == null)
        {
            rBullet = GetComponent<ReliableBullet>();
        }
        if (rBullet != null)
        {
            if (initialDamage == -1)
            {
                initialDamage = rBullet.Damage;
            }
            rBullet.Damage = initialDamage + TotalDamage;
        }
        else
        {
            if (rs == null)
            {
                rs = GetComponent<RailgunShot>();
            }
            if (rs != null)
            {
                if (initialDamage == -1)
                {
                    initialDamage = rs.Damage;
                }
                rs.Damage = initialDamage + TotalDamage;
            }
        }
    }
    public virtual void AddForce()
    {
        if (rBullet == null)
        {
            rBullet = GetComponent<ReliableBullet>();
        }
        if (rBullet != null)
        {
            if (initialForce == -1)
            {
                initialForce = rBullet.Force;
            }

            // Base 100, ForcePer 5 and 3 upgrades give 115, and DoubleDamage then multiplies that
            // by 1.3 to give 149.5.
            rBullet.Force = initialForce + (ForcePer * damageUpgrades);

            if (StrafeMan_Controller.playerComponent.DoubleDamage)
                rBullet.Force *= 1.3f;
        }
        else
        {
            if (rs == null)
            {
                rs = GetComponent<RailgunShot>();
            }
            if (rs != null)
            {
                if (initialForce == -1)
                {
                    initialForce = rs.Force;
                }
                rs.Force = initialForce + (ForcePer * damageUpgrades);
                if (StrafeMan_Controller.playerComponent.DoubleDamage)
                    rs.Force *= 1.3f;
            }
        }
    }

    public virtual void AddColorChange()
    {
        TrailRenderer TR = GetComponentInChildren<TrailRenderer>();
        if (TR != null)
        {
            // Adds ColorDest to the trail material color once per upgrade; nothing resets the
            // color, so repeated calls keep adding.
            for (int i = 0; i < damageUpgrades; i++)
                TR.material.color += new Color(ColorDest.x, ColorDest.y, ColorDest.z);
        }
    }
}
