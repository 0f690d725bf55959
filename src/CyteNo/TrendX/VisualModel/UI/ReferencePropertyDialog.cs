/*
 * Base for dialogs that edit a single name. The constructor sets the title from the label. The
 * Loaded handler calls the subclass's SetValues and then moves focus to the next control, and OK
 * calls GetValues before setting DialogResult true.
 */
using System;
using System.Windows;
using CyteNo.TrendX.Controls;

namespace CyteNo.TrendX.VisualModel.UI
{
	internal abstract partial class ReferencePropertyDialog : WindowEx
	{
		protected abstract void SetValues();
		protected abstract void GetValues();

	//--------
	// Constructor

		protected ReferencePropertyDialog(string label)
		{
			this.InitializeComponent();
			
			// A label such as 記号 gives the title 記号の設定.
			this.Title = string.Format(@"{0}の設定", label);
			this.Loaded += this_Loaded;
		}


	//--------
	// Protected properties

		protected String Name
		{
			get { return nameTextBox.Text; }
			set { nameTextBox.Text = value; }
		}

	//--------
	// Event handlers

		void this_Loaded(object sender, RoutedEventArgs e)
		{
			SetValues();

			this.MoveFocus(new System.Windows.Input.TraversalRequest(System.Windows.Input.FocusNavigationDirection.Next));
		}

		void okButton_Click(object sender, RoutedEventArgs e)
		{
			GetValues();
			this.DialogResult = true;
		}
	}
}
