/*
 * A weapon shooter whose projectile spread can be replayed elsewhere from a shared seed.
 * SpawnProjectiles seeds Unity's global random generator and fires ProjectileCount projectiles.
 * While Bolt is running it also reports position, orientation, spread and seed through the
 * ClientNetworkedPlayer, and tags each projectile with weapon, owner and server frame.
 * ReplicateProjectile reseeds with a received seed and makes the same draws, so the same seed,
 * count and spread give the same directions. Both methods reseed from the clock when they finish.
 */
using UnityEngine;

using UnityEngine.Networking;

public class NetworkedShooter : vp_FPWeaponShooter
{
    private ClientNetworkedPlayer clientNetworkedPlayer;
    /// <summary>
    /// Left at -1 unless it is set for the weapon; it is sent with firing info and written onto
    /// each projectile.
    /// </summary>
    public int WeaponID = -1;

    /// <summary>
    /// Fetched once from the character controller's object and cached.
    /// </summary>
    protected ClientNetworkedPlayer ClientNetworkedPlayer
    {
        get
        {
            if (this.clientNetworkedPlayer == null)
            {
                this.clientNetworkedPlayer = this.m_CharacterController.GetComponent<ClientNetworkedPlayer>();
            }
            return this.clientNetworkedPlayer;
        }
    }
	
    protected override void SpawnProjectiles()
    {
        // get the gun's position and rotation
        Vector3 position = this.m_OperatorTransform.position;
        Quaternion orientation = this.m_OperatorTransform.rotation;

        // calculate a seed to use for the random projectile deviation, based on the current time
        int _seed = (int)(Time.time * 1000f * UnityEngine.Random.value) & 0xFFFF;
        UnityEngine.Random.seed = _seed;

        for (int i = 0; i < this.ProjectileCount; i++)
        {
            if (this.ProjectilePrefab != null)
            {
                // calculate a random rotation within the shooter's spread cone
                int randomX = UnityEngine.Random.Range(0, 360);
                float randomY = UnityEngine.Random.Range(-ProjectileSpread, ProjectileSpread);
                Quaternion q = orientation * Quaternion.Euler(0, 0, randomX) * Quaternion.Euler(0, randomY, 0);

                // spawn new projectile!
                GameObject o = vp_Utility.Instantiate(ProjectilePrefab, position, q) as GameObject;
                o.transform.localScale = new Vector3(ProjectileScale, ProjectileScale, ProjectileScale);

                if (BoltNetwork.isRunning)
                {
                    // Called once per projectile inside the loop, each time with the same
                    // position, orientation, spread and seed.
                    this.ClientNetworkedPlayer.UpdateFiringInfo(this.WeaponID, position, orientation, this.ProjectileSpread, _seed);
                    var networkedProjectile = o.GetComponent<INetworkedProjectile>();
                    networkedProjectile.WeaponID = this.WeaponID;
                    // Reads the backing field, which the property access on the line above has
                    // already filled.
                    networkedProjectile.NetworkOwner = this.clientNetworkedPlayer.gameObject;
                    networkedProjectile.FiringTime = BoltNetwork.serverFrame;
                }
            }
        }

        // Reseeding from the clock stops later random calls from continuing the seeded sequence.
        UnityEngine.Random.seed = (int)(Time.time * 1000f);
    }

    public virtual void ReplicateProjectile(Vector3 position, Quaternion orientation, float spread, int seed)
    {
        Random.seed = seed;

        for (int i = 0; i < this.ProjectileCount; i++)
        {
            if (this.ProjectilePrefab != null)
            {
                // calculate a random rotation within the shooter's spread cone
                int randomX = UnityEngine.Random.Range(0, 360);
                float randomY = UnityEngine.Random.Range(-spread, spread);
                Quaternion q = orientation * Quaternion.Euler(0, 0, randomX) * Quaternion.Euler(0, randomY, 0);

                // spawn new projectile!
                GameObject o = vp_Utility.Instantiate(ProjectilePrefab, position, q) as GameObject;
                o.transform.localScale = new Vector3(ProjectileScale, ProjectileScale, ProjectileScale);
                var networkedProjectile = o.GetComponent<INetworkedProjectile>();
                // Replayed projectiles are switched into networked mode instead of being given
                // weapon, owner and firing-time data.
                networkedProjectile.EnableNetworked();
            }
        }

        // The shell is ejected at once when there is no delay; otherwise vp_Timer calls EjectShell
        // after ShellEjectDelay.
        if(ShellEjectDelay == 0)
        {
            EjectShell();
        }
        else
        {
            vp_Timer.In(ShellEjectDelay, new vp_Timer.Callback(EjectShell));
        }

        UnityEngine.Random.seed = (int)(Time.time * 1000f);
    }
}
