/*
 * Each left click spawns a chunk one unit ahead of this transform with its rotation; a ForceIndex
 * of -1 picks the chunk at random.
 */
using UnityEngine;

public class TestChunks : MonoBehaviour
{
    public Transform[] Chunks;
    public int ForceIndex = -1;

    void Update()
    {
        if (Input.GetMouseButtonDown(0))
        {
            Vector3 Loc = transform.position + transform.forward;
            Instantiate(Chunks[(ForceIndex==-1) ? Random.Range(0,Chunks.Length) : ForceIndex], Loc, transform.rotation);    
        }
    }
}
