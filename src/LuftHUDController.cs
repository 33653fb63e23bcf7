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
    }
	
	// Update is called once per frame
	void Update () {
        int points = 420;
        Points.text = "0" + points.ToString();
	}
}
