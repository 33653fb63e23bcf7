/*
 * Reports the end of a seek of the given type to the enemy controller, with Successful as the
 * outcome, and always succeeds.
 */
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;

[TaskCategory("Basic Enemy/Seek")]
public class StopSeek : BaseEnemyAction 
{
    public SeekType SeekType;

    public SharedBool Successful = true;

    public override TaskStatus OnUpdate()
    {
        m_enemyController.OnEndSeek(SeekType, Successful.Value);
        return TaskStatus.Success;
    }
}
