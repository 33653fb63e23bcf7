using UnityEngine;

/// <summary>
/// Holds a reference to the merchant entrance and has no behaviour of its own.
/// </summary>
public class MerchantUnlock : MonoBehaviour
{

    public MerchantEntrance MerchantDoor;
    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }
}
