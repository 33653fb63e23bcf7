/// <summary>
/// Exposes a sized collection of attack behaviors that are fetched by integer index.
/// </summary>
public interface IAttackBehaviorGroup
{
	int Count { get; }

	AttackBehaviorBase GetAttackBehavior(int index);
}
