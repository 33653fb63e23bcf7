/*
 * Every AggroTickRate seconds, finds colliders within AggroRadius on the chosen layers and sets
 * the Target variable of each Glutton2_Controller's behavior tree to this transform, pulling those
 * enemies toward this object.
 */
using UnityEngine;
using BehaviorDesigner.Runtime;

public class AggroAttract : MonoBehaviour {

    public float AggroRadius = 20f;
    public LayerMask LayerMask;
    public float AggroTickRate = 0.1f;
    public float LifeTime;

    private float _timer = 0f;
    private float _lifeTimer = 0f;
    /// <summary>
    /// Reused for every query; OverlapSphereNonAlloc fills at most these 100 slots, so any further
    /// colliders are ignored for that tick.
    /// </summary>
    protected Collider[] colBuffer = new Collider[100];

    public HealthHandler health;

	// Update is called once per frame
	void Update () {

        _timer += Time.deltaTime;
        if (_timer >= AggroTickRate)
        {
            // The modulo keeps the leftover time so ticks don't drift; at a 0.1 rate, a timer of
            // 0.13 carries 0.03 into the next interval.
            _timer %= AggroTickRate;
            int numCols = Physics.OverlapSphereNonAlloc(transform.position, AggroRadius, colBuffer, LayerMask);
            for (int i = 0; i < numCols; i++)
            {
                Collider col = colBuffer[i];
                Glutton2_Controller g2c = null;
                if(g2c = col.GetComponent<Glutton2_Controller>())
                    g2c.getTree.SetVariable("Target", (SharedTransform)transform);
            }
        }

        if (health.health <= 0)
            _lifeTimer += Time.deltaTime;
	}

    private void Die()
    {

    }
}
