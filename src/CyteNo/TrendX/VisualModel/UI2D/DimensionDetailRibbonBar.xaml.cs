/*
 * Defines an abstract ribbon bar base whose state is a set of boolean WPF dependency properties
 * for dimension detail options, each read and written through GetValue and SetValue so that XAML
 * bindings, styles and defaults apply. The visibility properties and IsNullEnabled default to
 * fixed values and bind one way unless a binding says otherwise. The two flag properties are
 * registered to bind two way by default, so a checked state the user changes flows back to the
 * bound source.
 */
using System.Windows;
using CyteNo.TrendX.VisualModel.UI;
using CyteNo.TrendX.VisualModel.UI.Selecting;
using CyteNo.TrendX.VisualModel.Elements2D;

namespace CyteNo.TrendX.VisualModel.UI2D
{
	/// <summary>
	/// DimensionDetailRibbonBar.xaml の相互作用ロジック
	/// </summary>
	public abstract partial class DimensionDetailRibbonBar : CommandRibbonBar
	{
		/// <summary>
		/// 寸法値が存在されているか<br/>
		/// Is null enabled
		/// </summary>
		public static readonly DependencyProperty IsNullEnabledProperty = DependencyProperty.Register(
			"IsNullEnabled",
			typeof(bool),
			typeof(DimensionDetailRibbonBar),
			new UIPropertyMetadata(true));
		/// <summary>
		/// 始点端末Visible<br/>
		/// Start terminal visible
		/// </summary>
		public static readonly DependencyProperty StartTerminalIsVisibleProperty = DependencyProperty.Register(
			"StartTerminalIsVisible",
			typeof(bool),
			typeof(DimensionDetailRibbonBar),
			new UIPropertyMetadata(true));
		/// <summary>
		/// 終点端末Visible<br/>
		/// End terminal visible
		/// </summary>
		public static readonly DependencyProperty EndTerminalIsVisibleProperty = DependencyProperty.Register(
			"EndTerminalIsVisible",
			typeof(bool),
			typeof(DimensionDetailRibbonBar),
			new UIPropertyMetadata(true));
		/// <summary>
		/// 基準点使用Visible<br/>
		/// </summary>
		public static readonly DependencyProperty UseReferenceVisibleProperty = DependencyProperty.Register(
			"UseReferenceVisible",
			typeof(bool),
			typeof(DimensionDetailRibbonBar),
			new UIPropertyMetadata(false));
		/// <summary>
		/// 基準点使用フラグ<br/>
		/// </summary>
		public static readonly DependencyProperty UseReferenceFlagProperty = DependencyProperty.Register(
			"UseReferenceFlag",
			typeof(bool),
			typeof(DimensionDetailRibbonBar),
			new FrameworkPropertyMetadata(
				false,
				FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));
		/// <summary>
		/// 寸法方向固定Visible<br/>
		/// </summary>
		public static readonly DependencyProperty OrderReferenceDirectionVisibleProperty = DependencyProperty.Register(
			"OrderReferenceDirectionVisible",
			typeof(bool),
			typeof(DimensionDetailRibbonBar),
			new UIPropertyMetadata(false));
		/// <summary>
		/// 寸法方向固定フラグ<br/>
		/// </summary>
		public static readonly DependencyProperty OrderReferenceDirectionFlagProperty = DependencyProperty.Register(
			"OrderReferenceDirectionFlag",
			typeof(bool),
			typeof(DimensionDetailRibbonBar),
			new FrameworkPropertyMetadata(
				false,
				FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));
		/// <summary>
		/// Registered with a default of true and no BindsTwoWayByDefault option, so unlike
		/// OrderReferenceDirectionFlag a binding to it stays one way unless the binding sets Mode
		/// explicitly.
		/// </summary>
		public static readonly DependencyProperty IsEnabledOrderReferenceDirectionFlagProperty = DependencyProperty.Register(
			"IsEnabledOrderReferenceDirectionFlag",
			typeof(bool),
			typeof(DimensionDetailRibbonBar),
			new FrameworkPropertyMetadata(
				true));
		/// <summary>
		/// コンストラクタ<br/>
		/// Constructor
		/// </summary>
		public DimensionDetailRibbonBar()
		{
			// Loads the XAML half of this partial class; any named element declared there is null
			// until this call returns.
			InitializeComponent();
		}




		/// <summary>
		/// 寸法値が存在するか<br/>
		/// Is null enabled
		/// </summary>
		public bool IsNullEnabled
		{
			// WPF bindings and XAML setters call GetValue and SetValue directly and skip this
			// wrapper, so logic added to these accessors would not run for bound values; use
			// property metadata callbacks instead.
			get { return (bool)GetValue(IsNullEnabledProperty); }
			set { SetValue(IsNullEnabledProperty, value); }
		}

		/// <summary>
		/// 始点端末<br/>
		/// Start terminal visible
		/// </summary>
		public bool StartTerminalIsVisible
		{
			get { return (bool)GetValue(StartTerminalIsVisibleProperty); }
			set { SetValue(StartTerminalIsVisibleProperty, value); }
		}

		/// <summary>
		/// 終点端末<br/>
		/// End terminal visible
		/// </summary>
		public bool EndTerminalIsVisible
		{
			get { return (bool)GetValue(EndTerminalIsVisibleProperty); }
			set { SetValue(EndTerminalIsVisibleProperty, value); }
		}

		/// <summary>
		/// 基準点使用Visible<br/>
		/// Use reference visible
		/// </summary>
		public bool UseReferenceVisible
		{
			get { return (bool)GetValue(UseReferenceVisibleProperty); }
			set { SetValue(UseReferenceVisibleProperty, value); }
		}

		/// <summary>
		/// 基準点使用<br/>
		/// Use reference flag
		/// </summary>
		public bool UseReferenceFlag
		{
			// Because the property binds two way by default, a plain binding on this flag writes
			// user changes back to its source.
			get { return (bool)GetValue(UseReferenceFlagProperty); }
			set { SetValue(UseReferenceFlagProperty, value); }
		}

		/// <summary>
		/// 寸法方向固定Visible<br/>
		/// </summary>
		public bool OrderReferenceDirectionVisible
		{
			get { return (bool)GetValue(OrderReferenceDirectionVisibleProperty); }
			set { SetValue(OrderReferenceDirectionVisibleProperty, value); }
		}

		/// <summary>
		/// 寸法方向固定フラグ<br/>
		/// </summary>
		public bool OrderReferenceDirectionFlag
		{
			// Binds two way by default like UseReferenceFlag, and it is registered separately from
			// IsEnabledOrderReferenceDirectionFlag.
			get { return (bool)GetValue(OrderReferenceDirectionFlagProperty); }
			set { SetValue(OrderReferenceDirectionFlagProperty, value); }
		}

		/// <summary>
		/// Defaults to true; no property-changed callback is registered, so setting it does not
		/// trigger any code of its own in this class.
		/// </summary>
		public bool IsEnabledOrderReferenceDirectionFlag
		{
			get { return (bool)GetValue(IsEnabledOrderReferenceDirectionFlagProperty); }
			set { SetValue(IsEnabledOrderReferenceDirectionFlagProperty, value); }
		}
	}
}
