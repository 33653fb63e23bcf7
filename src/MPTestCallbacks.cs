/*
 * Bolt global listeners for the "MPTest" scene and for the host. After each peer loads the scene,
 * it spawns its own StrafeMan entity at the PlayerSpawn object, and clients go back to the main
 * menu when they disconnect. For each remote StrafeMan, the host creates an AuthNetworkPlayer
 * entity, parents it under that StrafeMan and gives control of it to the owning connection. The
 * host also turns ProjectileHit events into damage, taking the amount from its own player's
 * shooters by weapon ID.
 */
using UnityEngine;

[BoltGlobalBehaviour("MPTest")]
public class MPTestCallbacks : Bolt.GlobalEventListener
{
    /// <summary>
    /// The local peer's player entity. AuthNetworkedPlayer.ControlGained uses it as the parent, and
    /// the host reads projectile data from it.
    /// </summary>
    public static BoltEntity PlayerEntity;
    protected static GameObject playerSpawn;

    public override void SceneLoadLocalDone(string map)
    {
        playerSpawn = GameObject.Find("PlayerSpawn");
        // playerSpawn has to be found before RespawnPlayer reads its transform.
        RespawnPlayer();
    }

    public static void RespawnPlayer()
    {
        // Static references in these classes are cleared before the old player is destroyed and a
        // new one is created.
        StrafeMan_Controller.playerComponent = null;
        StrafeMan_Controller.playerGameObject = null;
        MusicController.TheMusicController = null;

        // Destroying the previous entity first leaves this peer with a single player entity.
        if (PlayerEntity != null)
            BoltNetwork.Destroy(PlayerEntity.gameObject);

        Transform equivalent = playerSpawn.transform;

        PlayerEntity = BoltNetwork.Instantiate(BoltPrefabs.StrafeMan, equivalent.position, equivalent.rotation);
    }
}


[BoltGlobalBehaviour(BoltNetworkModes.Client, "MPTest")]
public class MPTestClientCallbacks : Bolt.GlobalEventListener
{
    public override void Disconnected(BoltConnection connection)
    {
        UnityEngine.SceneManagement.SceneManager.LoadScene("MPMainMenu");
    }
}

[BoltGlobalBehaviour(BoltNetworkModes.Host)]
public class MPTestHostCallbacks : Bolt.GlobalEventListener
{
    public override void EntityAttached(BoltEntity entity)
    {
        // Only StrafeMan entities owned by another peer get an auth companion; the host's own
        // player is skipped.
        if (entity.prefabId == BoltPrefabs.StrafeMan && !entity.isOwner)
        {
            BoltEntity go = BoltNetwork.Instantiate(BoltPrefabs.AuthNetworkPlayer, entity.transform.position, entity.transform.rotation);
            AuthNetworkedPlayer player = go.GetComponent<AuthNetworkedPlayer>();
            player.transform.parent = entity.transform;
            player.Initialize();

            // Hands control to the connection that owns the StrafeMan, which runs ControlGained on
            // that peer.
            player.entity.AssignControl(entity.source);
        }
    }

    public override void OnEvent(ProjectileHit evnt)
    {
        if (evnt.Target == null || evnt.Instigator == null)
            return;

        // Only accept hits attributed to an entity owned by the connection that raised the event.
        if (evnt.Instigator.source != evnt.RaisedBy)
            return;

        // The damage values come from the host's own player setup and not from the event, so both
        // players need a shooter with the same weapon ID.
        var projectile = GetNetworkedProjectileForWeaponID(evnt.WeaponID);
        var handler = evnt.Target.GetComponent<HealthHandler>();
        if (projectile == null || handler == null)
            return;

        // The damage is credited to the instigator's game object.
        handler.sendDamage(evnt.Instigator.gameObject, handler, projectile.ProjectileDamageName(), projectile.ProjectileDamage(), false);
    }

    /// <summary>
    /// Returns null if the local player entity, its ClientNetworkedPlayer, the matching shooter or
    /// its prefab is missing.
    /// </summary>
    private static INetworkedProjectile GetNetworkedProjectileForWeaponID(int weaponID)
    {
        if (MPTestCallbacks.PlayerEntity == null)
            return null;

        var player = MPTestCallbacks.PlayerEntity.GetComponent<ClientNetworkedPlayer>();
        if (player == null)
            return null;

        var shooter = player.GetShooterForWeaponID(weaponID);
        if (shooter == null || shooter.ProjectilePrefab == null)
            return null;

        var projectile = shooter.ProjectilePrefab.GetComponent<INetworkedProjectile>();
        return projectile;
    }
}
