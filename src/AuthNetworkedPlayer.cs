using UnityEngine;

/// <summary>
/// Just records information about player health/shield and lets them be damaged should the owner die without sending a state.
/// </summary>
public class AuthNetworkedPlayer : Bolt.EntityBehaviour<IAuthPlayerState>
{
    // Our parent in the hierarchy and our dependancies.
    protected Transform mainPlayerTransform;
    protected HealthHandler healthHandler;
    protected PkShield pkShield;

    protected float LocalHealth
    {
        get { return healthHandler.health; }
        set { healthHandler.health = value; }
    }

    protected float LocalShield
    {
        get { return pkShield.shield; }
        set { pkShield.shield = value; }
    }

    /// <summary>
    /// Get our variables up and running.
	/// This is done manually as our parent object doesn't yet have ownership of this avatar.
    /// </summary>
    public void Initialize()
    {
        // Cache our parent object's transform
        this.mainPlayerTransform = base.transform.root;

        // Weapon handlers for the local player.
        healthHandler = mainPlayerTransform.GetComponent<HealthHandler>();
        pkShield = mainPlayerTransform.GetComponent<PkShield>();

        // Tell our health handler that our parent has died. (Server only)
        if (this.entity.isOwner)
            healthHandler.DiedCallbacks += OnDeath;
    }

    public override void ControlGained()
    {
        // Ensure we have the same parent as the original player.
        base.transform.parent = MPTestCallbacks.PlayerEntity.transform;

        // Initialize the player.
        Initialize();

        // Our health handler DOES have server priority. This lets us spawn and replicate health values.
		// However, it also means we lose ALL power of... any means of calculating our health.
		// The fix for this is to add up damage and ignore Bolt's replicated health (else we do rallback)
        healthHandler.serverHasAuthority = true;
    }

    public override void ControlLost()
    {// The authed player automatically dies when control is lost for cleanup
        healthHandler.ForceDeath();
    }

    public override void Detached()
    {       // the authed player automatically dies when it detached from Bolt
        healthHandler.ForceDeath();
    }

    /// <summary>
    /// The owner publishes health and shield truncated to whole numbers each tick.
    /// </summary>
    public override void SimulateOwner()
    {
        // As an owner, we will simply record the state of the player
        state.Health = (int)LocalHealth;
        state.Shield = (int)LocalShield;
    }

    // Have we recevied initial health?
    private bool receivedInitialHealth;

    public override void SimulateController()
    {
        // Skip until a positive health arrives; the default zero state would otherwise read as a
        // full-health loss.
        if (!receivedInitialHealth)
        {
            // If we've received initial health, set the flag.
            if (state.Health > 0)
                receivedInitialHealth = true;

            // Don't process anything else, we're still waiting for health.
            return;
        }

        // A drop in either replicated value means the server applied damage this client hasn't
        // seen yet.
        if (state.Health < LocalHealth ||
            state.Shield < LocalShield)
        {
			// else, calculate damage
            float damageShield = (LocalShield - state.Shield) * pkShield.burnsrelativetohealth;
            float actualDamage = damageShield + (LocalHealth - state.Health);

			// Take it like a man.
            healthHandler.sendDamage(this.gameObject, healthHandler, "Networked Damage", actualDamage, false);
        }

        // Copy the replicated values after damage is sent so the same drop isn't counted twice on
        // the next tick.
        LocalHealth = state.Health;
        LocalShield = state.Shield;
    }

    /// <summary>
    /// Have the owner revoke control of this object.
    /// </summary>
    protected void OnDeath()
    {
		// A few things happen when we die!

        this.entity.RevokeControl();
        this.mainPlayerTransform.GetComponent<ClientNetworkedPlayer>().PerformThirdPersonDeath();
        // Detach first so destroying this object can't take the player hierarchy with it.
        this.transform.parent = null;

        BoltNetwork.Destroy(this.gameObject);
    }
}
