/*
 * Once started, scans a sphere on the masked layers each frame and hands the nearest valid
 * collider to a behavior tree as its Target variable. Starting needs a BehaviorTree on a parent or
 * child. Without AggroOnStart, TryStart must be called from elsewhere.
 */
using UnityEngine;
using BehaviorDesigner.Runtime;

public class HostileEnemy : MonoBehaviour
{
    public float Radius;
    public bool AggroOnStart = true;

    protected BehaviorTree tree;
    protected bool started = false;
    /// <summary>
    /// Fixed buffer of 50; the non-allocating overlap drops any hits past that.
    /// </summary>
    protected Collider[] Targets = new Collider[50];
    protected int currentCount = -1;

    private void Start()
    {
        if (AggroOnStart)
            started = TryStart();
    }
    protected virtual void Update()
    {
        if (!started)
            return;

        currentCount = Physics.OverlapSphereNonAlloc(transform.position, Radius, Targets, Strafe_Utils.OnlyTheseLayers(0xE));
        Collider closest = null;
        float dist = float.MaxValue;

        for (int T = 0; T < currentCount; T++)
        {
            // Skips colliders in the same hierarchy, including this enemy's own.
            if (Targets[T].transform.root == transform.root)
            {
                continue;
            }

            Enemy_Controller EC = Targets[T].GetComponent<Enemy_Controller>();
            if (EC != null)
            {
                if (EC is Carrier_Controller)
                    continue;
                if (EC is StrippedEnemyController)
                    continue;
            }

            if (Vector3.Distance(transform.position, Targets[T].transform.position) < dist)
            {
                // Dead and turretBud targets are only checked once they are closer than the
                // current best. When none qualify, the tree's previous Target is left as it was.
                if (Targets[T].GetComponent<HealthHandler>().health <= 0)
                {
                    continue;
                }
                TurretNew_Controller turret = Targets[T].GetComponent<TurretNew_Controller>();
                if (turret != null && turret.turretBud)
                    continue;


                closest = Targets[T];
                dist = Vector3.Distance(transform.position, Targets[T].transform.position);
            }
        }
        if (closest != null)
            tree.SetVariable("Target", new SharedTransform() { Value = closest.transform });
    }
    public bool TryStart()
    {
        FindBehaviorTree();
        if (tree != null)
        {
            started = true;
            return true;
        }
        return false;
    }
    private void FindBehaviorTree()
    {
        tree = GetComponentInParent<BehaviorTree>();
        if (tree == null)
        {
            tree = GetComponentInChildren<BehaviorTree>();
        }
    }
}
