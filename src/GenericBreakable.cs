/*
 * Breaks an object when its HealthHandler reports death. It fires DeathEvent, replaces itself with
 * a weighted-random broken prefab placed at PosOffset and RotOffset, and calls Exploder.Explode
 * when UseExplosion is set.
 */
using UnityEngine;
using UnityEngine.Events;

[RequireComponent(typeof(HealthHandler))]
[RequireComponent(typeof(WeightedRandom))]
[RequireComponent(typeof(Exploder))]
public class GenericBreakable : MonoBehaviour
{
    protected HealthHandler myHealth;
    protected WeightedRandom myWeightedRand;
    protected Exploder myExploder;
    public Vector3 PosOffset;   // The position offset in "myBroken"
    public Quaternion RotOffset;    // here as well.
    public bool UseExplosion;
    public bool AutoSetUp;
    public GameObject exampleBreakable; // example of a broken version of this object. If we're told to, set it up.
    public UnityEvent DeathEvent;
    protected virtual void Start()
    {
        if (Application.isPlaying)
        {
            myHealth = GetComponent<HealthHandler>();
            // Healing is turned off and Die is subscribed here, so Start must run before the
            // object can break.
            myHealth.canheal = false;
            myHealth.DiedCallbacks += Die;

            myWeightedRand = GetComponent<WeightedRandom>();

            myExploder = GetComponent<Exploder>();
        }
    }

    protected virtual void Die()
    {
        if (DeathEvent != null)
            DeathEvent.Invoke();
        // Destroy is deferred to the end of the frame, so the transform is still usable for
        // placing the shrapnel below.
        Destroy(this.gameObject);
        GameObject brokenObj = myWeightedRand.QuickRandom<GameObject>();
        GameObject shrapnel = Instantiate(brokenObj);
        // Parenting briefly applies the offsets in this object's local space; unparenting then
        // keeps the resulting world pose.
        shrapnel.transform.parent = transform;
        shrapnel.transform.localPosition = PosOffset;
        shrapnel.transform.localRotation = RotOffset;
        shrapnel.transform.parent = null;
        // A root mirrored with x scale -1 mirrors the shrapnel the same way.
        if (transform.root.localScale.x == -1f)
        {
            shrapnel.transform.localScale = Vector3.Scale(shrapnel.transform.localScale, new Vector3(-1f, 1f, 1f));   //LAZYLAZY FLIP
        }

        if (UseExplosion)
        {
            myExploder.Explode();
        }
    }
}
