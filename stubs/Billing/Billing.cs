// Stand-in for the com.gallardo.billing in-app purchase plugin: the game imports the namespace only; nothing is ever paid for.
namespace com.gallardo.billing
{
	public static class Billing
	{
		public static bool IsPurchased(string productId) { return false; }
	}
}
