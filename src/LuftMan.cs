/*
 * Runs the Luftenstein player object. It moves itself into that scene and registers with its
 * player event handler while enabled. Each frame, it keeps the cursor locked and hidden, blocks
 * pausing and spreads audio aggro around itself. Pressing Interact looks for a ScriptedMovement
 * ahead of or below the player and plays it.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class LuftMan : MonoBehaviour
{
    public static GameObject TheLuftMan;
    private vp_FPPlayerEventHandler m_player = null;

    void Awake()
    {
        // The static reference is how LuftBillBoard reaches this object's camera.
        TheLuftMan = gameObject;
        m_player = GetComponent<vp_FPPlayerEventHandler>();
        SceneManager.MoveGameObjectToScene(this.gameObject, SceneManager.GetSceneByName("Luftenstein"));
    }
    void OnEnable()
    {
        if (m_player != null)
            m_player.Register(this);
    }
    void OnDisable()
    {
        // Pausing is blocked on every Update, so it is handed back only here, when the object is
        // disabled.
        StrafeMan_Controller.playerComponent.AllowPause = true;
        if (m_player != null)
            m_player.Unregister(this);
    }


	// Update is called once per frame
	void Update () {
        StrafeMan_Controller.playerComponent.AllowPause = false;

        StrafeMan_Controller.playerComponent.myInput.ForceCursor = false;
        Cursor.lockState = CursorLockMode.Locked; // Lock
        Cursor.visible = false;
        Strafe_Utils.applyAudioAggro(transform.position, 10, 12, null, "Player");

        DoLiftChecks();
	}

    protected void DoLiftChecks()
    {
        if(Input.GetButtonDown("Interact"))
        {
            // Both casts start one unit above the object's position, reach 2.5 units and skip the
            // player layer; the second cast reuses this ray pointed straight down.
            Ray poss = new Ray(transform.position + Vector3.up, transform.forward);
            RaycastHit hit;

            if(Physics.Raycast(poss, out hit, 2.5f, Strafe_Utils.AllLayersExcept(LayerNumber.Player)))
            {
                ScriptedMovement scriptedMovement = hit.collider.GetComponent<ScriptedMovement>();
                if (scriptedMovement != null)
                {
                    // A movement flagged requireSpecialScripting ends the whole check, so the
                    // downward cast is skipped as well.
                    if(scriptedMovement.requireSpecialScripting)
                        return;

                    scriptedMovement.play();
                }
            }

            poss.direction = Vector3.down;

            if(Physics.Raycast(poss, out hit, 2.5f, Strafe_Utils.AllLayersExcept(LayerNumber.Player)))
            {
                ScriptedMovement scriptedMovement = hit.collider.GetComponent<ScriptedMovement>();
                if (scriptedMovement != null)
                {
                    if(scriptedMovement.requireSpecialScripting)
                        return;
                    
                    scriptedMovement.play();
                }
            }
        }
    }
    /// <summary>
    /// Both stat values report zero.
    /// </summary>
    int OnValue_AccuracyStat
    {
        get
        {
            return 0;
        }
    }
    int OnValue_FireRateStat
    {
        get
        {
            return 0;
        }
    }
}
