/*
 * A pen-thickness combo box that shows the thickness of the current pen setting and, when the user
 * picks another value, applies it to the selected elements as one model edit. UpdateState pulls
 * the value from CommandSupport into the box, and the SelectionChanged handler pushes a user's
 * choice back through the model.
 */
using System.Windows;
using System.Windows.Controls;

using CyteNo.TrendX.Controls;

using CyteNo.TrendX.VisualModel.Elements.Materials;

namespace CyteNo.TrendX.VisualModel.UI
{
	public sealed class EditPenThicknessComboBox : CommandPenThicknessComboBox
	{
		public EditPenThicknessComboBox()
		{
			SuperToolTip toolTip = new SuperToolTip();
			toolTip.Title = ToolStrings.ChangePenThickness;
			toolTip.Image = Controls.ResourceAccessHelper.GetResourceImageSource( GetType(), "Thickness.png" );
			toolTip.Content = ToolStrings.ChangePenThicknessMessage;
			ToolTip = toolTip;

			SelectionChanged += this_SelectionChanged;
		}

		protected override void UpdateState()
		{
			base.UpdateState();

			// コンボボックスにフォーカスがある場合は変更しない。（編集中のため）
			if( IsKeyboardFocusWithin )
			{
				return;
			}

			CommandSupport support = CommandSupport;
			SelectedValue = support.SelectedPenThickness.Value;
		}

		private void this_SelectionChanged( object sender, SelectionChangedEventArgs args )
		{
			// Selection changes the base class marks as internal are skipped, so only the user's
			// picks reach the model.
			if( IsChangingInternally )
			{
				return;
			}

			uint? value = SelectedValue;
			if( value.HasValue )
			{
				Model.BeginEdit( ToolStrings.ChangePenThickness );
				try
				{
					try
					{
						SetPenElementOperation operation = new SetPenElementOperation( value, null, null );
						Model.OperateSelections( true, operation );
					}
					catch
					{
						// On failure the edit is discarded before rethrowing, and EndEdit still
						// runs in finally, so every BeginEdit is paired with an EndEdit.
						Model.DiscardEdit();
						throw;
					}
				}
				finally
				{
					Model.EndEdit();
				}
			}
		}
	}
}
