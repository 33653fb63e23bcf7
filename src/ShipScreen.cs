/*
 * On enable, each ship part gets its blue material. Update keeps calling Init until manager is
 * set, which happens on the first call because Init adds a LevelGenManager if none exists. Init
 * turns the first zoneLevel-1 parts red and adds pkBlink to the part at index zoneLevel-1.
 */
using UnityEngine;

public class ShipScreen : MonoBehaviour {
    public Renderer[] ShipParts;
    public Material[] MatsBlue;
    public Material[] MatsRed;

    protected LevelGenManager manager;

    void OnEnable()
    {
        for(int i = 0; i < ShipParts.Length && i < MatsBlue.Length; i++)
        {
            ShipParts[i].material = MatsBlue[i];
        }
    }

    void Update()
    {
        if(manager == null)
        {
            Init();
        }
    }

    void Init()
    {
        manager = LevelGenManager.TheLevelGenManager;

        if(manager == null)
        {
            manager = gameObject.AddComponent<LevelGenManager>();
        }

        // With zoneLevel 3, parts 0 and 1 go red and part 2 gets pkBlink.
        for (int i = 0; i < LevelGenManager.zoneLevel - 1 && i < MatsRed.Length; i++)
        {
            ShipParts[i].material = MatsRed[i];
        }

        ShipParts[LevelGenManager.zoneLevel-1].gameObject.AddComponent<pkBlink>();
    }
}
