// Stand-in for BehaviorDesigner.Runtime.Tasks.Sequence / Selector (Opsive Behavior Designer library composites): children run in order, a Sequence stops on the first failure, a Selector on the first success.
namespace BehaviorDesigner.Runtime.Tasks
{
    public abstract class OrderedComposite : Composite
    {
        protected int currentChildIndex;
        protected TaskStatus executionStatus = TaskStatus.Inactive;
        protected abstract TaskStatus StopOn { get; }

        public override void OnStart() { currentChildIndex = 0; executionStatus = TaskStatus.Inactive; }
        public override int CurrentChildIndex() { return currentChildIndex; }
        public override bool CanExecute() { return currentChildIndex < children.Count && executionStatus != StopOn; }
        public override void OnChildExecuted(TaskStatus childStatus) { currentChildIndex++; executionStatus = childStatus; }
        public override void OnConditionalAbort(int childIndex) { currentChildIndex = childIndex; executionStatus = TaskStatus.Inactive; }
        public override void OnEnd() { currentChildIndex = 0; executionStatus = TaskStatus.Inactive; }
    }

    public class Sequence : OrderedComposite { protected override TaskStatus StopOn { get { return TaskStatus.Failure; } } }

    public class Selector : OrderedComposite { protected override TaskStatus StopOn { get { return TaskStatus.Success; } } }
}
