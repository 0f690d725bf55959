/*
 * Declares an abstract ribbon bar for directional dimensions. It carries the same five
 * reference-line and data-order properties as DimensionRibbonBar, plus its own IsNullEnabled flag.
 * The five shared properties come from adding this type as an owner of the properties defined on
 * DimensionDetailRibbonBar, so one property identity serves each bar. IsNullEnabled is registered
 * fresh and belongs to this class alone. Each public property is a thin wrapper over GetValue and
 * SetValue, and all per-type defaults are set in the static constructor.
 */
namespace CyteNo.TrendX.VisualModel.UI2D
{
    using System.Windows;
    using System.Windows.Controls;

    /// <summary>
    /// 方向付き寸法リボンバーを表すクラスです。
    /// </summary>
    public abstract partial class DirectionalDimensionRibbonBar
        : CyteNo.TrendX.VisualModel.UI.CommandRibbonBar
    {
        /// <summary>
        /// <see cref="DirectionalDimensionRibbonBar.IsNullEnabled"/>の依存プロパティを表します。
        /// </summary>
        public static readonly DependencyProperty IsNullEnabledProperty;
        /// <summary>
        /// <see cref="DirectionalDimensionRibbonBar.UseReferenceVisible"/>の依存プロパティを表します。
        /// </summary>
        public static readonly DependencyProperty UseReferenceVisibleProperty;
        /// <summary>
        /// <see cref="DirectionalDimensionRibbonBar.UseReferenceFlag"/>の依存プロパティを表します。
        /// </summary>
        public static readonly DependencyProperty UseReferenceFlagProperty;
        /// <summary>
        /// <see cref="DirectionalDimensionRibbonBar.OrderReferenceDirectionVisible"/>の依存プロパティを表します。
        /// </summary>
        public static readonly DependencyProperty OrderReferenceDirectionVisibleProperty;
        /// <summary>
        /// <see cref="DirectionalDimensionRibbonBar.OrderReferenceDirectionFlag"/>の依存プロパティを表します。
        /// </summary>
        public static readonly DependencyProperty OrderReferenceDirectionFlagProperty;
        /// <summary>
        /// <see cref="DirectionalDimensionRibbonBar.IsEnabledOrderReferenceDirectionFlag"/>の依存プロパティを表します。
        /// </summary>
        public static readonly DependencyProperty IsEnabledOrderReferenceDirectionFlagProperty;          
        

        /// <summary>
        /// 静的フィールドの初期化を行います。
        /// </summary>
        static DirectionalDimensionRibbonBar()
        {
            #region IsNullEnabledProperty

            // Registered under the name IsNullEnabled, which must stay equal to the CLR property
            // name for XAML to resolve it. It defaults to true, and because it uses plain
            // UIPropertyMetadata, bindings on it are one-way unless the binding sets a mode.
            IsNullEnabledProperty = DependencyProperty.Register(
                "IsNullEnabled",
                typeof(bool),
                typeof(DirectionalDimensionRibbonBar),
                new UIPropertyMetadata(true));
            
            #endregion
            
            // With no metadata argument, visibility keeps whatever default and options the
            // property has on DimensionDetailRibbonBar.
            UseReferenceVisibleProperty = DimensionDetailRibbonBar.UseReferenceVisibleProperty.AddOwner(typeof(DirectionalDimensionRibbonBar));
            // The false default and two-way binding set here apply only when the property is read
            // on this type. DimensionDetailRibbonBar and DimensionRibbonBar keep their own
            // metadata for the same property.
            UseReferenceFlagProperty = DimensionDetailRibbonBar.UseReferenceFlagProperty.AddOwner(typeof(DirectionalDimensionRibbonBar), new FrameworkPropertyMetadata(
                false,
                FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

            OrderReferenceDirectionVisibleProperty = DimensionDetailRibbonBar.OrderReferenceDirectionVisibleProperty.AddOwner(typeof(DirectionalDimensionRibbonBar));
            OrderReferenceDirectionFlagProperty = DimensionDetailRibbonBar.OrderReferenceDirectionFlagProperty.AddOwner(typeof(DirectionalDimensionRibbonBar), new FrameworkPropertyMetadata(
                false,
                FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));
            // DimensionRibbonBar defaults this shared property to true, but this bar starts with
            // it false, so IsEnabledOrderReferenceDirectionFlag reads false until a style, binding
            // or SetValue changes it.
            IsEnabledOrderReferenceDirectionFlagProperty = DimensionDetailRibbonBar.IsEnabledOrderReferenceDirectionFlagProperty.AddOwner(typeof(DirectionalDimensionRibbonBar), 
                new FrameworkPropertyMetadata(false));
        }

        /// <summary>
        /// クラスの初期化を行います。
        /// </summary>
        public DirectionalDimensionRibbonBar()
        {
            // IsNullEnabledProperty and the five shared property fields are already assigned here,
            // because the static constructor runs before the first instance constructor.
            this.InitializeComponent();
        }

        #region パブリック プロパティ

        #region IsNullEnabled

        /// <summary>
        /// Null値の有効性を取得または設定する論理値。
        /// </summary>
        public bool IsNullEnabled
        {
            get
            {
                // The unboxing cast expects a bool. IsNullEnabled is registered with typeof(bool),
                // so the property system rejects a value of another type at SetValue instead of at
                // this cast.
                return (bool)this.GetValue(IsNullEnabledProperty);
            }

            set
            {
                // SetValue stores a local value, which takes precedence over style and default
                // values. Bindings and XAML bypass this setter, so checks added here would not run
                // for them.
                this.SetValue(IsNullEnabledProperty, value);
            }
        }

        #endregion

        /// <summary>
        /// 寸法補助線の可視性を取得または設定する論理値。
        /// </summary>
        public bool UseReferenceVisible
        {
            get
            {
                return (bool)this.GetValue(UseReferenceVisibleProperty);
            }

            set
            {
                this.SetValue(UseReferenceVisibleProperty, value);
            }
        }

        /// <summary>
        /// 寸法補助線の有無を取得または設定する論理値。
        /// </summary>
        public bool UseReferenceFlag
        {
            get
            {
                return (bool)this.GetValue(UseReferenceFlagProperty);
            }

            set
            {
                this.SetValue(UseReferenceFlagProperty, value);
            }
        }

        /// <summary>
        /// データ順の可向性を取得または設定する論理値。
        /// </summary>
        public bool OrderReferenceDirectionVisible
        {
            get
            {
                return (bool)this.GetValue(OrderReferenceDirectionVisibleProperty);
            }

            set
            {
                this.SetValue(OrderReferenceDirectionVisibleProperty, value);
            }
        }

        /// <summary>
        /// データ順の向きの有無を取得または設定する論理値。
        /// </summary>
        public bool OrderReferenceDirectionFlag
        {
            get
            {
                return (bool)this.GetValue(OrderReferenceDirectionFlagProperty);
            }

            set
            {
                this.SetValue(OrderReferenceDirectionFlagProperty, value);
            }
        }

        /// <summary>
        /// データ順の向きの有効性を取得または設定する論理値。
        /// </summary>
        public bool IsEnabledOrderReferenceDirectionFlag
        {
            get
            {
                return (bool)this.GetValue(IsEnabledOrderReferenceDirectionFlagProperty);
            }

            set
            {
                this.SetValue(IsEnabledOrderReferenceDirectionFlagProperty, value);
            }
        }
        
        #endregion
    }
}
