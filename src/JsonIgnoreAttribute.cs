using System;

namespace ObvaNex
{
	/// <summary>
	/// Json ignore attribute.
	/// </summary>
	[AttributeUsage(AttributeTargets.Field | AttributeTargets.Property | AttributeTargets.Class, AllowMultiple = false)]
	internal sealed class JsonIgnoreAttribute : Attribute { }
}
