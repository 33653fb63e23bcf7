using UnityEngine;
using System.Collections.Generic;

public static class SeededRandom
{
	/// <summary>
	/// Weights[i] pairs with array[i] and needs at least array.Length entries. With weights 2, 1, 1
	/// and rnd 0.6, countDown 2.4 passes the first and 0.4 picks the second. An rnd of 1, or
	/// all-zero weights, returns default(T).
	/// </summary>
	public static T GetWeightedSeededRandom<T>(this T[] array, int[] Weights, double rnd)
	{
		int MaxWeight = 0;
		for (int i = 0; i < array.Length; i++)
		{
			MaxWeight += Weights[i];
		}
		double countDown = rnd * MaxWeight;
		for (int i = 0; i < array.Length; i++)
		{
			if (countDown < Weights[i])
				return array[i];
			// Subtract so the next picked one can't be the same one.
			countDown -= Weights[i];
		}
		Debug.LogError("No Valid Weighted obj check that this component is set up correctly");
		return default(T);
	}
	public static T GetSeededRandom<T>(this T[] array, double rnd)
	{
		// Have to clamp this down, there is a miniscule chance random could be 1.0000000 which is outside of array length.
		if ((float)rnd > 0.999)
			rnd = 0.999;
		// rnd is expected in [0, 1]. For example, 0.5 with 4 items gives index 2, and 1.0 clamps
		// to 0.999, giving index 3.
		double chance = rnd * array.Length;
		return array[Mathf.FloorToInt((float)chance)];
	}
	public static T GetSeededRandom<T>(this T[] array, double rnd, out int Index)
	{
		// Have to clamp this down, there is a miniscule chance random could be 1.0000000 which is outside of array length.
		if ((float)rnd > 0.999)
			rnd = 0.999;
		double chance = rnd * array.Length;
		// Index is the same position that was used to pick the returned item.
		Index = Mathf.FloorToInt((float)chance);
		return array[Index];
	}
	public static T GetSeededRandom<T>(this List<T> List, double rnd)
	{
		// Have to clamp this down, there is a miniscule chance random could be 1.0000000 which is outside of array length.
		if ((float)rnd > 0.999)
			rnd = 0.999;
		double chance = rnd * List.Count;
		return List[Mathf.FloorToInt((float)chance)];
	}
	public static T GetSeededRandom<T>(this List<T> List, double rnd, out int Index)
	{
		// Have to clamp this down, there is a miniscule chance random could be 1.0000000 which is outside of array length.
		if ((float)rnd > 0.999)
			rnd = 0.999;
		double chance = rnd * List.Count;
		Index = Mathf.FloorToInt((float)chance);
		return List[Index];
	}
	/// <summary>
	/// Both null and zero length count as empty, so one check covers both before indexing.
	/// </summary>
	public static bool isEmptyOrNull<T>(this List<T> List)
	{
		if (List == null)
			return true;
		if (List.Count == 0)
			return true;
		return false;
	}
	public static bool isEmptyOrNull<T>(this T[] Array)
	{
		if (Array == null)
			return true;
		if (Array.Length == 0)
			return true;
		return false;
	}
}
