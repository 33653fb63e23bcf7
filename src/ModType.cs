/*
 * Inspector data for one mod button: the mod it toggles, its unlock state, text keys, cost and
 * optional literal text.
 */
using UnityEngine;

public class ModType : MonoBehaviour
{
    public LevelGenManager.RunMod Mod;
    public bool Unlocked;
    public string Title;
    public string Description;
    public int cost = 1;

    public string OverrideTitle = string.Empty;
    public string OverrideDescription = string.Empty;
}
