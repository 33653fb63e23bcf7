/// <summary>
/// An object that Strafe_Pooling hands out and takes back: ReBirth when handed out again, releaseToPool to go back.
/// </summary>
public interface IPoolable_STRAFE
{
	void releaseToPool();
	void ReBirth();
}
