namespace CyteNo.TrendX.Controls
{
	using System.Linq;
	using System.Windows;
	using System.Windows.Controls;
	using System.Windows.Input;
	using System.Windows.Media;

	/// <summary>
	/// An editable combo box of the installed font families. <see cref="InputCompleted"/> is raised
	/// when a family is picked from the list, on Enter, and when the focus leaves after the name changed.
	/// </summary>
	public class FontFamilyComboBox : ComboBox
	{
		/// <summary>
		/// Identifies the <see cref="InputCompleted"/> routed event.
		/// </summary>
		public static readonly RoutedEvent InputCompletedEvent = TextBoxEx.InputCompletedEvent.AddOwner(typeof(FontFamilyComboBox));

		private string textAtFocus;

		/// <summary>
		/// Initializes a new instance listing the installed font families by name.
		/// </summary>
		public FontFamilyComboBox()
		{
			this.IsEditable = true;
			this.ItemsSource = Fonts.SystemFontFamilies.Select(family => family.Source).OrderBy(name => name).ToArray();
		}

		/// <summary>
		/// Gets or sets the name of the chosen font family; null when none is given.
		/// </summary>
		public string SelectedFamilyName
		{
			get { return string.IsNullOrWhiteSpace(this.Text) ? null : this.Text.Trim(); }
			set { this.Text = value ?? string.Empty; }
		}

		/// <summary>
		/// Occurs when the user has chosen a family.
		/// </summary>
		public event InputCompleteEventHandler InputCompleted
		{
			add { this.AddHandler(InputCompletedEvent, value); }
			remove { this.RemoveHandler(InputCompletedEvent, value); }
		}

		protected override void OnDropDownClosed(System.EventArgs e)
		{
			base.OnDropDownClosed(e);
			if (this.Text != this.textAtFocus)
			{
				this.CompleteInput();
			}
		}

		protected override void OnKeyDown(KeyEventArgs e)
		{
			base.OnKeyDown(e);
			if (e.Key == Key.Enter)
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

		private void CompleteInput()
		{
			this.textAtFocus = this.Text;
			this.RaiseEvent(new InputCompleteEventArgs(InputCompletedEvent, this));
		}
	}
}
