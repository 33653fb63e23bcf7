using SharpNeat.Utility;
using System.Collections;
using UnityEngine;

/// <summary>
/// Holds an enemy as a disabled child, or instantiates a prefab, and releases it when TurnOn is
/// called.
/// </summary>
public class SectrSpawner : MonoBehaviour
{
    public int Distance;
    public bool RequireVisibility;
    public bool requireDistance;
    public bool Armed;
    public GameObject ToSpawn;
    public bool gluttonsendtypeover;

    [HideInInspector]
    public GameObject toControl;
    
	// Use SECTR culling camera instead of main camera
	protected static SECTR_CullingCamera	cam;

    // Do not destroy this spawner TIL its parent gets spawned and activated
    public bool InProtectedBranch = false;
    public GameObject ReSpawnable = null;

    /// <summary>
    /// The Same Random State Between levels.  This ensures that the random spawns maintain between deaths
    /// </summary>
    public FastRandom RandomState;

    /// <summary>
    /// EnableInsteadOfInstantiate:  due to turduhcity of monster AI, we are enabling rather than instantiating - so child state must
    /// reflect parent state
    /// 
    /// These Enemies must be reset to their enabled state on the enter start position of the room
    /// </summary>
    public bool EnableInsteadOfInstantiate = true;

    /// <summary>
    /// ShouldLockAndLoad applies to "Lock and Load" for the ObjectiveManager.  Should only spawn the objectiveManager spawnables.
    /// </summary>
    public bool ShouldLockAndLoad = false;

    /// <summary>
    /// ManualLockAndLoad bool prevents triggering the spawner when in Lock and Load mode. Instead, it queues the enemy to spawn automatically when Lock and Load is run at level generation. 
    /// If the dual wield door is locked, or if other types of closed doors are triggered when locked, then this bool prevents those closed doors from spawning an enemy. 
    /// Instead, the queued enemy spawns at level generation when the level objectives are Locked and Loaded.
    /// </summary>
    public bool ManualLockAndLoad;
    protected bool firstLock = false;

    protected void OnEnable()
	{
		if( cam == null ) {
			// One culling camera is shared by every spawner through a static field.
			cam = FindObjectOfType<SECTR_CullingCamera>();
		}
	}

    public void ControlGO(GameObject GO)
    {
        transform.position = GO.transform.position;
        GO.transform.parent = transform;
    }

    public void Arm()
    {
        if (EnableInsteadOfInstantiate)
        {
            if(this.toControl == null)
            {
                // With nothing to control, the spawner removes itself instead of arming.
                Destroy(this.gameObject);
                return;
            }

            transform.position = toControl.transform.position;
            Armed = true;
            toControl.transform.parent = transform;
            // The controlled enemy becomes child 0 and stays disabled until TurnOn.
            transform.GetChild(0).gameObject.SetActive(false);
        }
    }

    public virtual void TurnOn( )
    {
        // In Lock and Load mode, a spawner not marked for it waits for the manual flag instead of
        // spawning; firstLock ensures only one waiting coroutine.
        if ( LevelGenManager.CurrentMod == LevelGenManager.RunMod.LockAndLoad &&
             ShouldLockAndLoad == false ) {
            if ( !firstLock ) {
                StartCoroutine( WaitForSpawn() );
            }
            firstLock = true;
            return;
        }

        if (!Armed)
            return;
        //the spawnee is a child of the spawner.
        Armed = false;

        if( EnableInsteadOfInstantiate ) {
            Transform child = transform.GetChild(0);
            // Unparenting happens just before activation so the enemy no longer follows the
            // spawner.
            child.parent = null; //late as possible to prevent SECTR assertion during disabling
            child.gameObject.SetActive(true);
        }
        else {
            var g = (GameObject)Instantiate(ToSpawn, transform.position, transform.rotation);

            Enemy_Controller spawnerEnemyController = g.GetComponent<Enemy_Controller>();
            Enemy_Controller thisEnemyController = GetComponent<Enemy_Controller>();
            // The instantiated enemy takes its scrap and credit amounts from the spawner's own
            // Enemy_Controller.
            spawnerEnemyController.scrapAmount = thisEnemyController.scrapAmount;
            spawnerEnemyController.creditsAmount = thisEnemyController.creditsAmount;
        }

        // The spawner disables itself, so it fires only once until it is re-armed.
        gameObject.SetActive(false);
    }

    IEnumerator WaitForSpawn() {
        yield return new WaitWhile( () => ManualLockAndLoad == false );
        // Marking this spawner for Lock and Load lets the second TurnOn call get past the mode
        // check and spawn.
        ShouldLockAndLoad = true;
        TurnOn();
    }
} // class SectrSpawner
