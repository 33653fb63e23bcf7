/*
 * Turns the integer h into a texture offset and a position shift for this mesh, recomputing only
 * in LateUpdate frames where h differs from the last value applied.
 */
using UnityEngine;

public class HealthScaler : MonoBehaviour {

    public int h;
    public float baseoffSet;
    public float leftSideOffset;

    public float scaler = -.116f;

    public int HForceOff = -1;


    public float multiplier = 1;

    private Material m;

    protected MeshRenderer myRenderer;

    /// <summary>
    /// Starts at -99 so the first LateUpdate applies h, unless h is itself -99.
    /// </summary>
    protected float lastH = -99;

    public bool YoffSetInstead = false;

    private Vector3 startPos;

    void Start()
    {
        myRenderer = this.gameObject.GetComponent<MeshRenderer>();
        m = myRenderer.material;
        startPos = this.gameObject.transform.localPosition;
    }

	// Update is called once per frame
	void LateUpdate () 
    {
        if(lastH == h)
        {
            return;
        }
        

            // With scaler -0.116, baseoffSet 0 and h 3, the offset is -0.348 along x, or along y
            // when YoffSetInstead is set.
            Vector2 offSet = new Vector2(scaler * (h) + baseoffSet, 0.0f);
            if (YoffSetInstead)
                offSet = new Vector2(0, scaler * (h) + baseoffSet);


            Vector3 newPos = new Vector3(startPos.x + scaler * (h * multiplier) + leftSideOffset, startPos.y, startPos.z);
            if (YoffSetInstead)
                newPos = new Vector3(startPos.x, startPos.y, startPos.z + scaler * (h) + leftSideOffset);
            

            m.SetTextureOffset("_MainTex", offSet);

            if (h == HForceOff)
                myRenderer.enabled = false;
            else
                myRenderer.enabled = true;
            this.transform.localPosition = newPos;

        lastH = h;

	}
}
