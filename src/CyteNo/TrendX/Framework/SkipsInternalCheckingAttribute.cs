using System;

namespace CyteNo.TrendX.Framework
{
	/// <summary>
	/// A marker for the documentation tools: the type is left out of their internal checks. It
	/// changes nothing at run time.
	/// </summary>
	[AttributeUsage(AttributeTargets.All, Inherited = false)]
	public sealed class SkipsInternalCheckingAttribute : Attribute
	{
	}
}
