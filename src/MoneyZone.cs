/*
 * getMoney is true from a MoneyZone's Start until its destruction, and submit checks it.
 */
using UnityEngine;

public class MoneyZone : MonoBehaviour
{
    public static bool getMoney = false;
	// Use this for initialization
	void Start () {
        getMoney = true;
	}

    private void OnDestroy()
    {
        getMoney = false;
    }
}
