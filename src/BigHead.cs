/*
 * Sets the parent's scale to 2 each late update when the run mod allows, and removes itself once
 * the parent's x scale drops below 0.2.
 */
using UnityEngine;

public class BigHead : MonoBehaviour {
    public bool Contingent;

    void LateUpdate()
    {
        if (this.Contingent && LevelGenManager.CurrentMod != LevelGenManager.RunMod.BigHead)
            return;
        if (this.transform.parent.localScale.x < 0.2f)
            Destroy(this);
        else
            this.transform.parent.localScale = Vector3.one * 2f;
    }
}
