/*
 * Scrolls the renderer's main texture offset by XScrollSpeed and YScrollSpeed UV units per second,
 * paused while the renderer is disabled.
 */
using UnityEngine;

public class TextureScrolling : MonoBehaviour
{

    public float XScrollSpeed;
    public float YScrollSpeed;

    protected Renderer rend;

    // Use this for initialization.
    void Start()
    {
        rend = GetComponent<Renderer>();
    }

    // Update is called once per frame.
    void Update()
    {
        if (!rend.enabled)
            return;

        // Reading rend.material gives this renderer its own material instance, so other objects
        // that share the material don't scroll.
        Vector2 offset = rend.material.mainTextureOffset;
        offset.x += XScrollSpeed * Time.deltaTime;
        offset.y += YScrollSpeed * Time.deltaTime;

        rend.material.mainTextureOffset = offset;
    }
}
