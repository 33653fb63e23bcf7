/*
 * Ends the Luftenstein minigame. Pressing Interact while the main camera looks at this object's
 * collider within activateDistance calls WIN, and LOSE is the public failure counterpart. Both
 * move the player far out of the level, disable the DisabledOnEnd objects, reveal a result sprite
 * and play a sound that follows the camera. Both also schedule exitLuft four seconds later, which
 * unloads the scene, returns control to the outer player and unfreezes enemies, granting rewards
 * only on a win.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.SceneManagement;

public class LuftExit : MonoBehaviour {

    private Ray ray;
    private RaycastHit hit;
    private Camera playerCam;
    public AudioSource topOpen;
    public float activateDistance = 1.5f;
    public bool losing = false;
    public bool winning = false;
    private float prevHubVolume;
    private AudioSource hubMusic;
    private List<GameObject> rootGOs;
    public GameObject HudToDestroyOnExit;
    public AudioClip winSound;
    public AudioClip loseSound;
    public AudioMixerGroup mixer;
    public GameObject[] DisabledOnEnd;

    private void Start()
    {
    }

    void Update()
    {
        // Refreshed every frame, and WIN and LOSE read this field, so an Update must have run
        // before either is called.
        playerCam = Camera.main;
                                                // if I press E
        if (Input.GetButtonDown("Interact"))
        {
            ray = new Ray(playerCam.transform.position, playerCam.transform.forward);

            if (Physics.Raycast(ray, out hit, activateDistance))
            {
                // Only this object's own collider counts; any collider closer along the ray blocks
                // the interaction.
                if (hit.collider == gameObject.GetComponent<Collider>())
                {
                    WIN();
                }
            }
        }
    }

    public void exitLuft()
    {
        Destroy(FindObjectOfType<Arcade>());
        SceneManager.UnloadScene("Luftenstein");
        StrafeMan_Controller.playerComponent.ReEnablePlayerFromSecret(false);
        if (winning)
        {
            // Rewards apply only on the winning path, and this needs an ArcadeSafeOpen to exist in
            // a loaded scene.
            FindObjectOfType<ArcadeSafeOpen>().OpenSafe();
            AchievementManager.UnlockAchievement(AchievementManager.AchievementId.FEAR_OF_FLYING);
            STRAFESave.GetCachedSave().luftCompleted = true;
        }
        Enemy_Controller.UnFreeze();
    }

    public void WIN()
    {
        // Stops repeated Interact presses from restarting the sequence and scheduling a second
        // exitLuft.
        if (winning)
        {
            return;
        }
        winning = true;
        // Moving the root of the camera's hierarchy to (-1000, -1000, -1000) takes the player out
        // of the playable area while the result plays.
        playerCam.transform.root.transform.position = new Vector3(-1000f, -1000f, -1000f);
        Invoke("exitLuft", 4.0f);

        GameObject luftWin = GameObject.Find("LuftSuccess");
        // SceneManager.MoveGameObjectToScene accepts only root objects, so the sprite is
        // unparented first.
        luftWin.transform.parent = null;
        SceneManager.MoveGameObjectToScene(luftWin, SceneManager.GetSceneByName("Luftenstein"));

        for (int i = 0; i < DisabledOnEnd.Length; i++)
        {
            DisabledOnEnd[i].SetActive(false);
        }

        luftWin.GetComponent<SpriteRenderer>().enabled = true;
        luftWin.GetComponent<SpriteAnimator>().enabled = true;
        AudioSource a = Strafe_Utils.PlayAudioAt(winSound, playerCam.transform.position, 1.0f, 6f, 0f, mixer);
        // Parenting the sound to the camera at local zero keeps it at the listener for its whole
        // length.
        a.gameObject.transform.parent = playerCam.transform;
        a.gameObject.transform.localPosition = Vector3.zero;
    }

    public void LOSE()
    {
        if (losing)
        {
            return;
        }
        losing = true;
        playerCam.transform.root.transform.position = new Vector3(-1000f, -1000f, -1000f);
        Invoke("exitLuft", 4.0f);

        GameObject luftWin = GameObject.Find("LuftFailure");
        AudioSource a = Strafe_Utils.PlayAudioAt(loseSound, playerCam.transform.position, 1.0f, 6f, 0f, mixer);
        for (int i = 0; i < DisabledOnEnd.Length; i++)
        {
            DisabledOnEnd[i].SetActive(false);
        }
        luftWin.GetComponent<SpriteRenderer>().enabled = true;
        luftWin.GetComponent<SpriteAnimator>().enabled = true;
        // Must come before the scene move below, which rejects objects that still have a parent.
        luftWin.transform.parent = null;

        SceneManager.MoveGameObjectToScene(luftWin, SceneManager.GetSceneByName("Luftenstein"));
        a.gameObject.transform.parent = playerCam.transform;
        a.gameObject.transform.localPosition = Vector3.zero;
    }
}
