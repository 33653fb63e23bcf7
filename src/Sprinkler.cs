/*
 * Switches a particle system's emission on or off and mirrors the state in a static flag shared by
 * every Sprinkler.
 */
using UnityEngine;

public class Sprinkler : MonoBehaviour
{

    public ParticleSystem WaterPartciles;
    public static bool On = false;

    protected LevelNode1 myLevelNode;
    public void Start()
    {
        myLevelNode = transform.root.GetComponent<LevelNode1>();
    }

    public void Activate()
    {
        // Under a root LevelNode1 only class C nodes may switch on; without one it always does.
        if (myLevelNode != null)
        {
            if (myLevelNode.nodeClass != LevelNode1.NodeClass.C)
                return;
        }
        var emission = WaterPartciles.emission;
        emission.enabled = true;
        On = true;
    }
    public void Deactivate()
    {
        var emission = WaterPartciles.emission;
        emission.enabled = false;
        On = false;
    }
}
