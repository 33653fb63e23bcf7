/*
 * Enemy add-on that, once audio-aggroed, counts toward KillTimer and explodes if that runs out
 * before it finds a wall. A short forward raycast that hits a BloodBagWall-tagged collider instead
 * sets the tree's WallHit flag, spawns digging particles and starts digging. While digging it
 * faces into the wall and pushes its first child forward and down by a growing step, destroying
 * itself once the wall collider is gone or disabled, or the step passes 2.
 */
using BehaviorDesigner.Runtime;
using UnityEngine;

public class BloodBagWallHit : MonoBehaviour
{
    public GameObject DiggingParticles;
    protected Vector3 Normal = Vector3.zero;

    BehaviorTree tree;

    public float KillTimer = 15;

    protected float totalForwardAdded = 0;

    protected Collider hitCol;

    protected bool hadHit = false;
    protected float _Timer = 0;

    protected Enemy_Controller ec;
    // Use this for initialization
    void Start()
    {
        tree = GetComponent<BehaviorTree>();
        ec = GetComponent<Enemy_Controller>();
    }

    // Update is called once per frame
    void LateUpdate()
    {
        if (ec.HasBeenAudioAggrod)
        {
            _Timer += Time.deltaTime;
        }
        if (hitCol == null)
        {
            if (_Timer > KillTimer)
            {
                GetComponent<Exploder>().Explode();
            }
            RaycastHit Hit;
            // Cast from 0.1 units above the pivot, reaching 0.7 units ahead.
            if (Physics.Raycast(transform.position + Vector3.up * 0.1f, transform.forward, out Hit, 0.7f))
            {
                if (Hit.collider.tag == "BloodBagWall")
                {
                    hadHit = true;
                    hitCol = Hit.collider;
                    Normal = -Hit.normal;
                    tree.SetVariable("WallHit", (SharedBool)true);
                    Instantiate(DiggingParticles, Hit.point, Quaternion.LookRotation(Hit.normal));
                }

            }
        }

        if (hadHit)
        {
            transform.rotation = Quaternion.LookRotation(Normal);
            // The step grows every frame, so the child speeds up; reaching 2 takes about 6.7 s of
            // digging.
            totalForwardAdded += (Time.deltaTime * 0.3f);
            transform.GetChild(0).transform.position += transform.forward * totalForwardAdded;
            transform.GetChild(0).transform.position += -transform.up * totalForwardAdded * 0.2f;

            if (hitCol == null || hitCol.enabled == false)
            {
                Destroy(gameObject);
            }

            if (totalForwardAdded > 2)
            {
                Destroy(gameObject);
            }
        }
    }
}
