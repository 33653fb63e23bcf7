/*
 * Shared base for the enemy behavior-tree actions. It looks up the enemy controller, its
 * Enemy_Path, Seeker and transform once, on awake or else at the first start, so derived tasks can
 * use them from OnStart and OnUpdate. The base OnUpdate only logs whichever of these could not be
 * found. RotateTowards gives derived tasks a smooth turn that changes only the yaw.
 */
using UnityEngine;
using OTPhysics;
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using Pathfinding;

public abstract class BaseEnemyAction : Action
{
    public SharedEnemyController Controller;

    protected Enemy_Controller m_enemyController;
    protected Enemy_Path m_enemyPath;
    protected Seeker m_seeker;
    protected Transform m_transform;
    
    /// <summary>
    /// Takes the shared controller first and falls back to the Enemy_Controller on this task's own
    /// GameObject when the shared variable holds none. The path, seeker and transform are then all
    /// read from that controller.
    /// </summary>
    private void BaseInitialization()
    {
        //get the controller, this should be already initialized before using this behavior tree
        m_enemyController = Controller.Value;
        if (m_enemyController == null)
        {
            m_enemyController = gameObject.GetComponent<Enemy_Controller>();
        }

        //get path reference, this should also be initialize before use
        m_enemyPath = m_enemyController.Pathing;
        m_seeker = m_enemyController.GetComponent<Seeker>();

        //cache the transform for quick access
        m_transform = m_enemyController.transform;
    }

    public override void OnAwake()
    {
        base.OnAwake();
        BaseInitialization();
    }

    public override void OnStart()
    {
        //check for initialization
        if (m_enemyController == null)
        {
            BaseInitialization();
        }
    }

    /// <summary>
    /// Returns Inactive when the references are in place, so derived tasks call it for its log
    /// messages and set their own status.
    /// </summary>
    public override TaskStatus OnUpdate()
    {
		if (m_enemyController == null)
		{
			Debug.LogError("Unable to retrieve EnemyController for "+gameObject, gameObject);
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

        return TaskStatus.Inactive;
    }

    protected virtual void RotateTowards(Vector3 dir)
    {
        if (dir == Vector3.zero) return;

        Quaternion rot = m_transform.rotation;
        Quaternion toTarget = Quaternion.LookRotation(dir);

        // Moves a fraction of the remaining angle per frame: with turningSpeed 5 at 0.02 s per
        // frame, each call covers 10% of the gap.
        rot = Quaternion.Slerp(rot, toTarget, m_enemyPath.turningSpeed * Time.deltaTime);
        Vector3 euler = rot.eulerAngles;
        // Zeroing pitch and roll keeps only the yaw, so a target above or below never tilts the
        // enemy.
        euler.z = 0;
        euler.x = 0;
        rot = Quaternion.Euler(euler);

        m_transform.rotation = rot;
    }
}
