/*
 * Keeps the ribbon bar's three items, a pen thickness, dash style and color combo box, in step
 * with the model: edit variants while the model reports selections, input variants otherwise.
 * UpdateState works out the wanted types and rebuilds the items only when the first item's type
 * differs from the wanted thickness type.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace CyteNo.TrendX.VisualModel.UI
{
	public sealed partial class InputEditPenRibbonBar : PenRibbonBar
	{
		public InputEditPenRibbonBar()
		{
			InitializeComponent();
		}

		protected override void UpdateState()
		{
			base.UpdateState();
			// With no items the type stays null and never matches, so the first update always
			// fills the bar.
			object firstItem = base.Items.Count != 0 ? base.Items[0] : null;
			Type currentType = firstItem != null ? firstItem.GetType() : null;
			Type thicknessComboType, dashStyleComboType, colorComboType;
			if (this.Model != null && this.Model.HasSelections(false))
			{
				thicknessComboType = typeof(EditPenThicknessComboBox);
				dashStyleComboType = typeof(EditPenDashStyleComboBox);
				colorComboType = typeof(EditPenColorComboBox);
			}
			else
			{
				thicknessComboType = typeof(InputPenThicknessComboBox);
				dashStyleComboType = typeof(InputPenDashStyleComboBox);
				colorComboType = typeof(InputPenColorComboBox);
			}
			// Only the first item is checked, so the three boxes are swapped as one set, and
			// repeated updates in the same mode keep the existing controls.
			if (currentType != thicknessComboType)
			{
				base.Items.Clear();
				// Each box is created through its public parameterless constructor, found by
				// reflection.
				object obj1 = thicknessComboType.GetConstructor(System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance, null, new Type[] { }, null).Invoke(null);
				object obj2 = dashStyleComboType.GetConstructor(System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance, null, new Type[] { }, null).Invoke(null);
				object obj3 = colorComboType.GetConstructor(System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance, null, new Type[] { }, null).Invoke(null);
				base.Items.Add((FrameworkElement)obj1);
				base.Items.Add((FrameworkElement)obj2);
				base.Items.Add((FrameworkElement)obj3);
			}
		}
	}
}
