/*
 * Unparents this object when the level manager raises OnStartUnload, holding the subscription only
 * while enabled. Nothing subscribes if no manager exists at enable time.
 */
using UnityEngine;

public class DetachOnUnload : MonoBehaviour {
    private void OnEnable()
    {
        if (LevelGenManager.TheLevelGenManager != null)
        {
            LevelGenManager.TheLevelGenManager.OnStartUnload += Unchild;
        }
    }
    private void OnDisable()
    {
        if (LevelGenManager.TheLevelGenManager != null)
        {
            LevelGenManager.TheLevelGenManager.OnStartUnload -= Unchild;
        }
    }
    void Unchild()
    {
        transform.parent = null;
    }
}
