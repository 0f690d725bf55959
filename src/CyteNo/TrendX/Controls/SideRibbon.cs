namespace CyteNo.TrendX.Controls
{
	using System.Windows;
	using System.Windows.Controls;
	using System.Windows.Input;

	/// <summary>
	/// The vertical ribbon at the side of a view: its ribbon bars stand one under the other, headers on top.
	/// </summary>
	public class SideRibbon : ItemsControl
	{
		/// <summary>
		/// Takes the keyboard focus away from the side ribbon that holds <paramref name="element"/>
		/// (after a dialog opened from it closes), so that the view gets the keys again.
		/// </summary>
		public static void LoseFocus(DependencyObject element)
		{
			var ribbon = ControlHelper.FindAncestor<SideRibbon>(element);
			if (ribbon == null)
			{
				return;
			}
			var comboBox = element as ComboBox;
			if (comboBox != null)
			{
				comboBox.IsDropDownOpen = false;
			}
			FocusManager.SetFocusedElement(FocusManager.GetFocusScope(ribbon), null);
			if (ribbon.IsKeyboardFocusWithin)
			{
				Keyboard.ClearFocus();
			}
		}
	}
}
