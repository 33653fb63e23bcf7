// Stand-in for Full Inspector (Unity inspector/serialization asset): the behaviour base, the FullSerializer choice and the dropdown-name attribute.
using System;
using UnityEngine;

namespace FullInspector
{
	public abstract class BaseSerializer
	{
	}

	public class FullSerializerSerializer : BaseSerializer
	{
	}

	public abstract class BaseBehavior<TSerializer> : MonoBehaviour where TSerializer : BaseSerializer
	{
	}

	[AttributeUsage(AttributeTargets.Class | AttributeTargets.Interface)]
	public sealed class InspectorDropdownNameAttribute : Attribute
	{
		public readonly string DisplayName;

		public InspectorDropdownNameAttribute(string displayName) { DisplayName = displayName; }
	}
}
