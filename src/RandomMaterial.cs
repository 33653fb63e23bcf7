using UnityEngine;

/// <summary>
/// give object a weighted set of materials
/// </summary>
[RequireComponent(typeof(Renderer))]
[RequireComponent(typeof(WeightedRandom))]
public class RandomMaterial : MonoBehaviour
{
    void Start ()
    {
        // If the drawn object is not a Material, the cast gives null and null is assigned.
        GetComponent<Renderer>().material = GetComponent<WeightedRandom>().RandomObject(Random.value) as Material;
    }
}
