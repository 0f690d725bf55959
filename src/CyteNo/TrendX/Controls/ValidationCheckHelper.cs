namespace CyteNo.TrendX.Controls
{
	using System.Linq;
	using System.Windows;
	using System.Windows.Controls;
	using System.Windows.Data;
	using System.Windows.Input;
	using System.Windows.Media;
	using CyteNo.TrendX.ApplicationFramework;

	/// <summary>
	/// Checks the input of a dialog before it is accepted.
	/// </summary>
	public static class ValidationCheckHelper
	{
		/// <summary>
		/// Pushes the text of every text box under <paramref name="root"/> through its binding's
		/// validation and reports whether all bindings are valid. The first invalid element gets the focus;
		/// with <paramref name="showsMessage"/> its error is also shown in a message box.
		/// </summary>
		public static bool Validate(DependencyObject root, bool showsMessage)
		{
			DependencyObject invalid = null;
			Visit(root, ref invalid);
			if (invalid == null)
			{
				return true;
			}
			if (showsMessage)
			{
				var error = Validation.GetErrors(invalid).FirstOrDefault();
				string message = error != null && error.ErrorContent != null ? error.ErrorContent.ToString() : string.Empty;
				TrendXApplication.MessageBox(Window.GetWindow(invalid), message, MessageBoxButton.OK, MessageBoxImage.Hand);
			}
			var element = invalid as IInputElement;
			if (element != null)
			{
				Keyboard.Focus(element);
				var textBox = invalid as TextBox;
				if (textBox != null)
				{
					textBox.SelectAll();
				}
			}
			return false;
		}

		private static void Visit(DependencyObject element, ref DependencyObject invalid)
		{
			var textBox = element as TextBox;
			if (textBox != null && textBox.IsEnabled)
			{
				var expression = BindingOperations.GetBindingExpression(textBox, TextBox.TextProperty);
				if (expression != null)
				{
					expression.UpdateSource();
				}
			}
			if (invalid == null && Validation.GetHasError(element) && (!(element is UIElement) || ((UIElement)element).IsEnabled))
			{
				invalid = element;
			}
			int count = element is Visual ? VisualTreeHelper.GetChildrenCount(element) : 0;
			for (int i = 0; i < count; i++)
			{
				Visit(VisualTreeHelper.GetChild(element, i), ref invalid);
			}
		}
	}
}
