namespace CyteNo.TrendX.Data.NotationManager.UI
{
	using System;
	using System.Windows;
	using System.Windows.Data;
	using CyteNo.TrendX.Controls;

	/// <summary>
	/// The base of the text boxes that show a number by a notation of the <see cref="NotationManager"/>
	/// handed down by <see cref="NotationUIService"/>: the notation for the box's
	/// <see cref="NotationSituation"/> and <see cref="NotationPurpose"/> converts its value to text and
	/// reads typed text back, which must lie between <see cref="MinValue"/> and <see cref="MaxValue"/>.
	/// </summary>
	public abstract class NotationValueTextBoxBase : TextBoxEx
	{
		/// <summary>Identifies the inherited notation manager of the box.</summary>
		public static readonly DependencyProperty NotationManagerProperty = NotationUIService.NotationManagerProperty.AddOwner(
			typeof(NotationValueTextBoxBase), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.Inherits, OnNotationChanged));

		/// <summary>Identifies the <see cref="NotationPurpose"/> dependency property.</summary>
		public static readonly DependencyProperty NotationPurposeProperty = DependencyProperty.Register(
			"NotationPurpose", typeof(NotationPurpose), typeof(NotationValueTextBoxBase), new FrameworkPropertyMetadata(NotationPurpose.None, OnNotationChanged));

		/// <summary>Identifies the <see cref="NotationSituation"/> dependency property.</summary>
		public static readonly DependencyProperty NotationSituationProperty = DependencyProperty.Register(
			"NotationSituation", typeof(NotationSituation), typeof(NotationValueTextBoxBase), new FrameworkPropertyMetadata(NotationSituations.Normal, OnNotationChanged));

		/// <summary>Identifies the <see cref="MinValue"/> dependency property.</summary>
		public static readonly DependencyProperty MinValueProperty = DependencyProperty.Register(
			"MinValue", typeof(double?), typeof(NotationValueTextBoxBase), new FrameworkPropertyMetadata(null, OnRuleChanged));

		/// <summary>Identifies the <see cref="MaxValue"/> dependency property.</summary>
		public static readonly DependencyProperty MaxValueProperty = DependencyProperty.Register(
			"MaxValue", typeof(double?), typeof(NotationValueTextBoxBase), new FrameworkPropertyMetadata(null, OnRuleChanged));

		/// <summary>Identifies the <see cref="AllowsZero"/> dependency property.</summary>
		public static readonly DependencyProperty AllowsZeroProperty = DependencyProperty.Register(
			"AllowsZero", typeof(bool), typeof(NotationValueTextBoxBase), new FrameworkPropertyMetadata(true, OnRuleChanged));

		private readonly EventHandler notationManagerChanged;
		private NotationManager subscribedManager;
		private Binding textBinding;

		/// <summary>
		/// Initializes a new instance.
		/// </summary>
		protected NotationValueTextBoxBase()
		{
			// the manager holds its handlers weakly: the box keeps its own alive
			this.notationManagerChanged = (sender, e) => this.UpdateNotation();
			this.Loaded += this.this_Loaded;
		}

		/// <summary>Gets or sets what the value stands for (a length, an angle, ...), which chooses the notation.</summary>
		public NotationPurpose NotationPurpose
		{
			get { return (NotationPurpose)this.GetValue(NotationPurposeProperty); }
			set { this.SetValue(NotationPurposeProperty, value); }
		}

		/// <summary>Gets or sets where the value is (in the model, on the sheet, ...), which chooses the notation set.</summary>
		public NotationSituation NotationSituation
		{
			get { return (NotationSituation)this.GetValue(NotationSituationProperty); }
			set { this.SetValue(NotationSituationProperty, value); }
		}

		/// <summary>Gets or sets the least value that may be typed; null: no limit.</summary>
		public double? MinValue
		{
			get { return (double?)this.GetValue(MinValueProperty); }
			set { this.SetValue(MinValueProperty, value); }
		}

		/// <summary>Gets or sets the greatest value that may be typed; null: no limit.</summary>
		public double? MaxValue
		{
			get { return (double?)this.GetValue(MaxValueProperty); }
			set { this.SetValue(MaxValueProperty, value); }
		}

