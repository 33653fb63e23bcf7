/*
 * Runs an on-screen GUIText that survives level generation through the whitelist. The toggle key
 * shows or hides it, and it can mirror the player's room name in upper case. When DestroysItself
 * is set, it removes itself once DoesMenuExist is missing or inactive.
 */
using UnityEngine;

public class PrealphaTextController : MonoBehaviour {

    public KeyCode toggleKey = KeyCode.F3;
    private GUIText gui;
    public bool forRoomText = false;

    public bool DestroysItself = false;
    public GameObject DoesMenuExist;

	// Use this for initialization
	void Start () {
        LevelGenManager.AddToWhiteList(gameObject);
        gui = GetComponent<GUIText>();
	}
	
	// Update is called once per frame
	void Update () {

        // && binds tighter than ||, so both halves require DestroysItself; a null menu destroys
        // the object before its active state is read.
        if (DestroysItself && DoesMenuExist == null || DestroysItself && !DoesMenuExist.activeInHierarchy)
        {
            Destroy(gameObject);
        }

        if (Input.GetKeyDown(toggleKey))
        {
            gui.enabled = !gui.enabled;
        }
        if (forRoomText)
        {
            gui.text = StrafeMan_Controller.playerComponent.roomName.ToUpper(); //Room Text.
        }
	}
}
