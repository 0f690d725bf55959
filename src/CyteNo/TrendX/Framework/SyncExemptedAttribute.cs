using System;

namespace CyteNo.TrendX.Framework
{
	/// <summary>
	/// Marks a member that is rebuilt from the others rather than kept in step with them (038
	/// <c>ClipAreaElement.PlaneDescriptions</c>). It changes nothing at run time.
	/// </summary>
	[AttributeUsage(AttributeTargets.All, Inherited = false)]
	public sealed class SyncExemptedAttribute : Attribute
	{
	}
}
