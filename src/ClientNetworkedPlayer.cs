/*
 * Sets up a networked player avatar either as the owning peer's playable character or as a
 * replicated copy on other peers, and carries firing and death through the Bolt state. On attach,
 * the owner activates ControllerObjects and hooks its death to set state.Died. Other peers
 * activate ReplicatedObjects, turn off local-only components and register the avatar's hitboxes
 * with HealthHandler. UpdateFiringInfo bumps a 0–15 fire counter and writes the shot parameters;
 * each non-owner's Update compares that counter with its own copy and replays the shot through the
 * NetworkedShooter that has the matching weapon ID. Once Died is seen or PerformThirdPersonDeath
 * is called, non-owners stop replaying shots and tilt the avatar's first child down to -90
 * degrees.
 */
using UnityEngine;

public class ClientNetworkedPlayer : Bolt.EntityBehaviour<IClientPlayerState>
{
    /// <summary>
    /// ControllerObjects end up active only on the owning peer and ReplicatedObjects only on other
    /// peers; Attached toggles both sets.
    /// </summary>
    public GameObject[] ControllerObjects;
    public GameObject[] ReplicatedObjects;
    /// <summary>
    /// Its hitboxes are added to HealthHandler's dictionary only on non-owner copies.
    /// </summary>
    public BoltHitboxBody hitboxBody;
    
    protected Camera myCamera;
    protected CharacterController characterController;
    protected vp_FPInput fpInput;
    protected vp_FPPlayerEventHandler eventHandler;
    protected beenInRoom beenInRoom;
    protected PlayerSounds playerSounds;

    protected vp_SimpleInventory simpleInventory;
    protected vp_FPWeaponHandler weaponHandler;
    protected vp_FPInteractManager interactHandler;

    protected HealthHandler healthHandler;
    protected TempHealthAnimator tempHealthAnimator;
    protected BasicAudioControl basicAudioController;
    protected PkShield pkShield;
    protected powerups powerups;
    protected CustomResolution customResolution;
    protected vp_FPCamera fpCamera;
    protected Rigidbody myRigidbody;
    protected StrafeMan_Controller strafeManController;
    protected vp_FootstepManager footstepManager;
    protected e3MusicController e3MusicController;
    protected StatTracking statTracking;

    /// <summary>
    /// The camera is taken from the vp_FPCamera child, so that child must exist before Awake runs.
    /// Camera and input are enabled here on every copy; Attached enables them again for the owner.
    /// </summary>
    protected virtual void Awake()
    {
        fpCamera = this.GetComponentInChildren<vp_FPCamera>();
        myCamera = fpCamera.mainCamera;
        fpInput = this.GetComponent<vp_FPInput>();
        characterController = GetComponent<CharacterController>();
        eventHandler = GetComponent<vp_FPPlayerEventHandler>();
        beenInRoom = GetComponentInChildren<beenInRoom>();
        playerSounds = GetComponentInChildren<PlayerSounds>();
        simpleInventory = GetComponent<vp_SimpleInventory>();
        weaponHandler = GetComponent<vp_FPWeaponHandler>();
        interactHandler = GetComponent<vp_FPInteractManager>();
        healthHandler = GetComponent<HealthHandler>();
        tempHealthAnimator = GetComponentInChildren<TempHealthAnimator>();
        basicAudioController = GetComponentInChildren<BasicAudioControl>();
        pkShield = GetComponentInChildren<PkShield>();
        powerups = GetComponentInChildren<powerups>();
        customResolution = GetComponentInChildren<CustomResolution>();
        myRigidbody = GetComponent<Rigidbody>();
        strafeManController = GetComponent<StrafeMan_Controller>();
        footstepManager = GetComponentInChildren<vp_FootstepManager>();
        e3MusicController = GetComponentInChildren<e3MusicController>();
        statTracking = GetComponentInChildren<StatTracking>();

        fpCamera.enabled = true;
        myCamera.enabled = true;
        fpInput.enabled = true;
    }

    /// <summary>
    /// Filled in Attached, so GetShooterForWeaponID has nothing to search before Attached has run.
    /// </summary>
    private NetworkedShooter[] shooters;

