namespace CyteNo.TrendX.Controls
{
	using System;
	using System.Windows;

	/// <summary>
	/// The controls that follow the state of a view (its selection, its command).
	/// The view makes one and updates them after the state changes.
	/// </summary>
	public sealed class UIState : UIElementSet
	{
		/// <summary>
		/// Initializes a new instance with the action that brings one control up to the state.
		/// </summary>
		public UIState(Action<DependencyObject> update)
			: base(update)
		{
		}
	}
}
