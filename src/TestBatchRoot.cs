/*
 * Pressing F3 runs StaticBatchingUtility.Combine on every LevelNode1 object in the scene, batching
 * its static child meshes at runtime.
 */
using UnityEngine;

public class TestBatchRoot : MonoBehaviour
{
    public bool Batch;

    void Start()
    {
        
    }

    void Update()
    {
        if(Input.GetKeyDown(KeyCode.F3))
        {
            LevelNode1[] lns = FindObjectsOfType<LevelNode1>();
            foreach(LevelNode1 ln in lns)
            {
                StaticBatchingUtility.Combine(ln.gameObject);
            }
        }
    }
}
