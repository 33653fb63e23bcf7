using UnityEngine;

/// <summary>
/// Finds the player's event handler at start. Points shows a fixed value with a leading zero,
/// "0420".
/// </summary>
public class LuftHUDController : MonoBehaviour {

    private GUIText Ammo;
    private GUIText Health;
    private GUIText Lives;
    private GUIText Points;
    private vp_FPPlayerEventHandler luftPlayer;
    private vp_SimpleInventory inventory;

    // Use this for initialization
    void Start () {
        luftPlayer = GameObject.Find("LuftMan").GetComponentInChildren<vp_FPPlayerEventHandler>();
        // The score readout is the child GUIText named "Points".
        foreach (GUIText text in GetComponentsInChildren<GUIText>(true)) {
            if (text.name == "Points") Points = text;
        }
    }
	
	// Update is called once per frame
	void Update () {
        int points = 420;
        if (Points != null) Points.text = "0" + points.ToString();
	}
}
