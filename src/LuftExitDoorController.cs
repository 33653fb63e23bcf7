/*
 * Exit door whose child dots show how many pilots remain, using the static counter that
 * LuftPilot_Controller raises in OnEnable and lowers in OnDisable. When the count is zero,
 * pressing Interact while looking at the door within 2.5 units plays its ScriptedMovement.
 */
using UnityEngine;
using System.Collections.Generic;

public class LuftExitDoorController : MonoBehaviour {

    private List<GameObject> soldiers = new List<GameObject>();
    private List<SpriteRenderer> dots = new List<SpriteRenderer>();

    /// <summary>
    /// Static, changed by every pilot's OnEnable and OnDisable; reset to zero before the first
    /// scene loads.
    /// </summary>
    public static int currentSolCount = 0;

    [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.BeforeSceneLoad)]
    private static void ResetSolCount()
    {
        currentSolCount = 0;
    }

	// Use this for initialization
	void Start () {
        // GetComponentsInChildren skips inactive objects and includes a renderer on this object
        // itself, so every dot must be active when Start runs.
        dots = new List<SpriteRenderer>(gameObject.GetComponentsInChildren<SpriteRenderer>());
    }
	
	// Update is called once per frame
	void Update () {
        foreach (SpriteRenderer dot in dots)
        {
            dot.gameObject.SetActive(false);
        }
        // Example: 3 enabled pilots light dots 0 to 6; with more than 10 pilots the loop lights
        // none.
        int spritesOn = (10 - currentSolCount);
        for (int i = 0; i < spritesOn; i++)
        {
            if (!dots[i].gameObject.activeSelf)
            {
                dots[i].gameObject.SetActive(true);
            }
        }
        // The door responds only once no pilot is enabled.
        if (Input.GetButtonDown("Interact") && currentSolCount == 0)
        {
            Ray ray = new Ray();
            RaycastHit hit = new RaycastHit();
            Camera playerCam = Camera.main;
            float rayDist = 2.5f;

            ray = new Ray(playerCam.transform.position, playerCam.transform.forward);

            if (Physics.Raycast(ray, out hit, rayDist))
            {
                if (hit.collider == gameObject.GetComponent<Collider>())
                {
                    gameObject.GetComponent<ScriptedMovement>().play();
                }
            }
        }
	}
}
