/// <summary>
/// A piece of work that StrafeManager runs every frame and every physics step.
/// </summary>
public interface RuntimeStrafeOperation
{
	void OnUpdate();
	void OnFixedUpdate();
}
