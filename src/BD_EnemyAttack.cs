/*
 * Attack tasks that hand melee and ranged attacks to the enemy controller and count completed
 * attacks through its events. The melee and ranged tasks start the attack and turn off path
 * rotation in OnStart, keep the enemy facing PlayerTarget each tick, and restore rotation in
 * OnEnd. Counts come from controller callbacks that raise attacksMade, and a task succeeds once
 * that count reaches NumberOfAttacks. EndRangeAttack closes a ranged attack as a separate step.
 */
using UnityEngine;
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;

[TaskCategory("Basic Enemy/Attack")]
public class MeleeAttack : BaseEnemyAction
{
    public SharedTransform PlayerTarget;
    public SharedInt NumberOfAttacks = 1;
    public SharedInt AttackType;
    public bool EndWhenNotOnAnimator;

    protected Animator m_animator;
    int attacksMade;
    bool inAnimStateProper;

    public override void OnStart()
    {
        base.OnStart();
        if (m_animator == null)
        {
            m_animator = m_enemyController.GetComponent<Animator>();
        }
        attacksMade = 0;
        inAnimStateProper = false;
        m_enemyController.OnStartMeleeAttack(AttackType.Value, PlayerTarget.Value);
        // The handler is added on every start and removed in OnEnd, so the two must stay paired or
        // each attack would be counted more than once.
        m_enemyController.OnMeleeAttack += OnMeleeAttack;
        m_enemyPath.Rotate = false;
    }

    public override TaskStatus OnUpdate()
    {
        base.OnUpdate();

        // The controller ending the attack on its own also counts as success, even before
        // NumberOfAttacks is reached.
        if (!m_enemyController.CurrentlyMeleeAttacking)
        {
            return TaskStatus.Success;
        }

        if (attacksMade >= NumberOfAttacks.Value)
        {
            return TaskStatus.Success;
        }

                // Call the enemy's Attack at this time
                Vector3 faceForward = PlayerTarget.Value.position - m_transform.position;
                m_enemyController.RotateTowards(faceForward);
                m_enemyController.EnsureMeleeAttacking();

        return TaskStatus.Running;
    }

    public override void OnEnd()
    {
        m_enemyPath.Rotate = true;
        m_enemyController.OnMeleeAttack -= OnMeleeAttack;
        m_enemyController.OnEndMeleeAttack();
    }

    protected void OnMeleeAttack()
    {
        attacksMade++;
    }
}

[TaskCategory("Basic Enemy/Attack")]
public class RangeAttack : BaseEnemyAction
{
    public SharedTransform PlayerTarget;
    public SharedInt NumberOfAttacks = 1;
    public SharedInt AttackType;
    public SharedBool InfiniteAttacks = false;
    public SharedBool AttackRightAway = false;

    protected Animator m_animator;
    int attacksMade;
    float lastShotFired = float.MaxValue;
    bool inAnimStateProper;
    bool firstForcedAttackMade;
    bool inTask;

    public override void OnAwake()
    {
        base.OnAwake();
        // Subscribed once for the task's lifetime; the inTask flag decides whether a callback
        // counts.
        m_enemyController.OnRangedAttack += OnRangedAttack;
    }

    public override void OnStart()
    {
        base.OnStart();
        if (m_animator == null)
        {
            m_animator = m_enemyController.GetComponent<Animator>();
        }
        lastShotFired = Time.time;
        attacksMade = 0;
        inAnimStateProper = false;
        inTask = true;
        m_enemyController.OnStartRangedAttack(AttackType.Value, PlayerTarget.Value);
        m_enemyPath.Rotate = false;
        // With AttackRightAway off, the forced first shot counts as already done; otherwise
        // OnUpdate retries AE_OnRangedAttack each tick until it returns true.
        firstForcedAttackMade = !AttackRightAway.Value;
    }

    public override TaskStatus OnUpdate()
    {
        base.OnUpdate();

        if (!firstForcedAttackMade)
        {
            firstForcedAttackMade = m_enemyController.AE_OnRangedAttack(AttackType.Value);
        }

        // For this controller type the task also ends one second after the latest counted shot, or
        // one second after OnStart if none has fired.
        if (m_enemyController is Stalker2_Controller && Time.time > (lastShotFired + 1.0f))
        {
            return TaskStatus.Success;
        }

        // If we've already made enough attacks, say we're successful
        if (!InfiniteAttacks.Value && attacksMade >= NumberOfAttacks.Value)
        {
            return TaskStatus.Success;
        }

        if (m_animator.GetCurrentAnimatorStateInfo(0).IsTag("QuitRangedAttack"))
        {
            return TaskStatus.Failure;
        }

        // Call the enemy's Attack at this time
        Vector3 faceForward = PlayerTarget.Value.position - m_transform.position;
        m_enemyController.RotateTowards(faceForward);
        m_enemyController.EnsureRangeAttacking();

        // Reached only when InfiniteAttacks is true, because with a count of -1 the check above
        // already returns; the task then succeeds after one tick, and OnEnd skips
        // OnEndRangedAttack, leaving the attack running.
        if (NumberOfAttacks.Value == -1)
        {
            return TaskStatus.Success;
        }

        return TaskStatus.Running;
    }

    public override void OnEnd()
    {
        inTask = false;
        m_enemyPath.Rotate = true;
        if (NumberOfAttacks.Value != -1)
        {
            m_enemyController.OnEndRangedAttack();
        }
    }

    protected void OnRangedAttack()
    {
        if (!inTask)
        {
            // Shots reported outside OnStart..OnEnd neither raise attacksMade nor restart the
            // one-second timer.
            return;
        }

        lastShotFired = Time.time;
        attacksMade++;
    }
}

[TaskCategory("Basic Enemy/Attack")]
public class EndRangeAttack : BaseEnemyAction
{
    public override TaskStatus OnUpdate()
    {
        base.OnUpdate();
        m_enemyController.OnEndRangedAttack();
        return TaskStatus.Success;
    }
}
