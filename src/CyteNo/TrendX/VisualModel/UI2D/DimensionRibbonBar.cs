/*
 * Declares an abstract ribbon bar with five bool dependency properties for dimension reference
 * lines and data-order direction. The static constructor does not register new properties. It adds
 * this type as an extra owner of the properties already defined on DimensionDetailRibbonBar, so
 * both bars share the same DependencyProperty identities, and bindings or styles keyed on them
 * apply to either. Each CLR property only wraps GetValue and SetValue, and the defaults and
 * binding modes live in the static constructor.
 */
namespace CyteNo.TrendX.VisualModel.UI2D
{
    using System.Windows;
    using System.Windows.Controls;

    /// <summary>
    /// 寸法リボンバーを表すクラスです。
    /// </summary>
    public abstract partial class DimensionRibbonBar
        : CyteNo.TrendX.VisualModel.UI.CommandRibbonBar
    {
        /// <summary>
        /// <see cref="DimensionRibbonBar.UseReferenceVisible"/>の依存プロパティを表します。
        /// </summary>
        public static readonly DependencyProperty UseReferenceVisibleProperty;
        /// <summary>
        /// <see cref="DimensionRibbonBar.UseReferenceFlag"/>の依存プロパティを表します。
        /// </summary>
        public static readonly DependencyProperty UseReferenceFlagProperty;
        /// <summary>
        /// <see cref="DimensionRibbonBar.OrderReferenceDirectionVisible"/>の依存プロパティを表します。
        /// </summary>
        public static readonly DependencyProperty OrderReferenceDirectionVisibleProperty;
        /// <summary>
        /// <see cref="DimensionRibbonBar.OrderReferenceDirectionFlag"/>の依存プロパティを表します。
        /// </summary>
        public static readonly DependencyProperty OrderReferenceDirectionFlagProperty;
        /// <summary>
        /// <see cref="DimensionRibbonBar.IsEnabledOrderReferenceDirectionFlag"/>の依存プロパティを表します。
        /// </summary>
        public static readonly DependencyProperty IsEnabledOrderReferenceDirectionFlagProperty;            

        /// <summary>
        /// 静的フィールドの初期化を行います。
        /// </summary>
        static DimensionRibbonBar()
        {
            // Without a metadata argument, AddOwner leaves this type with the metadata the
            // property was given on DimensionDetailRibbonBar, so its default value and options are
            // decided there, not here.
            UseReferenceVisibleProperty = DimensionDetailRibbonBar.UseReferenceVisibleProperty.AddOwner(typeof(DimensionRibbonBar));
            // Metadata passed here overrides the shared property's metadata for this owner only.
            // The flag starts false, and a binding on it is two-way unless the binding names
            // another mode, so a change made in the bar is written back to the bound source.
            UseReferenceFlagProperty = DimensionDetailRibbonBar.UseReferenceFlagProperty.AddOwner(typeof(DimensionRibbonBar), new FrameworkPropertyMetadata(
                false,
                FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

            OrderReferenceDirectionVisibleProperty = DimensionDetailRibbonBar.OrderReferenceDirectionVisibleProperty.AddOwner(typeof(DimensionRibbonBar));
            OrderReferenceDirectionFlagProperty = DimensionDetailRibbonBar.OrderReferenceDirectionFlagProperty.AddOwner(typeof(DimensionRibbonBar), new FrameworkPropertyMetadata(
                false,
                FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));
            // No two-way option is given, and this bar defaults the shared property to true,
            // whereas DirectionalDimensionRibbonBar gives the same property a default of false.
            IsEnabledOrderReferenceDirectionFlagProperty = DimensionDetailRibbonBar.IsEnabledOrderReferenceDirectionFlagProperty.AddOwner(typeof(DimensionRibbonBar), 
                new FrameworkPropertyMetadata(true));
        }

        /// <summary>
        /// クラスの初期化を行います。
        /// </summary>
        public DimensionRibbonBar()
        {
            // All five property fields are assigned before this runs, because C# runs the static
            // constructor before the first instance constructor.
            this.InitializeComponent();
        }

        #region パブリック プロパティ

        /// <summary>
        /// 寸法補助線の可視性を取得または設定する論理値。
        /// </summary>
        public bool UseReferenceVisible
        {
            get
            {
                // WPF bindings and XAML attribute setters read and write the dependency property
                // directly without calling these accessors, so logic added to a getter or setter
                // here would be skipped for bound or markup-set values.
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