    public override void Attached()
    {
        // Replicates both the root and its first child; the death tilt in Update rotates that same
        // first child.
        state.PlayerTransform.SetTransforms(transform, transform.GetChild(0));
        shooters = GetComponentsInChildren<NetworkedShooter>();
        if (this.entity.isOwner)
        { // This is our actual player, use the controller objects only!
            // Nice and simple—disable all the objects.
            for (int i = 0; i < ReplicatedObjects.Length; i++)
                ReplicatedObjects[i].SetActive(false);
            for (int i = 0; i < ControllerObjects.Length; i++)
                ControllerObjects[i].SetActive(true);

            // Make sure these components are enabled.
            fpCamera.enabled = true;
            myCamera.enabled = true;
            fpInput.enabled = true;

            // Only the owner subscribes, so only the owning peer ever sets state.Died.
            healthHandler.DiedCallbacks += OnDeath;
        }
        else
        {
            // Enable all the dummy objects.
            for (int i = 0; i < ControllerObjects.Length; i++)
                ControllerObjects[i].SetActive(false);
            for (int i = 0; i < ReplicatedObjects.Length; i++)
                ReplicatedObjects[i].SetActive(true);

            // Disable all non-needed components.
            characterController.enabled = false;
            beenInRoom.enabled = false;
            playerSounds.enabled = false;
            simpleInventory.enabled = false;
            weaponHandler.enabled = false;
            interactHandler.enabled = false;
            tempHealthAnimator.enabled = false;
            basicAudioController.enabled = false;
            powerups.enabled = false;
            customResolution.enabled = false;
            strafeManController.enabled = false;
            footstepManager.enabled = false;
            e3MusicController.enabled = false;
            statTracking.enabled = false;

            // Add the player's hitboxes to the health handler.
            foreach (BoltHitbox hb in hitboxBody.hitboxes)
                HealthHandler.AddToDictionary(hb.gameObject);
        }
    }

    /// <summary>
    /// Shot counter kept modulo 16. On the firing side it is the count last sent; on other peers it
    /// is the count last replayed.
    /// </summary>
    private int lastPrimaryFireCount;

    public void UpdateFiringInfo(int weaponID, Vector3 position, Quaternion orientation, float spread, int seed)
    {
        // Wraps after 15: 14 becomes 15, then 15 becomes 16 and is reset to 0, so the value always
        // fits 0–15.
        if (++lastPrimaryFireCount == 16)
            lastPrimaryFireCount = 0;

        state.LastFireInfo.PrimaryFireCount = lastPrimaryFireCount;
        state.LastFireInfo.WeaponID = weaponID;
        state.LastFireInfo.Position = position;
        state.LastFireInfo.Orientation = orientation;
        state.LastFireInfo.Spread = spread;
        state.LastFireInfo.Seed = seed;
    }

    private bool performTPDeath;

    private float currentDeathRot;
    /// <summary>
    /// Target pitch of the death tilt in degrees; currentDeathRot starts at 0.
    /// </summary>
    private float targetDeathRot = -90f;

    protected virtual void Update()
    {
        // Skip all if we are the owner
        if (this.entity.isOwner)
            return;

        // Check if we're flaggel for death
        if (state.Died && !performTPDeath)
            performTPDeath = true;

        // Nothing in this class clears performTPDeath, so a dead copy never returns to replaying
        // shots.
        if (performTPDeath)
        {// If we've been tagged for death do the death animation
            if (currentDeathRot != targetDeathRot)
            {
                // Moves 50 degrees per second toward -90, so a full tilt from 0 takes 1.8 s. The
                // clamp lands exactly on -90, which makes the inequality above false and ends the
                // animation.
                currentDeathRot = Mathf.Clamp(currentDeathRot - (Time.deltaTime * 50f), targetDeathRot, 0f);
                Transform tmp = this.transform.GetChild(0);
                Vector3 newEuler = tmp.eulerAngles;
                newEuler.x = currentDeathRot;
                tmp.eulerAngles = newEuler;
            }
        }
        else
        {// Else, handle projectile checking, and only that.
            // Any change counts as a new shot, and only the latest LastFireInfo is replayed.
            if (state.LastFireInfo.PrimaryFireCount != lastPrimaryFireCount)
            {
                var shooter = GetShooterForWeaponID(state.LastFireInfo.WeaponID);
                if (shooter != null)
                    shooter.ReplicateProjectile(
                        state.LastFireInfo.Position,
                        state.LastFireInfo.Orientation,
                        state.LastFireInfo.Spread,
                        state.LastFireInfo.Seed
                        );
                else
                    Debug.LogWarning("Don't have shooter for received weapon ID");

                // The received count is stored even when no shooter matched, so the warning
                // appears once per shot and not on every frame.
                lastPrimaryFireCount = state.LastFireInfo.PrimaryFireCount;
            }
        }
    }

    /// <summary>
    /// Returns the first child NetworkedShooter with this WeaponID, or null when none matches. The
    /// host callbacks also use it on the local player to look up projectile damage.
    /// </summary>
    public NetworkedShooter GetShooterForWeaponID(int weaponID)
    {
        for (int i = 0; i < shooters.Length; i++)
            if (shooters[i].WeaponID == weaponID)
                return shooters[i];

        return null;
    }

    /// <summary>
    /// Called locally
    /// </summary>
    protected void OnDeath()
    {
        // Runs on the owner through DiedCallbacks; once replicated, other peers' Update sees it
        // and starts the death tilt.
        state.Died = true;
    }

    public void PerformThirdPersonDeath()
    {
        // On non-owner copies the tilt starts on the next Update; on the owner, Update returns
        // early, so the flag has no visible effect there.
        performTPDeath = true;
    }
}
