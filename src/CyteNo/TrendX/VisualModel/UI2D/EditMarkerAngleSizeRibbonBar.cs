/*
 * Ribbon bar that edits the marker type, angle and size of the model's current selection. Values
 * flow both ways. UpdateState reads them from the selection into three nullable dependency
 * properties. Edits in the bound controls raise change callbacks, which apply Set operations
 * inside a model edit. UpdateContents must run before UpdateState, because it sets up the bindings
 * and registers the selection watcher that UpdateState checks.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using CyteNo.TrendX.Data.NotationManager;
using CyteNo.TrendX.Data.NotationManager.UI;
using CyteNo.TrendX.VisualModel.UI;
using CyteNo.TrendX.VisualModel.Base2D;
using CyteNo.TrendX.VisualModel;

namespace CyteNo.TrendX.VisualModel.UI2D
{
	public class EditMarkerAngleSizeRibbonBar : MarkerAngleSizeRibbonBar
	{
		/// <summary>
		/// Passes true, so the base stores IsNullEnabled before its components are built.
		/// </summary>
		public EditMarkerAngleSizeRibbonBar() : base(true)
		{
		}

		#region MarkerType DependencyProperty

		public MarkerType? MarkerType
		{
			get
			{
				return (MarkerType?)GetValue(MarkerTypeProperty);
			}
			set
			{
				SetValue(MarkerTypeProperty, value);
			}
		}

		public static readonly DependencyProperty MarkerTypeProperty =
			DependencyProperty.Register("MarkerType", typeof(MarkerType?), typeof(EditMarkerAngleSizeRibbonBar), new UIPropertyMetadata(null, onMarkerTypeChanged));

		/// <summary>
		/// A null new value applies nothing, so clearing a field leaves the selection unchanged.
		/// Changes flagged as internal are also skipped, so they are not written back to the model.
		/// </summary>
		private static void onMarkerTypeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
			var target =(EditMarkerAngleSizeRibbonBar)d;
			if (target.IsChangingInternally||e.NewValue==null) return;
			target.setMarkerType(((MarkerType?)e.NewValue).Value);
		}

		#endregion

		#region MarkerAngle DependencyProperty

		public double? MarkerAngle
		{
			get
			{
				return (double?)GetValue(MarkerAngleProperty);
			}
			set
			{
				SetValue(MarkerAngleProperty, value);
			}
		}

		public static readonly DependencyProperty MarkerAngleProperty =
			DependencyProperty.Register("MarkerAngle", typeof(double?), typeof(EditMarkerAngleSizeRibbonBar), new UIPropertyMetadata(null, onMarkerAngleChanged));

		private static void onMarkerAngleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
			var target =(EditMarkerAngleSizeRibbonBar)d;
			if (target.IsChangingInternally||e.NewValue==null) return;
			target.setMarkerAngle(((double?)e.NewValue).Value);
		}

		#endregion

		#region MarkerSize DependencyProperty

		public double? MarkerSize
		{
			get
			{
				return (double?)GetValue(MarkerSizeProperty);
			}
			set
			{
				SetValue(MarkerSizeProperty, value);
			}
		}

		public static readonly DependencyProperty MarkerSizeProperty =
			DependencyProperty.Register("MarkerSize", typeof(double?), typeof(EditMarkerAngleSizeRibbonBar), new UIPropertyMetadata(null, onMarkerSizeChanged));

		private static void onMarkerSizeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
			var target =(EditMarkerAngleSizeRibbonBar)d;
			if (target.IsChangingInternally||e.NewValue==null) return;
			target.setMarkerSize(((double?)e.NewValue).Value);
		}

		#endregion

		/// <summary>
		/// Applies the type to every selected element as one edit. EndEdit runs on every path,
		/// including the early return when OperateSelections reports false. An exception first
		/// discards the edit and is then rethrown.
		/// </summary>
		private void setMarkerType(MarkerType markerType) {
			Model.BeginEdit("要素を編集");
			try {
				var op=new SetMarkerTypeElementOperation(markerType);
				if (!Model.OperateSelections(true,op)) {
					return;
				}
			} catch {
				Model.DiscardEdit();
				throw;
			} finally {
				Model.EndEdit();
			}
		}

		private void setMarkerAngle(double markerAngle) {
			#region Setter

			Model.BeginEdit("要素を編集");
			try {
				// Angle-only operation: the size argument is null, and setMarkerSize mirrors this
				// with a null angle.
				var op=new SetMarkerAngleSizeElementOperation(markerAngle, null);
				if (!Model.OperateSelections(true,op)) {
					return;
				}
			} catch {
				Model.DiscardEdit();
				throw;
			} finally {
				Model.EndEdit();
			}

			#endregion
		}

		private void setMarkerSize(double markerSize) {
			#region Setter

			Model.BeginEdit("要素を編集");
			try {
				var op=new SetMarkerAngleSizeElementOperation(null, markerSize);
				if (!Model.OperateSelections(true,op)) {
					return;
				}
			} catch {
				Model.DiscardEdit();
				throw;
			} finally {
				Model.EndEdit();
			}

			#endregion
		}

		/// <summary>
		/// Each Binding object is attached to both the plain and the nullable text box, so both
		/// controls track the same property two-way.
		/// </summary>
		private void setBindings() {
			#region setBindings

			Binding b;

			// MarkerAngle

			b=new Binding("MarkerAngle");
			b.Source=this;
			b.Mode=BindingMode.TwoWay;
			angleTextBox.SetBinding(NotationValueTextBox.ValueProperty, b);
			nullableAngleTextBox.SetBinding(NullableNotationValueTextBox.ValueProperty, b);

			// MarkerSize

			b=new Binding("MarkerSize");
			b.Source=this;
			b.Mode=BindingMode.TwoWay;
			sizeTextBox.SetBinding(NotationValueTextBox.ValueProperty, b);
			nullableSizeTextBox.SetBinding(NullableNotationValueTextBox.ValueProperty, b);

			// MarkerType

			b=new Binding("MarkerType");
			b.Source=this;
			b.Mode=BindingMode.TwoWay;
			markerTypeComboBox.SetBinding(MarkerTypeComboBox.SelectedValueProperty, b);

			#endregion
		}

		private SelectionWatcher stateWatcher;

		protected override void UpdateContents() {
			#region UpdateContents

			base.UpdateContents();

			// bindings
			setBindings();

			// stateWatcher
			if (stateWatcher!=null) Model.RemoveSelectionWatcher(stateWatcher);
			stateWatcher=new SelectionWatcher(false);
			// Starting as changed makes the next UpdateState read the selection once, even before
			// any selection change.
			stateWatcher.IsChanged=true;
			Model.AddSelectionWatcher(stateWatcher);

			#endregion
		}

		protected override void UpdateState() {
			#region UpdateState

			base.UpdateState();

			// The flag is cleared before reading, so a later selection change sets it again and
			// triggers another refresh.
			if (stateWatcher.IsChanged) {
				stateWatcher.IsChanged=false;

				// MarkerType

				GetMarkerTypeElementOperation gmtop;
				if (Model.OperateSelections(false,gmtop=new GetMarkerTypeElementOperation())) {
					// A true result is relied on to mean the value was found, since .Value throws
					// on null. Unless IsChangingInternally is set, this assignment also reaches
					// onMarkerTypeChanged and writes the type back through setMarkerType.
					MarkerType=gmtop.MarkerType.Value;
				}

				// MarkerAngle, MarkerSize

				GetMarkerAngleSizeElementOperation gmvop;
				if (Model.OperateSelections(false,gmvop=new GetMarkerAngleSizeElementOperation())) {
					// Angle and size come from one operation and are assigned together.
					MarkerAngle=gmvop.MarkerAngle.Value;
					MarkerSize=gmvop.MarkerSize.Value;
				}
			}

			#endregion
		}
	}
}
