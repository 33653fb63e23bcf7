/*
 * Throws a burst of random gib prefabs from this object's position along its forward axis. Fire
 * runs once after Firetime seconds through Invoke, or, when a CinemaDirector cutscene exists, once
 * that cutscene's running time passes Firetime. With TimedElseWhere set, neither happens and
 * another caller must call Fire.
 */
using UnityEngine;

public class MeshGibBlaster : MonoBehaviour
{

    public float Firetime = 5;
    public float Radius = 1, count = 10;
    public float speed = 1, speedVariation = 2;
    public bool TimedElseWhere;
    protected WeightedRandom myRandom;
    public float RotationVariation;
    protected CinemaDirector.Cutscene cutscene;
    protected bool hasFired;
    public float dirVariation;
    // Use this for initialization
    void Start()
    {
        myRandom = GetComponent<WeightedRandom>();
        cutscene = FindObjectOfType<CinemaDirector.Cutscene>();
        if (TimedElseWhere)
            return;
        if (cutscene == null)
        {
            Invoke("Fire", Firetime);
        }
    }

    // Update is called once per frame
    void Update()
    {
        if (cutscene != null)
        {
            if (TimedElseWhere)
                return;
            // hasFired limits the cutscene path to a single Fire.
            if (!hasFired && Firetime < cutscene.RunningTime)
            {
                Fire();
                hasFired = true;
            }
        }
    }
    public void Fire()
    {
        // Doubling and then halving Radius and speedVariation turns them into half-widths: each
        // gib lands within ±Radius on the right and up axes, and with speed 1 and variation 2 its
        // speed falls between -1 and 3.
        Radius *= 2;
        speedVariation *= 2;
        for (int i = 0; i < count; i++)                                       //make it so the parts spin in each axis.
        {
            GameObject gib = (GameObject)Instantiate(myRandom.QuickRandom<GameObject>(),
                 transform.position + transform.right * (UnityEngine.Random.value * Radius - Radius / 2) + transform.up * (UnityEngine.Random.value * Radius - Radius / 2),
                Quaternion.LookRotation(transform.forward) * Quaternion.Euler(dirVariation * UnityEngine.Random.value, dirVariation * UnityEngine.Random.value, dirVariation * UnityEngine.Random.value));
            Rigidbody rg = gib.GetComponentInChildren<Rigidbody>();
            ParticleSystem particle = gib.GetComponentInChildren<ParticleSystem>();
            if (particle != null)
            {
                // Only the first particle system found on or under each gib is destroyed.
                Destroy(particle);
            }
            if (rg != null)
            {
                rg.velocity = gib.transform.forward * (speed + speedVariation * UnityEngine.Random.value - speedVariation / 2);

                rg.angularVelocity = UnityEngine.Random.insideUnitSphere * RotationVariation;

            }
        }
        Radius /= 2;
        speedVariation /= 2;

    }
}
