/// <summary>
/// Subclass of PainTouch that only adds empty Start and Update methods.
/// </summary>
public class CollisionDamage : PainTouch
{
	private void Start()
	{
	}

	private void Update()
	{
	}
}
