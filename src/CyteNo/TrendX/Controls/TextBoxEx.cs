namespace CyteNo.TrendX.Controls
{
	using System.Windows;
	using System.Windows.Controls;
	using System.Windows.Data;
	using System.Windows.Input;

	/// <summary>
	/// A text box that tells when the user has finished typing: <see cref="InputCompleted"/> is
	/// raised on Enter (unless the box accepts returns) and when the focus leaves after the text changed.
	/// </summary>
	public class TextBoxEx : TextBox
	{
		/// <summary>
		/// Identifies the <see cref="InputCompleted"/> routed event.
		/// </summary>
		public static readonly RoutedEvent InputCompletedEvent = EventManager.RegisterRoutedEvent(
			"InputCompleted", RoutingStrategy.Bubble, typeof(InputCompleteEventHandler), typeof(TextBoxEx));

		private string textAtFocus;

		/// <summary>
		/// Occurs when the user has finished typing.
		/// </summary>
		public event InputCompleteEventHandler InputCompleted
		{
			add { this.AddHandler(InputCompletedEvent, value); }
			remove { this.RemoveHandler(InputCompletedEvent, value); }
		}

		protected override void OnKeyDown(KeyEventArgs e)
		{
			base.OnKeyDown(e);
			if (e.Key == Key.Enter && !this.AcceptsReturn)
			{
				this.CompleteInput();
			}
		}

		protected override void OnIsKeyboardFocusWithinChanged(DependencyPropertyChangedEventArgs e)
		{
			base.OnIsKeyboardFocusWithinChanged(e);
			if ((bool)e.NewValue)
			{
				this.textAtFocus = this.Text;
			}
			else if (this.Text != this.textAtFocus)
			{
				this.CompleteInput();
			}
		}

		/// <summary>
		/// Hands the text to its binding and raises <see cref="InputCompleted"/>.
		/// </summary>
		private void CompleteInput()
		{
			var expression = BindingOperations.GetBindingExpression(this, TextProperty);
			if (expression != null)
			{
				expression.UpdateSource();
			}
			this.textAtFocus = this.Text;
			this.RaiseEvent(new InputCompleteEventArgs(InputCompletedEvent, this));
		}
	}
}
