using UnityEngine;

public class ManualSpawnSection : MonoBehaviour
{
    // Use this for initialization
    void Start()
    {
        // The component exists only as a marker and removes its own GameObject as soon as play
        // starts.
        Destroy(gameObject);
    }
}
