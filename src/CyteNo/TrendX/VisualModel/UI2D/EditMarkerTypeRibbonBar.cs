/*
 * Ribbon control that applies the marker type picked in the combo box to the model's current
 * selections as one edit, and shows the selections' marker type again when they change.
 * UpdateContents registers a new selection watcher. UpdateState checks that watcher's IsChanged
 * flag, so the combo box is refreshed only after a change.
 */
using System.Windows;
using System.Windows.Controls;
using CyteNo.TrendX.Controls;
using CyteNo.TrendX.VisualModel.Base2D;

namespace CyteNo.TrendX.VisualModel.UI2D
{
	public sealed class EditMarkerTypeRibbonBar : MarkerTypeRibbonBar
	{
		public EditMarkerTypeRibbonBar()
		{
			this.markerComboBox.SelectionChanged += new SelectionChangedEventHandler(markerComboBox_SelectionChanged);
		}

		private SelectionWatcher sw;

		protected override void UpdateContents()
		{
			base.UpdateContents();
			// The previous watcher is removed first, so only one watcher from this bar stays
			// registered with the model.
			if (this.sw != null)
			{
				this.Model.RemoveSelectionWatcher(this.sw);
			}
			sw = new SelectionWatcher(false);
			// Marked as changed from the start, so the next UpdateState fills the combo box
			// without waiting for a selection change.
			this.sw.IsChanged = true;
			this.Model.AddSelectionWatcher(this.sw);
		}

		private void UpdateSelectedValue()
		{
			// Skipped while the user is working in the combo box, so the value being chosen is not
			// overwritten.
			if (this.markerComboBox.IsKeyboardFocusWithin)
			{
				return;
			}
			GetMarkerTypeElementOperation op = new GetMarkerTypeElementOperation();
			if (!this.Model.OperateSelections(false, op))
			{
				return;
			}
			this.markerComboBox.SelectedValue = op.MarkerType.Value;
		}

		protected override void UpdateState()
		{
			if (!this.sw.IsChanged)
			{
				return;
			}
			this.sw.IsChanged = false;
			this.UpdateSelectedValue();
		}


		private void SetMarkerType(MarkerType type)
		{
			// The edit is discarded if the operation throws, and the finally block always ends it.
			this.Model.BeginEdit(this.CommandDescription);
			try
			{
				SetMarkerTypeElementOperation op = new SetMarkerTypeElementOperation(type);
				if (!this.Model.OperateSelections(true, op))
				{
					return;
				}
			}
			catch
			{
                this.Model.DiscardEdit();
				throw;
			}
			finally
			{
				this.Model.EndEdit();
			}
		}

		private void markerComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			if (this.IsChangingInternally)
			{
				return;
			}
			MarkerType? markerType = this.markerComboBox.SelectedValue;
			if (!markerType.HasValue)
			{
				return;
			}
			this.SetMarkerType(markerType.Value);
		}
	}
}
