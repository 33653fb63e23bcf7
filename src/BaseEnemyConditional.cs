/*
 * Base class for enemy conditionals. It looks up the controller, its path component, Seeker and
 * transform once and exposes them to subclasses.
 */
using UnityEngine;
using BehaviorDesigner.Runtime.Tasks;
using BehaviorDesigner.Runtime;

public abstract class BaseEnemyConditional : Conditional
{
    public SharedEnemyController Controller;

    protected Enemy_Controller m_enemyController;
    protected Enemy_Path m_enemyPath;
    protected Seeker m_seeker;
    protected Transform m_transform;

    private void BaseInitialization()
    {
        // Prefers the controller in the shared variable and falls back to one on this task's own
        // game object.
        m_enemyController = Controller.Value;

        if (m_enemyController == null)
        {
            m_enemyController = gameObject.GetComponent<Enemy_Controller>();
        }

        m_enemyPath = m_enemyController.Pathing;
        m_seeker = m_enemyController.GetComponent<Seeker>();
        m_transform = m_enemyController.transform;
    }

    public override void OnAwake()
    {
        base.OnAwake();
        BaseInitialization();
    }

    public override void OnStart()
    {
        // Repeats the lookup at start only if no controller was found during awake.
        if (m_enemyController == null)
        {
            BaseInitialization();
        }
    }

    public override TaskStatus OnUpdate()
    {
        if (m_enemyController == null)
        {
            Debug.LogError("Unable to retrieve EnemyController for " + gameObject, gameObject);
            return TaskStatus.Failure;
        }

        if (m_enemyPath == null)
        {
            Debug.LogWarning("Unable to retrieve Pathing component for " + gameObject, gameObject);
        }

        if (m_seeker == null)
        {
            Debug.LogWarning("Unable to retrieve Seeker component for " + gameObject, gameObject);
        }

        // Inactive signals that the checks passed; subclasses call this and return their own
        // status, and a missing path or Seeker only logs a warning.
        return TaskStatus.Inactive;
    }
}
