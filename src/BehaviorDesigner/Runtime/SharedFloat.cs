/*
 * Shared variable holding a float, set through the Value property on implicit conversion; ToString
 * prints that value.
 */
using System;
using UnityEngine;

namespace BehaviorDesigner.Runtime
{
	[Serializable]
	public class SharedFloat : SharedVariable<float>
	{
		public static implicit operator SharedFloat(float value) { return new SharedFloat { Value = value }; }
		public override string ToString()
		{
			return Value.ToString();
		}
	}
}
