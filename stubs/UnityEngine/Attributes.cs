// Stand-in for the engine's script attributes (UnityEngine) and Mono's AOT.MonoPInvokeCallbackAttribute: markers only.
using System;

namespace UnityEngine
{
	public sealed class SerializeField : Attribute
	{
	}

	public sealed class HideInInspector : Attribute
	{
	}

	public sealed class RequireComponent : Attribute
	{
		/// <summary>
		/// Ignored here; the engine adds the required component.
		/// </summary>
		public RequireComponent(Type requiredComponent)
		{
		}
	}

	public sealed class AddComponentMenu : Attribute
	{
		public AddComponentMenu(string menuName)
		{
		}
	}

	public sealed class ExecuteInEditMode : Attribute
	{
	}
}

namespace AOT
{
	public sealed class MonoPInvokeCallbackAttribute : Attribute
	{
		public MonoPInvokeCallbackAttribute(Type type)
		{
		}
	}
}
