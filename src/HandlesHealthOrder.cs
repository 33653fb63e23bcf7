/// <summary>
/// Priorities for HealthHandler.declareInterest; lower runs first.
/// </summary>
public static class HandlesHealthOrder
{
	public const int Standard = 0;
}
