/*
 * While start is true, scrolls the renderer's main texture vertically by one texture unit per
 * second.
 */
using UnityEngine;

public class JumbleStars : MonoBehaviour {
    Renderer r;
    public bool start = false;
    float l = 3;
    float u = 3;
    void Start () {
        r = gameObject.GetComponent<Renderer>();
    }

	void Update () {
        if (start) {
            Vector2 offset = r.material.GetTextureOffset("_MainTex");
            offset.y = offset.y + 1 * Time.deltaTime;
            r.material.SetTextureOffset("_MainTex", offset);
        }
    }
}
