/*
 * Lets the user type a point for a StandardCorrector, either as X/Y or as angle and length, with
 * the two forms kept in step. Editing either pair recomputes the other and pushes the resulting
 * world position to the corrector, which redraws its cursor. A shared updateProcess guard stops
 * the two change handlers from re-entering each other. The loaded handler seeds the fields from
 * the corrector and chooses which ones are editable and focused. The closing button sets Result,
 * which stays Cancel unless OK or Ignore is pressed.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using CyteNo.TrendX.Data.NotationManager;
using CyteNo.TrendX.Framework;
using CyteNo.TrendX.Math.Geometry;
using CyteNo.TrendX.Controls;
using CyteNo.TrendX.Math.Geometry2D;
using CyteNo.TrendX.Data.Base.Drawing;
using System.Windows.Threading;
using CyteNo.TrendX.VisualModel.UI;
using CyteNo.TrendX.VisualModel.Commands;
using CyteNo.TrendX.Data.NotationManager.UI;

namespace CyteNo.TrendX.VisualModel.UI {
	/// <summary>
	/// StandardCorrectorDialog.xaml の相互作用ロジック
	/// </summary>
	internal partial class StandardCorrectorDialog : CommandDialog {
		private readonly StandardCorrector corrector;

		public static readonly DependencyProperty XIsEnabledProperty =
			DependencyProperty.Register("XIsEnabled", typeof(bool), typeof(StandardCorrectorDialog), new PropertyMetadata(true));

		public static readonly DependencyProperty YIsEnabledProperty =
			DependencyProperty.Register("YIsEnabled", typeof(bool), typeof(StandardCorrectorDialog), new PropertyMetadata(true));

		public static readonly DependencyProperty AngleIsEnabledProperty =
			DependencyProperty.Register("AngleIsEnabled", typeof(bool), typeof(StandardCorrectorDialog), new PropertyMetadata(true));

		public static readonly DependencyProperty LengthIsEnabledProperty =
			DependencyProperty.Register("LengthIsEnabled", typeof(bool), typeof(StandardCorrectorDialog), new PropertyMetadata(true));

		public static readonly DependencyProperty XProperty =
			DependencyProperty.Register("X", typeof(double), typeof(StandardCorrectorDialog), new PropertyMetadata(Xy_Changed));

		public static readonly DependencyProperty YProperty =
			DependencyProperty.Register("Y", typeof(double), typeof(StandardCorrectorDialog), new PropertyMetadata(Xy_Changed));

		public static readonly DependencyProperty AngleProperty =
			DependencyProperty.Register("Angle", typeof(double), typeof(StandardCorrectorDialog), new PropertyMetadata(Polar_Changed));

		public static readonly DependencyProperty LengthProperty =
			DependencyProperty.Register("Length", typeof(double), typeof(StandardCorrectorDialog), new PropertyMetadata(Polar_Changed));

		private readonly UpdateProcess updateProcess = new UpdateProcess();
		/// <summary>
		/// Maps between the active 2D coordinate system and world space; null when there is none,
		/// in which case values are used untransformed.
		/// </summary>
		private readonly MatrixPair2D? matrix;

		public StandardCorrectorDialog(StandardCorrector corrector)
			: base(corrector.CommandManager) {
			InitializeComponent();
			this.corrector = corrector;
			this.Result = CorrectionResult.Cancel;
			var c = this.Manager.GetActiveCoordinateSystem2D(false);
			if (c != null) {
				this.matrix = c.Value.Matrix;
			}
			this.Loaded += this_Loaded;
			this.Closed += this_Closed;
		}

		private StandardCorrector Corrector {
			get {
				return this.corrector;
			}
		}

		public bool XIsEnabled {
			get {
				return (bool)this.GetValue(XIsEnabledProperty);
			}
			set {
				this.SetValue(XIsEnabledProperty, value);
			}
		}

		public bool YIsEnabled {
			get {
				return (bool)this.GetValue(YIsEnabledProperty);
			}
			set {
				this.SetValue(YIsEnabledProperty, value);
			}
		}

		public bool AngleIsEnabled {
			get {
				return (bool)this.GetValue(AngleIsEnabledProperty);
			}
			set {
				this.SetValue(AngleIsEnabledProperty, value);
			}
		}

		public bool LengthIsEnabled {
			get {
				return (bool)this.GetValue(LengthIsEnabledProperty);
			}
			set {
				this.SetValue(LengthIsEnabledProperty, value);
			}
		}

		private double X {
			get {
				return (double)this.GetValue(XProperty);
			}
			set {
				this.SetValue(XProperty, value);
			}
		}

		private double Y {
			get {
				return (double)this.GetValue(YProperty);
			}
			set {
				this.SetValue(YProperty, value);
			}
		}

		private double Angle {
			get {
				return (double)this.GetValue(AngleProperty);
			}
			set {
				this.SetValue(AngleProperty, value);
			}
		}

		private double Length {
			get {
				return (double)this.GetValue(LengthProperty);
			}
			set {
				this.SetValue(LengthProperty, value);
			}
		}

		public CorrectionResult Result { get; private set; }

		/// <summary>
		/// X and Y are in local coordinates. The raw local value is kept as DefaultValue, and the
		/// world position is derived from it: Direct maps it as a point, while Relative and
		/// Basepoint rotate it as an offset and add the base position. For example, with no matrix,
		/// base (10, 5) and input (3, 4), a Relative corrector moves to (13, 9).
		/// </summary>
		private void UpdatePosition() {
			var length = new Vector2(this.X, this.Y);
			var basePosition = (Vector2)this.Corrector.BasePosition;
			this.Corrector.DefaultValue = (Vector3)length;
			var type = this.Corrector.Type;
			if (type == CorrectionType.Direct) {
				if (this.matrix != null) {
					length.TransformPoint(this.matrix.Value.LocalToWorld);
				}
			} else if (type == CorrectionType.Relative || type == CorrectionType.Basepoint) {
				if (this.matrix != null) {
					length.TransformVector(this.matrix.Value.LocalToWorld);
				}
				length = length + basePosition;
			}
			this.Corrector.Position = (Vector3)length;
			this.Corrector.UpdateCursor();
		}

		private void UpdateXy() {
			var pv = Vector2.PolarVector(this.Length, this.Angle);
			this.X = pv.X;
			this.Y = pv.Y;
			this.UpdatePosition();
		}

		/// <summary>
		/// For example, X = 3 and Y = 4 give a Length of 5.
		/// </summary>
		private void UpdatePolar() {
			var pv = new Vector2(this.X, this.Y);
			this.Angle = pv.Angle;
			this.Length = pv.Length;
			this.UpdatePosition();
		}

		/// <summary>
		/// Returns false without moving focus when the box is disabled or not focusable, so callers
		/// can fall through to the next box.
		/// </summary>
		private bool Focus(TextBox textBox) {
			if (!textBox.IsEnabled) {
				return false;
			}
			if (!textBox.Focusable) {
				return false;
			}
			textBox.Focus();
			return true;
		}

		private void this_Loaded(object sender, RoutedEventArgs e) {
			this.LocateAtHomePosition();

			this.DataContext = this;
			NotationUIService.SetNotationManager(this, this.Corrector.Model.NotationManager);
			var type = this.Corrector.Type;

			if (type == CorrectionType.Direct) {
				this.polarGrid.Visibility = Visibility.Collapsed;
			} else if (type == CorrectionType.Relative || type == CorrectionType.Basepoint) {
				// Each RelativeStyle flag enables one input. For example, a mask of only X and Y
				// disables Angle and Length.
				var mask = this.Corrector.RelativeStyle;
				this.XIsEnabled = (mask & CorrectionRelativeStyle.X) != CorrectionRelativeStyle.None;
				this.YIsEnabled = (mask & CorrectionRelativeStyle.Y) != CorrectionRelativeStyle.None;
				this.AngleIsEnabled = (mask & CorrectionRelativeStyle.Angle) != CorrectionRelativeStyle.None;
				this.LengthIsEnabled = (mask & CorrectionRelativeStyle.Length) != CorrectionRelativeStyle.None;
			}

			var mode = this.Corrector.Mode;
			if (mode == CorrectionMode.Basepoint) {
				this.ignoreButton.Visibility = Visibility.Collapsed;
			}

			// The start value is the last typed DefaultValue if there is one. Otherwise, Direct
			// uses the origin on the command's first action or the current position mapped into
			// local space. Relative and Basepoint use the offset from the base position, rotated
			// into local space.
			var v = (Vector2)this.Corrector.Position;
			var basePosition = (Vector2)this.Corrector.BasePosition;
			var defaultValue = this.Corrector.DefaultValue;
			if (defaultValue != null) {
				v = (Vector2)defaultValue.Value;
			} else if (type == CorrectionType.Direct) {
				if (this.Manager.ActiveCommand.State.IsFirstAction) {
					v = Vector2.Zero;
				} else if (this.matrix != null) {
					v.TransformPoint(this.matrix.Value.WorldToLocal);
				}
			} else if (type == CorrectionType.Relative || type == CorrectionType.Basepoint) {
				v = v - basePosition;
				if (this.matrix != null) {
					v.TransformVector(this.matrix.Value.WorldToLocal);
				}
			}
			// X and Y are set inside the guard so Xy_Changed skips them; UpdatePolar then runs
			// once for both values.
			this.updateProcess.Begin();
			try {
				this.X = v.X;
				this.Y = v.Y;
			}
			finally {
				this.updateProcess.End();
			}
			// Runs outside the guard, so setting Angle and Length here also raises Polar_Changed
			// when their values change, which recomputes X and Y and updates the position.
			this.UpdatePolar();
			// A synchronous empty call at DataBind priority lets pending work at that priority or
			// higher run first, so the bound boxes hold the new values before focus is set.
			var dispatcher = Application.Current.Dispatcher;
			dispatcher.Invoke(DispatcherPriority.DataBind, new Action(delegate() {
			}));

			var focused = false;
			// Basepoint correctors skip X and Y. Otherwise the first enabled box among X, Y, Angle
			// and Length gets focus.
			if (type != CorrectionType.Basepoint) {
				focused = Focus(this.xTextBox) || Focus(this.yTextBox);
			}
			if (!focused && !Focus(this.angleTextBox)) {
				Focus(this.lengthTextBox);
			}
			// Queued at Background priority, so the cursor is redrawn after the dialog has
			// finished its loading work.
			Dispatcher.CurrentDispatcher.BeginInvoke(
				DispatcherPriority.Background,
				new Action(delegate() {
					this.Corrector.UpdateCursor();
				}));
		}

		private void this_Closed(object sender, EventArgs e) {
			this.Corrector.ClearCursor();
		}

		private static void Xy_Changed(DependencyObject depObject, DependencyPropertyChangedEventArgs e) {
			var d = (StandardCorrectorDialog)depObject;
			// Set while the other pair is being recomputed, so a change made from code returns
			// here instead of looping back.
			if (d.updateProcess.IsUpdating) {
				return;
			}
			d.updateProcess.Begin();
			try {
				d.UpdatePolar();
			}
			finally {
				d.updateProcess.End();
			}
		}

		private static void Polar_Changed(DependencyObject depObject, DependencyPropertyChangedEventArgs e) {
			var d = (StandardCorrectorDialog)depObject;
			if (d.updateProcess.IsUpdating) {
				return;
			}
			d.updateProcess.Begin();
			try {
				d.UpdateXy();
			}
			finally {
				d.updateProcess.End();
			}
		}

		private void okButton_Click(Object sender, RoutedEventArgs e) {
			// When validation fails the dialog stays open and Result keeps its previous value.
			if (!ValidationCheckHelper.Validate(this, false)) {
				return;
			}
			this.Result = CorrectionResult.Ok;
			this.DialogResult = true;
		}

		private void ignoreButton_Click(Object sender, RoutedEventArgs e) {
			this.Result = CorrectionResult.Ignore;
			this.DialogResult = true;
		}
	}
}
