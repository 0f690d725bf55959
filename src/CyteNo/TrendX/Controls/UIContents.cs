namespace CyteNo.TrendX.Controls
{
	using System;
	using System.Windows;

	/// <summary>
	/// The controls that show the contents of a view (its model's layers, pens, materials, ...).
	/// The view makes one and updates them after the contents change.
	/// </summary>
	public sealed class UIContents : UIElementSet
	{
		/// <summary>
		/// Initializes a new instance with the action that refreshes one control from the contents.
		/// </summary>
		public UIContents(Action<DependencyObject> update)
			: base(update)
		{
		}
	}
}
