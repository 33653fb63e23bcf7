/*
 * Keeps a single static instance that shows keycard and fuse icons. Static methods write through
 * that instance, so they need Start to have run first.
 */
using UnityEngine;

public class KeyCardIcons : MonoBehaviour {
    public GameObject[] Keycards;
    public GameObject[] Fuses;

    protected static int _fuseCount = 0;
    public static KeyCardIcons instance = null;
    public static int FuseCount {
        get {
            return _fuseCount;
        }
        // Setting the count updates the icons at once through instance, which must already exist.
        set {
            _fuseCount = value;
            instance.SetFuseCount(_fuseCount);
        }
    }
    public static bool caveGenerator = false;

	// Use this for initialization
	public void Start () {
        // Only the first instance is registered and resets the fuse count and cave flag; later
        // instances leave the static state alone.
        if (instance == null)
        {
            instance = this;
            FuseCount = 0;
            KeyCardIcons.caveGenerator = false;
        }
	}
	public static void TurnOnKeycard(int i)
    {
        instance.Keycards[i].gameObject.SetActive(true);
    }
    public static void TurnOffKeycards()
    {
        for(int i = 0; i < instance.Keycards.Length; i++)
        {
            instance.Keycards[i].SetActive(false);
        }
    }
    /// <summary>
    /// Turns on the first fuses icons and turns off the rest; for example, 2 with four icons shows
    /// indices 0 and 1.
    /// </summary>
    protected void SetFuseCount(int fuses)
    {
        for (int i = 0; i < Fuses.Length;i++)
        {
            if (i < fuses)
            {
                Fuses[i].SetActive(true);
            }
            else
            {
                Fuses[i].SetActive(false);
            }
        }
    }
}