		/// <summary>Gets or sets whether zero may be typed.</summary>
		public bool AllowsZero
		{
			get { return (bool)this.GetValue(AllowsZeroProperty); }
			set { this.SetValue(AllowsZeroProperty, value); }
		}

		/// <summary>
		/// Gets the notation that the box writes and reads by now; null without a notation manager
		/// (the value is then written plainly).
		/// </summary>
		public UINotation CurrentUINotation { get; private set; }

		/// <summary>Removes the lower limit.</summary>
		public void ResetMinValue()
		{
			this.ClearValue(MinValueProperty);
		}

		/// <summary>Removes the upper limit.</summary>
		public void ResetMaxValue()
		{
			this.ClearValue(MaxValueProperty);
		}

		/// <summary>
		/// Makes the binding of the box's text to its value, by <see cref="CurrentUINotation"/>; null: the text is not bound.
		/// </summary>
		internal abstract Binding MakeBinding();

		/// <summary>
		/// Binds the text to the value again, after the notation or the range changed. A text that
		/// the box's user has bound himself keeps his binding.
		/// </summary>
		internal virtual void UpdateTextBindingCore()
		{
			var current = BindingOperations.GetBindingBase(this, TextProperty);
			if (current != null && current != this.textBinding)
			{
				return;
			}
			this.textBinding = this.MakeBinding();
			if (this.textBinding == null)
			{
				BindingOperations.ClearBinding(this, TextProperty);
			}
			else
			{
				this.SetBinding(TextProperty, this.textBinding);
			}
		}

		/// <summary>
		/// Applies the box's style for ribbon bars, when it stands on one.
		/// </summary>
		protected virtual void SetStyleOnRibbonBar()
		{
		}

		protected override void OnInitialized(EventArgs e)
		{
			base.OnInitialized(e);
			this.UpdateNotation();
		}

		private static void OnNotationChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			var box = (NotationValueTextBoxBase)d;
			if (box.IsInitialized)
			{
				box.UpdateNotation();
			}
		}

		private static void OnRuleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			var box = (NotationValueTextBoxBase)d;
			if (box.IsInitialized)
			{
				box.UpdateTextBindingCore();
			}
		}

		/// <summary>
		/// Takes the notation for the situation and purpose from the manager (the first of its loop) and binds the text by it.
		/// </summary>
		private void UpdateNotation()
		{
			var manager = (NotationManager)this.GetValue(NotationManagerProperty);
			if (this.subscribedManager != manager)
			{
				if (this.subscribedManager != null)
				{
					this.subscribedManager.Changed -= this.notationManagerChanged;
				}
				this.subscribedManager = manager;
				if (manager != null)
				{
					manager.Changed += this.notationManagerChanged;
				}
			}
			var loop = manager == null || this.NotationSituation == null ? null : manager.GetUINotationLoop(this.NotationSituation, this.NotationPurpose);
			this.CurrentUINotation = loop == null ? null : loop.GetNextNotation(null);
			this.UpdateTextBindingCore();
		}

		private void this_Loaded(object sender, RoutedEventArgs e)
		{
			if (ControlHelper.FindAncestor<RibbonBar>(this) != null)
			{
				this.SetStyleOnRibbonBar();
			}
		}

		/// <summary>
		/// The converter of the value to the notation's text (as <see cref="ToStringConverter"/>).
		/// </summary>
		internal sealed class DateTimeStringConverter : ToStringConverter
		{
			public DateTimeStringConverter(UINotation notation, NotationValueTextBoxBase box)
				: base(notation, box)
			{
			}
		}

		/// <summary>
		/// The rule that the typed text must pass (as <see cref="BindingValueValidationRule"/>).
		/// </summary>
		internal sealed class DateTimeStringValidationRule : BindingValueValidationRule
		{
			public DateTimeStringValidationRule(UINotation notation, NotationValueTextBoxBase box, double? minValue, double? maxValue, bool allowsZero)
				: base(notation, box, minValue, maxValue, allowsZero)
			{
			}
		}
	}
}
