/*
 * Enemy_Controller variant whose lifecycle overrides do nothing, except OnEnable, which adds the
 * object to the enemies map if absent and finds its HealthHandler among its children.
 */
using UnityEngine;

public class StrippedEnemyController : Enemy_Controller
{
    protected override void OnEnable()
    {
        if (!enemies.ContainsKey(gameObject))
        {
            enemies.Add(gameObject, this);
        }

        myHealth = gameObject.GetComponentInChildren<HealthHandler>();
    }

    protected override void OnDisable()
    {
    }

    protected override void Start()
    {
    }

    protected override void Update()
    {
    }

    protected override void FixedUpdate()
    {
    }

    protected override void LateUpdate()
    {
    }

    protected override void Awake()
    {
    }
}
