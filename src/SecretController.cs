using UnityEngine;

/// <summary>
/// Holds a HealthHandler reference and has no behaviour of its own.
/// </summary>
public class SecretController : MonoBehaviour
{
    public HealthHandler hH;

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
    }
}
