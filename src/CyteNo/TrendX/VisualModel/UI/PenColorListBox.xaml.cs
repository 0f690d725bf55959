/*
 * List box of pen colors whose items are sorted ascending by SelectedValuePath and whose selection
 * is exposed as a nullable uint.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using CyteNo.TrendX.VisualModel.UiObjects;
using CyteNo.TrendX.VisualModel.Rendering;
using CyteNo.TrendX.Controls;

namespace CyteNo.TrendX.VisualModel.UI
{
	public partial class PenColorListBox : ListBox
	{
		public PenColorListBox()
		{
			InitializeComponent();

			// The path is read once, after InitializeComponent has applied the markup, so a later
			// SelectedValuePath change does not change the sort key.
			var sortDescription = new SortDescription(SelectedValuePath, ListSortDirection.Ascending);
			Items.SortDescriptions.Add(sortDescription);
		}

		public new uint? SelectedValue
		{
			get
			{
				return (uint?)base.SelectedValue;
			}
			set
			{
				base.SelectedValue = value;
			}
		}
	}
}
