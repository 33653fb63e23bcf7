/*
 * Each frame, with roughly a 1% chance, toggles this object's particle emission on or off, so
 * dripping starts and stops at random.
 */
using UnityEngine;

public class DripRandomizer : MonoBehaviour
{
    void Update()
    {
        if (Random.value > .99)
        {
            if (GetComponent<ParticleSystem>().enableEmission)
            {
                GetComponent<ParticleSystem>().enableEmission = false;
            }
            else
            {
                GetComponent<ParticleSystem>().enableEmission = true; 
            }
        }
    }
}
