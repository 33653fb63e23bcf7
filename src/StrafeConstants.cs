/// <summary>
/// Shared constants: the order in which health listeners answer (HealthHandler.declareInterest; lower runs first).
/// </summary>
public static class StrafeConstants
{
	public static class ResponseOrder
	{
		public const int Standard = 0;
		public const int Late = 1000;
	}
}
