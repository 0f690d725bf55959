/*
 * A pen-thickness picker built on a Grid that hosts a combo box, keeping its own two-way
 * SelectedValue in step with the combo's selection and refilling the items from a model's
 * PenThicknessMap only when the entries differ. A command-aware subclass gets its model and
 * command manager through IStateUI callbacks and runs its overridable refresh hooks with an
 * internal-change flag set. Selection handlers can then tell refreshes apart from user choices.
 * The color and dash-style editors use that flag: UpdateState copies the current selection's value
 * into the box unless it has keyboard focus, and a user choice runs a SetPenElementOperation
 * inside a BeginEdit/EndEdit pair.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using CyteNo.TrendX.Controls;
using CyteNo.TrendX.Framework;

namespace CyteNo.TrendX.VisualModel.UI
{
	/// <summary>
	/// Interaction logic for PenThicknessComboBox.xaml
	/// </summary>
	public partial class PenThicknessComboBox : System.Windows.Controls.Grid
	{
		/// <summary>
		/// Binds two-way by default, so a binding on it writes the selection back to its source
		/// without Mode=TwoWay; the null default means no selection.
		/// </summary>
		public static readonly DependencyProperty SelectedValueProperty =
			DependencyProperty.Register("SelectedValue",
				typeof(uint?), typeof(PenThicknessComboBox),
				new FrameworkPropertyMetadata(null,
					FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));
		/// <summary>
		/// Static and read only in the constructor, so it affects every box created afterwards but
		/// not existing ones.
		/// </summary>
		public static bool EnablesSettingMenu = true;

		public PenThicknessComboBox()
		{
			InitializeComponent();
			if(!EnablesSettingMenu)
			{
				comboBox.ContextMenu = null;
			}

			{
				// ComboBox.SelectedValue binds two-way by default, so setting either this property
				// or the combo's selection updates the other.
				Binding binding = new Binding(PropertyUtility.NameOf((PenThicknessComboBox o) => o.SelectedValue));
				binding.Source = this;
				BindingOperations.SetBinding(comboBox, ComboBox.SelectedValueProperty, binding);
			}

			{
				// Sorts the shown items ascending by the same path that supplies the selected
				// value, so their order does not depend on the map's enumeration order.
				SortDescription description = new SortDescription(comboBox.SelectedValuePath, ListSortDirection.Ascending);
				comboBox.Items.SortDescriptions.Add(description);
			}
		}

		public uint? SelectedValue
		{
			get
			{
				return (uint?)GetValue(SelectedValueProperty);
			}
			set
			{
				SetValue(SelectedValueProperty, value);
			}
		}

		/// <summary>
		/// Hides the Grid's own ToolTip so that tooltips are shown on the inner combo box.
		/// </summary>
		protected new ToolTip ToolTip
		{
			get
			{
				return (ToolTip)comboBox.ToolTip;
			}
			set
			{
				comboBox.ToolTip = value;
			}
		}

		/// <summary>
		/// Binds the combo's IsEnabled to the named property on source through
		/// BooleanReverseConverter.NormalConverter; UpdateContents clears this binding.
		/// </summary>
		protected void SetupUsesRegularPen(object source, string name)
		{
			Binding binding = new Binding(name);
			binding.Source = source;
			binding.Converter = BooleanReverseConverter.NormalConverter;
			comboBox.SetBinding(IsEnabledProperty, binding);
		}

		/// <summary>
		/// Last model passed to UpdateContents; used to skip refills and to create the setting
		/// dialog.
		/// </summary>
		Model modelCache;
		SelectionChangedEventHandler comboBoxSelectionChanged;

		/// <summary>
		/// Handlers are kept in a private delegate and raised only from comboBox_SelectionChanged,
		/// after SelectedValue has been synced.
		/// </summary>
		public event SelectionChangedEventHandler SelectionChanged
		{
			add { comboBoxSelectionChanged += value; }
			remove { comboBoxSelectionChanged -= value; }
		}

		/// <summary>
		/// For the same model instance, compares the shown items with the map by key, color and
		/// thickness; items are rebuilt only for a new model or a real difference. Example:
		/// unchanged map {1: (black, 2)} leaves ItemsSource untouched, so the selection is kept.
		/// Items are clones, so later changes to the model's items still show up as differences
		/// here.
		/// </summary>
		public void UpdateContents(Model model)
		{
			bool changed = true;
			if(model == modelCache)
			{
				// The cast relies on ItemsSource having been set by this method, which always
				// assigns an array.
				KeyValuePair<uint, PenThicknessItem>[] oldValue = (KeyValuePair<uint, PenThicknessItem>[])comboBox.ItemsSource;
				IEnumerable<KeyValuePair<uint, PenThicknessItem>> newValue = model.PenThicknessMap.AsEnumerable();
				if(newValue.SequenceEqual(oldValue, new PenThicknessItemComparer()))
				{
					changed = false;
				}
			}
			modelCache = model;

			if(changed)
			{
				comboBox.ItemsSource = model.PenThicknessMap.Select(pair =>
					new KeyValuePair<uint, PenThicknessItem>(pair.Key, pair.Value.Clone())).ToArray();
			}

			BindingOperations.ClearBinding(comboBox, ComboBox.IsEnabledProperty);
		}

		protected override void OnAccessKey(System.Windows.Input.AccessKeyEventArgs e)
		{
			base.OnAccessKey(e);
			MoveFocus(new System.Windows.Input.TraversalRequest(
				System.Windows.Input.FocusNavigationDirection.First));
		}

		/// <summary>
		/// Returns at once when nobody subscribes, leaving the sync to the binding. Otherwise the
		/// key is read from Items by index, which follows the sorted view; -1 means no selection
		/// and gives null.
		/// </summary>
		private void comboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			if(comboBoxSelectionChanged == null)
			{
				return;
			}

			uint? selectedValue = null;
			int selectedIndex = comboBox.SelectedIndex;
			if(selectedIndex != -1)
			{
				KeyValuePair<uint, PenThicknessItem> item = (KeyValuePair<uint, PenThicknessItem>)comboBox.Items[selectedIndex];
				selectedValue = item.Key;
			}

			// Writes only on a real change to avoid redundant property-change notifications.
			if(selectedValue != SelectedValue)
			{
				SelectedValue = selectedValue;
			}

			if(comboBoxSelectionChanged != null)
			{
				comboBoxSelectionChanged(this, e);
			}
		}

		/// <summary>
		/// Opens the dialog modally, seeded with the current selection and owned by the containing
		/// window.
		/// </summary>
		private void SettingMenuClick(object sender, RoutedEventArgs e)
		{
			PenThicknessSettingDialog dialog =
				new PenThicknessSettingDialog(modelCache);
			dialog.SelectedValue = SelectedValue;
			dialog.Owner = WindowUtility.GetWindowFromVisual(this);
			dialog.ShowDialog();

			SideRibbon.LoseFocus(this);

			// Only for boxes that are not IStateUI: refills from the cached model and reapplies
			// the selection. Setting null first forces a change, so a value of 3 goes 3 to null to
			// 3 and the combo reselects it even if unchanged.
			if(!(this is IStateUI))
			{
				uint? selectedValue = SelectedValue;
				UpdateContents(modelCache);
				SelectedValue = null;
				SelectedValue = selectedValue;
			}
		}

		/// <summary>
		/// Equality ignores every PenThicknessItem member except Color and Thickness; the hash XORs
		/// the same three values, consistent with Equals.
		/// </summary>
		private sealed class PenThicknessItemComparer : IEqualityComparer<KeyValuePair<uint, PenThicknessItem>>
		{
			public int GetHashCode(KeyValuePair<uint, PenThicknessItem> pair)
			{
				return pair.Key.GetHashCode() ^ pair.Value.Color.GetHashCode() ^ pair.Value.Thickness.GetHashCode();
			}

			public bool Equals(KeyValuePair<uint, PenThicknessItem> x, KeyValuePair<uint, PenThicknessItem> y)
			{
				if(x.Key != y.Key)
				{
					return false;
				}
				if(x.Value.Color != y.Value.Color)
				{
					return false;
				}
				return x.Value.Thickness == y.Value.Thickness;
			}
		}
	}

	public class CommandPenThicknessComboBox : PenThicknessComboBox, IStateUI
	{
		public CommandPenThicknessComboBox()
		{
			// On Loaded, copies ViewControl.UIContents and ViewControl.UIState onto this element.
			Loaded += this_Loaded;
		}

		/// <summary>
		/// Null until the first IStateUI.UpdateContents call; CommandSupport and Model dereference
		/// it, so they must not be read before then.
		/// </summary>
		CommandManager commandManager;
		/// <summary>
		/// Set around hook calls so SelectionChanged handlers ignore selection changes made by the
		/// hooks.
		/// </summary>
		bool isChangingInternally;

		protected CommandManager CommandManager
		{
			get { return commandManager; }
		}

		protected CommandSupport CommandSupport
		{
			get { return CommandManager.GetSupport<CommandSupport>(); }
		}

		protected Model Model
		{
			get { return CommandManager.Model; }
		}

		protected bool IsChangingInternally
		{
			get { return isChangingInternally; }
			set { isChangingInternally = value; }
		}

		private void this_Loaded(object sender, RoutedEventArgs e)
		{
			UIContentsManager.SetUIContents(this,
				ViewControl.UIContents);
			UIStateManager.SetUIState(this,
				ViewControl.UIState);
		}

		protected virtual void UpdateContents()
		{
		}

		protected virtual void UpdateState()
		{
		}

		/// <summary>
		/// Refreshes items from the model before storing the command manager and running the hook;
		/// finally resets the flag even if the hook throws.
		/// </summary>
		void IStateUI.UpdateContents(ViewControl viewControl)
		{
			UpdateContents(viewControl.Model);
			commandManager = viewControl.CommandManager;
			if(CommandManager != null)
			{
				IsChangingInternally = true;
				try
				{
					UpdateContents();
				}
				finally
				{
					IsChangingInternally = false;
				}
			}
		}

		/// <summary>
		/// Returns true whether or not a command manager is present.
		/// </summary>
		bool IStateUI.UpdateState(ViewControl viewControl)
		{
			if(CommandManager != null)
			{
				IsChangingInternally = true;
				try
				{
					UpdateState();
				}
				finally
				{
					IsChangingInternally = false;
				}
				return true;
			}
			return true;
		}
	}

	public sealed class EditPenColorComboBox : CommandPenColorComboBox
	{
		public EditPenColorComboBox()
		{
			ToolTip = new SuperToolTip()
			{
				Title = Properties.Resources.PenColorComboBox_Title,
				Image = ResourceAccessHelper.GetResourceImageSource(
					GetType(), Properties.Resources.ButtonImage_PenColorComboBox),
				Content = Properties.Resources.PenColorComboBox_Content,
			};
			this.SelectionChanged += this_SelectionChanged;
		}

		protected override void UpdateState()
		{
			base.UpdateState();

			// Skipped while focus is inside so a refresh does not overwrite the user's choice
			// mid-interaction.
			if(IsKeyboardFocusWithin)
			{
				return;
			}

			CommandSupport support = CommandSupport;
			SelectedValue = support.SelectedPenColor.Value;
		}

		/// <summary>
		/// Ignores hook-driven changes and cleared selections; otherwise applies the color to the
		/// selections as one edit, with only the third operation argument set. On an exception the
		/// edit is discarded and rethrown, and EndEdit still runs in finally, also when
		/// OperateSelections returns false.
		/// </summary>
		private void this_SelectionChanged(object sender, SelectionChangedEventArgs args)
		{
			if(IsChangingInternally)
			{
				return;
			}

			uint? value = SelectedValue;
			if(!value.HasValue)
			{
				return;
			}

			Model.BeginEdit(Properties.Resources.PenColorComboBox_Edit);
			try
			{
				try
				{
					SetPenElementOperation operation =
						new SetPenElementOperation(null, null, value);
					if(!Model.OperateSelections(true, operation))
					{
						return;
					}
				}
				catch
				{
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

	public abstract class PenColorRibbonBar : CommandRibbonBar
	{
		protected PenColorRibbonBar()
		{
			Header = Properties.Resources.ColorPalette_Header;
			CollapsedImage = new System.Windows.Controls.Image()
			{
				Source = ResourceAccessHelper.GetResourceImageSource(
					typeof(PenColorRibbonBar), Properties.Resources.ButtonImage_PenColorRibbonBar),
			};
			DialogLauncherClick += this_DialogLauncherClick;
		}

		/// <summary>
		/// Opens the color-setting dialog for the command manager's model, modally, owned by the
		/// containing window.
		/// </summary>
		private void this_DialogLauncherClick(object sender, EventArgs e)
		{
			PenColorSettingDialog dialog =
				new PenColorSettingDialog(CommandManager.Model);
			dialog.Owner = WindowUtility.GetWindowFromVisual(this);
			dialog.ShowDialog();
		}
	}

	public sealed class EditPenDashStyleComboBox : CommandPenDashStyleComboBox
	{
		public EditPenDashStyleComboBox()
		{
			ToolTip = new SuperToolTip()
			{
				Title = Properties.Resources.PenDashStyleComboBox_Title,
				Image = ResourceAccessHelper.GetResourceImageSource(
					GetType(), Properties.Resources.ButtonImage_PenDashStyleComboBox),
				Content = Properties.Resources.PenDashStyleComboBox_Content,
			};
			this.SelectionChanged += this_SelectionChanged;
		}

		protected override void UpdateState()
		{
			base.UpdateState();
			
			if(IsKeyboardFocusWithin)
			{
				return;
			}

			CommandSupport support = CommandSupport;
			SelectedValue = support.SelectedPenDashStyle.Value;
		}

		/// <summary>
		/// Same flow as the color editor, but only the second SetPenElementOperation argument is
		/// set.
		/// </summary>
		private void this_SelectionChanged(object sender, SelectionChangedEventArgs args)
		{
			if(IsChangingInternally)
			{
				return;
			}

			uint? value = SelectedValue;
			if(!value.HasValue)
			{
				return;
			}

			Model.BeginEdit(Properties.Resources.PenDashStyleComboBox_Edit);
			try
			{
				try
				{
					SetPenElementOperation operation =
						new SetPenElementOperation(null, value, null);
					if(!Model.OperateSelections(true, operation))
					{
						return;
					}
				}
				catch
				{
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
