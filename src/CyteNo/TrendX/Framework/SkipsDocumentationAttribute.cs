using System;

namespace CyteNo.TrendX.Framework
{
	/// <summary>
	/// A marker for the documentation tools: the type is left out of the generated API
	/// documentation. It changes nothing at run time.
	/// </summary>
	[AttributeUsage(AttributeTargets.All, Inherited = false)]
	public sealed class SkipsDocumentationAttribute : Attribute
	{
	}
}
