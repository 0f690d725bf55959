/*
 * Ribbon bars for cuboid elements in two modes: the edit bar shows and changes the material map of
 * the tracked cuboids in the main element block, and the input bar shows and changes the material
 * map held in the cuboid command parameter. Both refresh the combo box in UpdateState and ignore
 * selection changes flagged as internal, so a refresh does not feed back into an edit. The edit
 * bar applies a change as one named edit that erases selections, updates each cuboid between
 * BeginOperate and EndOperate, and redraws selections at the end.
 */
using System.Windows;
using System.Windows.Input;
using CyteNo.TrendX.Framework;
using CyteNo.TrendX.VisualModel.UI;
using CyteNo.TrendX.VisualModel.UI3D;

namespace CyteNo.TrendX.VisualModel.Elements.Standard3D
{
	#region Cuboid3DRibbonBar

	public abstract partial class Cuboid3DRibbonBar : Command3DRibbonBar
	{
		protected Cuboid3DRibbonBar()
		{
			InitializeComponent();
		}
	}

	#endregion

	#region EditCuboid3DRibbonBar

	public sealed class EditCuboid3DRibbonBar : Cuboid3DRibbonBar
	{
		public EditCuboid3DRibbonBar()
		{
			this.materialMapComboBox.SelectionChanged += this.materialMapComboBox_SelectionChanged;
		}

		protected override void UpdateState()
		{
			base.UpdateState();

			// Collects the material map of every tracked cuboid; the aggregate's Value is what the
			// combo box shows.
			var materialMap = new UniformValue<Cuboid3DMaterialMap>();
			var iterator = new ElementIterator(this.Model.ElementBlocks.Main);
			iterator.Filter = ElementIteratorFilter.All | ElementIteratorFilter.Tracked;
			while (iterator.SeekNext()) {
				if (iterator.Element is Cuboid3DElement CuboidElement)
					materialMap.Add(CuboidElement.MaterialMap);
			}
			// Skipped while the combo box has keyboard focus, so a refresh does not overwrite a
			// choice the user is still making.
			if (!this.materialMapComboBox.IsKeyboardFocusWithin)
				this.materialMapComboBox.SelectedValue = materialMap.Value;
		}

		/// <summary>
		/// A null materialMap leaves each cuboid's material map unchanged, but the cuboids still go
		/// through BeginOperate and EndOperate.
		/// </summary>
		private void SetProperty(string label, Cuboid3DMaterialMap? materialMap)
		{
			if (this.Model.HasUneditableSelections()) {
				this.CommandManager.StandardErrorMessage = StandardCommandErrorMessage.Restriction;
				return;
			}

			// The label becomes part of the edit's name, so this call is named "直方体 - 方向".
			this.Model.BeginEdit("直方体 - " + label);
			try {
				this.Model.EraseSelections();
				this.Model.BeginUpdate();

				var iterator = new ElementIterator(this.Model.ElementBlocks.Main);
				var operator_ = iterator.Clone();
				iterator.Filter = ElementIteratorFilter.All | ElementIteratorFilter.Tracked;
				operator_.OperationUnit = ElementOperationUnit.Element;
				while (iterator.SeekNext()) {
					if (iterator.Element is Cuboid3DElement CuboidElement) {
						iterator.BeginOperate();

						if (materialMap != null)
							CuboidElement.MaterialMap = materialMap.Value;

						iterator.EndOperate(true);
					}
				}
			}
			catch {
				// On failure the edit is discarded and the exception rethrown; the finally block
				// below still runs.
				this.Model.DiscardEdit();
				throw;
			}
			finally {
				// Runs on success and failure alike, so the update and the edit are always closed
				// and the selections redrawn.
				this.Model.EndUpdate();
				this.Model.DrawSelections();

				this.CommandManager.RefreshCommand();
				this.Model.EndEdit();
			}
		}

		private void materialMapComboBox_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
		{
			// 内部からの変更は無視。
			if (this.IsChangingInternally)
				return;

			// A null selection makes no edit.
			var materialMap = (Cuboid3DMaterialMap?)this.materialMapComboBox.SelectedValue;
			if (materialMap == null)
				return;
			this.SetProperty("方向", materialMap);
		}
	}

	#endregion

	#region InputCuboid3DRibbonBar

	public sealed class InputCuboid3DRibbonBar : Cuboid3DRibbonBar
	{
		public InputCuboid3DRibbonBar()
		{
			this.materialMapComboBox.SelectionChanged += this.materialMapComboBox_SelectionChanged;
		}

		protected override void UpdateState()
		{
			base.UpdateState();

			var parameter = this.CommandSupport3D.GetParameter<Cuboid3DCommandParameter>();
			if (!this.materialMapComboBox.IsKeyboardFocusWithin)
				this.materialMapComboBox.SelectedValue = parameter.MaterialMap;
		}

		private void materialMapComboBox_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
		{
			// 内部からの変更は無視。
			if (this.IsChangingInternally)
				return;

			var parameter = this.CommandSupport3D.GetParameter<Cuboid3DCommandParameter>();
			parameter.MaterialMap = (Cuboid3DMaterialMap)this.materialMapComboBox.SelectedValue;
		}
	}

	#endregion
}
