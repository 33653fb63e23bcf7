/*
 * Shared variable holding an int; an int converts implicitly into a new instance, and ToString
 * prints it.
 */
using System;
using UnityEngine;

namespace BehaviorDesigner.Runtime
{
	[Serializable]
	public class SharedInt : SharedVariable<int>
	{
		public static implicit operator SharedInt(int value) { return new SharedInt { mValue = value }; }

		public override string ToString()
		{
			return mValue.ToString();
		}
	}
}
