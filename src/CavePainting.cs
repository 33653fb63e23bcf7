/*
 * Picks one of Textures at random for the renderer's material at start.
 */
using UnityEngine;

public class CavePainting : MonoBehaviour {
    public Texture2D[] Textures;

    void Start() {
        GetComponent<Renderer>().material.mainTexture = Textures[UnityEngine.Random.Range(0, Textures.Length)];
    }
}
