/*
 * Edits the part elements of the model's main element block from ribbon controls. UpdateState
 * reads the key, layer flag, X/Y scaling and angle of the filtered part elements into the
 * controls. The click and input-completed handlers send the user's new value back through
 * editPartRibbonBar. That method applies only its non-null arguments to each matching element
 * inside one edit, and when a key is given it also rebuilds each element's children from the part
 * map. selectedKey carries the key read in UpdateState to the part dialog as its initial choice.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Documents;
using System.Windows.Controls.Primitives;
using CyteNo.TrendX.Math.Geometry;
using CyteNo.TrendX.Controls;
using CyteNo.TrendX.Framework;
using CyteNo.TrendX.VisualModel.Base2D;
using CyteNo.TrendX.VisualModel.Elements.Materials;
using CyteNo.TrendX.VisualModel.UI;

namespace CyteNo.TrendX.VisualModel.Elements.Standard2D
{
	public sealed class EditPart2DRibbonBar : Part2DRibbonBar
	{
		/// <summary>
		/// Key gathered by the last UpdateState or chosen in the dialog; it may be null, since it
		/// takes a nullable Value.
		/// </summary>
		private UInt32? selectedKey = null;

		public EditPart2DRibbonBar()
		{
			this.ActionButton.Click += new RoutedEventHandler(this.partButton_Click);
			this.ModeToggleButton.Click += new RoutedEventHandler(this.layerIsEnabledButton_Click);
			this.PrimaryValueTextBox.InputCompleted += new InputCompleteEventHandler(this.scaleTextBox_InputCompleted);
			this.SecondaryValueTextBox.InputCompleted += new InputCompleteEventHandler(this.scaleTextBox_InputCompleted);
			this.TertiaryValueTextBox.InputCompleted += new InputCompleteEventHandler(this.angleTextBox_InputCompleted);
		}
		protected override void UpdateState()
		{
			base.UpdateState();

			Part2DElement p = null;
			ObviousRealEqualityComparer c = new ObviousRealEqualityComparer();
			ObviousAngleEqualityComparer a = new ObviousAngleEqualityComparer();
			// Each UniformValue collects one property across all iterated parts, and its Value is
			// what the matching control shows; the Double ones are given the real or angle
			// equality comparer for scaling and angle respectively.
			UniformValue<UInt32> k = new UniformValue<UInt32>();
			UniformValue<Boolean> l = new UniformValue<Boolean>();
			UniformValue<Double> b = new UniformValue<Double>(c);
			UniformValue<Double> d = new UniformValue<Double>(c);
			UniformValue<Double> s = new UniformValue<Double>(a);
			ElementIterator i = new ElementIterator(this.Model.ElementBlocks.Main);
			// Same filter as editPartRibbonBar, so the fields show the values an edit would
			// change.
			i.Filter = ElementIteratorFilter.ByPart | ElementIteratorFilter.Uneditable | ElementIteratorFilter.Unvisible;

			while (i.SeekNext())
			{
				p = i.Element as Part2DElement;
				if (p == null)
					continue;
				k.Add(p.Key);
				l.Add((p.Uniform & ElementUniform.LayerIsEnabled) != ElementUniform.Invariant);
				b.Add(p.CoordinateSystem.Scaling.X);
				d.Add(p.CoordinateSystem.Scaling.Y);
				s.Add(p.CoordinateSystem.Angle);
			}
			this.selectedKey = k.Value;
			// A control holding keyboard focus is not refreshed, so text the user is typing is not
			// overwritten.
			if (!this.ModeToggleButton.IsKeyboardFocusWithin)
				this.ModeToggleButton.IsChecked = l.Value;
			if (!this.PrimaryValueTextBox.IsKeyboardFocusWithin)
				this.PrimaryValueTextBox.Value = b.Value;
			if (!this.SecondaryValueTextBox.IsKeyboardFocusWithin)
				this.SecondaryValueTextBox.Value = d.Value;
			// The angle box follows the same focus rule, written as an early return.
			if (this.TertiaryValueTextBox.IsKeyboardFocusWithin)
				return;
			this.TertiaryValueTextBox.Value = s.Value;
		}

		#region Command

		/// <summary>
		/// Each nullable argument left null keeps that property unchanged on every part;
		/// commandName is appended to the resource text to label the edit.
		/// </summary>
		private void editPartRibbonBar(String commandName, UInt32? key, Boolean? enabled, Double? scale_x, Double? scale_y, Double? angle)
		{
			// Refuses to start an edit when any selection can't be edited and reports the standard
			// error instead.
			if (this.Model.HasUneditableSelections())
			{
				this.CommandManager.StandardErrorMessage = StandardCommandErrorMessage.Uneditable;
				return;
			}
			this.Model.BeginEdit(Properties.Resources.EPart2DRibbonBar_EditPartRibbonBar + commandName);
			Part2DElement p = null;

			try
			{
				// Selections are erased before the changes and redrawn in the finally block, so
				// they are drawn again whether or not an exception occurs.
				this.Model.EraseSelections(true);
				this.Model.BeginUpdate();
				ElementIterator s = new ElementIterator(this.Model.ElementBlocks.Main);
				// k is cloned before s gets its filter and works in block units; it is moved onto
				// each changed part to rebuild that part's content.
				ElementIterator k = s.Clone();
				s.Filter = ElementIteratorFilter.ByPart | ElementIteratorFilter.Uneditable | ElementIteratorFilter.Unvisible;
				k.OperationUnit = ElementOperationUnit.Block;
				while (s.SeekNext())
				{
					p = s.Element as Part2DElement;
					if (p == null)
						continue;
					// Property changes on the current element are bracketed by BeginOperate and
					// EndOperate(true).
					s.BeginOperate();
					if (key.HasValue)
						p.Key = key.Value;
					if (enabled.HasValue)
						p.Uniform = enabled.Value ? p.Uniform | ElementUniform.LayerIsEnabled : p.Uniform & ~ElementUniform.LayerIsEnabled;
					if (scale_x.HasValue)
						p.CoordinateSystem.Scaling.X = scale_x.Value;
					if (scale_y.HasValue)
						p.CoordinateSystem.Scaling.Y = scale_y.Value;
					if (angle.HasValue)
						p.CoordinateSystem.Angle = angle.Value;
					s.EndOperate(true);
					// A new key replaces the part's children: deselect, drop the old children,
					// copy the part map's elements for that key under it, then select again.
					if (key.HasValue)
					{
						k.Seek(s);
						k.Select(false);
						k.RemoveChildren();
						this.Model.PartMap.CopyElements(key.Value, k, ElementRelationship.Copy);
						k.Select(true);
					}
				}
			}
			catch
			{
				// On failure the edit is discarded and the exception rethrown; the finally block
				// still ends the update and the edit.
				this.Model.DiscardEdit();
				throw;
			}
			finally
			{
				this.Model.EndUpdate();
				this.Model.DrawSelections(true);
				this.CommandManager.RefreshCommand();
				this.Model.EndEdit();
			}
		}

		#endregion

		#region Event

		private void partButton_Click(Object sender, RoutedEventArgs e)
		{
			PartMapDialog d = new PartMapDialog(this.Model, true);
			d.Owner = WindowUtility.GetWindowFromVisual(this.ViewControl);
			d.SelectedKey = this.selectedKey;
			// ShowDialog returns bool?, and !null is null, so ?? true makes both a cancel (false)
			// and null leave without editing.
			if (!d.ShowDialog() ?? true)
				return;
			if (!d.SelectedKey.HasValue)
				return;
			this.selectedKey = d.SelectedKey;
			this.editPartRibbonBar(Properties.Resources.EPart2DRibbonBar_AboutCommandMessage, this.selectedKey, null, null, null, null);
		}
		private void layerIsEnabledButton_Click(Object sender, RoutedEventArgs e)
		{
			// Clicks while IsChangingInternally is true issue no edit, and an indeterminate toggle
			// has no value to apply.
			if (this.IsChangingInternally)
				return;
			Boolean? enabled = this.ModeToggleButton.IsChecked;
			if (!enabled.HasValue)
				return;
			this.editPartRibbonBar(Properties.Resources.EPart2DRibbonBar_EditPart2DCommandMessage, null, enabled, null, null, null);
		}
		private void scaleTextBox_InputCompleted(Object sender, InputCompleteEventArgs e)
		{
			if (this.IsChangingInternally)
				return;
			// Both scale boxes share this handler and send both values; an empty box passes null,
			// so that axis stays as it is, e.g. X 2 and Y empty scales only X to 2.
			Double? x = this.PrimaryValueTextBox.Value;
			Double? y = this.SecondaryValueTextBox.Value;
			if (!x.HasValue && !y.HasValue)
				return;
			this.editPartRibbonBar(Properties.Resources.EPart2DRibbonBar_EditPart2DCommandMessage, null, null, x, y, null);
		}
		private void angleTextBox_InputCompleted(Object sender, InputCompleteEventArgs e)
		{
			if (this.IsChangingInternally)
				return;
			Double? angle = this.TertiaryValueTextBox.Value;
			if (!angle.HasValue)
				return;
			this.editPartRibbonBar(Properties.Resources.EPart2DRibbonBar_EditPart2DCommandMessage, null, null, null, null, angle);
		}

		#endregion

	}
}
