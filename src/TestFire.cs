/*
 * Spawns Projectile one unit above this object every fireSpeed seconds, in a coroutine that loops
 * until the object is disabled or destroyed.
 */
using UnityEngine;
using System.Collections;

public class TestFire : MonoBehaviour
{
    public GameObject Projectile;
    public float fireSpeed = .1f;

    void Start ()
    {
        StartCoroutine(Fire());
    }
	
    IEnumerator Fire()
    {
        while(true)
        {
            yield return new WaitForSeconds(fireSpeed);
            vp_Utility.Instantiate(Projectile, transform.position + Vector3.up, Quaternion.identity);
        }
    }
}
