/*
 * Picks one of the inspector-set objects at random, with each object's chance proportional to its
 * integer weight.
 */
using UnityEngine;

public class WeightedRandom : MonoBehaviour
{
	[System.Serializable]
	public struct WeightedObject
	{
		public UnityEngine.Object Obj;
		public int Weight;
	}
	public WeightedObject[] PossibleObjects;

	public T QuickRandom<T>()
	{
		return (T)System.Convert.ChangeType(RandomObject(Random.value), typeof(T));
	}

	/// <summary>
	/// Scales the roll by the total weight and walks the list subtracting weights. With weights 1
	/// and 3 and a roll of 0.5, the countdown starts at 2, drops to 1 after the first entry, and 1
	/// &lt; 3 picks the second. A weight of zero is never picked.
	/// </summary>
	public UnityEngine.Object RandomObject(double Random)
	{
		int MaxWeight = 0;
		for(int i = 0; i < PossibleObjects.Length; i++)
		{
			MaxWeight += PossibleObjects[i].Weight;
		}
		double countDown = Random * MaxWeight;
		for (int i = 0; i < PossibleObjects.Length; i++)
		{
			if (countDown < PossibleObjects[i].Weight)
				return PossibleObjects[i].Obj;
			// Subtract so the next picked one can't be the same one.
			countDown -= PossibleObjects[i].Weight;
		}
		Debug.LogError("No Valid Weighted obj check that this component is set up correctly", gameObject);
		return null;
	}
}
