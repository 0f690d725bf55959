using System;

namespace CyteNo.TrendX.Framework
{
	/// <summary>
	/// A marker for the documentation tools: the type is documented, and <see cref="TargetType"/>,
	/// when set, names the type whose documentation it shares. It changes nothing at run time.
	/// </summary>
	[AttributeUsage(AttributeTargets.All, Inherited = false)]
	public sealed class DocumentAttribute : Attribute
	{
		/// <summary>Gets or sets the type whose documentation this one shares; null for none.</summary>
		public Type TargetType { get; set; }
	}
}
