/*
 * Edit-mode inspector tool for a set of FloodFillCube cells. The Clear toggle destroys spawned
 * cubes and drops the set. ShowCubes puts a cubeGO instance at each cell position. While DrawGiz
 * is on, gizmos draw each cell as a cube Size units wide. Each toggle switches itself off after
 * one Update, so one inspector click does one action.
 */
using UnityEngine;
using System.Collections.Generic;
using static BFS;

[ExecuteInEditMode]
public class TestVoxelSet : MonoBehaviour {

    public bool b;
    public bool Clear;
    public bool DrawGiz;
    public Color gizColor;
    public float Size = 1.0f;
    public bool ShowCubes;
    public GameObject cubeGO;

    List<GameObject> cubes;
    HashSet<FloodFillCube> set;

	void Update () {
        if(Clear)
        {
            // cubes stays null until ShowCubes has run, so this guard skips the destroy loop
            // before then.
            if(cubes != null)
            {
                foreach(var c in cubes)
                {
                    // DestroyImmediate is needed because the component also runs in edit mode,
                    // where Destroy can't be used.
                    DestroyImmediate(c);
                }
            }

            Clear = false;

            set = null;
        }

        if(b)
        {
            b = false;
        }
        
        if(ShowCubes)
        {
            ShowCubes = false;
            // With no set, the flag is still cleared, so the request is dropped and not retried.
            if(set == null)
                return;

            // A new list replaces the old one, and cubes from earlier runs stay in the scene until
            // Clear.
            cubes = new List<GameObject>();
            foreach(var c in set)
            {
                GameObject go = Instantiate(cubeGO, c.asVector3(), Quaternion.identity) as GameObject;
                cubes.Add(go);
            }
        }
	}

    void OnDrawGizmos()
    {
        if (set == null)
            return;
        if (!DrawGiz)
            return;

        Gizmos.color = gizColor;
        foreach(var c in set)
        {
            Gizmos.DrawCube(c.asVector3(), Vector3.one * Size);
        }
    }

}
