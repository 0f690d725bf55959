/*
 * Abstract WPF ribbon bar that stays collapsed unless both terminal flags are true, enforced by
 * coercing the inherited Visibility property. Changing either flag re-runs that coercion and
 * clears the cached ribbon sizes. IsNullEnabled is fixed per subclass through the constructor and
 * exposed read-only.
 */
namespace CyteNo.TrendX.VisualModel.UI2D
{
    #region
    using System;
    using System.Windows;
    using CyteNo.TrendX.Controls;
    using CyteNo.TrendX.VisualModel.UI;
    #endregion

    public abstract partial class TerminalTypeRibbonBar : CommandRibbonBar
    {
        public static readonly DependencyProperty StartTerminalIsVisibleProperty =
            DependencyProperty.Register(
            "StartTerminalIsVisible",
            typeof(bool),
            typeof(TerminalTypeRibbonBar),
            new UIPropertyMetadata(false, (d, e) =>
            {
                // Invalidating Visibility re-runs the coercion below so the new flag value takes
                // effect at once.
                d.InvalidateProperty(VisibilityProperty);
                var ribbonBar = (RibbonBar)d;
                ribbonBar.ClearRibbonSizesCash();
            }));

        public static readonly DependencyProperty EndTerminalIsVisibleProperty =
            DependencyProperty.Register(
            "EndTerminalIsVisible",
            typeof(bool),
            typeof(TerminalTypeRibbonBar),
            new UIPropertyMetadata(false, (d, e) =>
            {
                d.InvalidateProperty(VisibilityProperty);
                var ribbonBar = (RibbonBar)d;
                ribbonBar.ClearRibbonSizesCash();
            }));

        static TerminalTypeRibbonBar()
        {
            // Coercion overrides any set Visibility: Start true with End false gives Collapsed,
            // and both true passes the base value through. Both flags default to false, so a new
            // bar starts collapsed.
            VisibilityProperty.OverrideMetadata(
                typeof(TerminalTypeRibbonBar),
                new FrameworkPropertyMetadata(
                (PropertyChangedCallback)null,
                (d, baseValue) =>
                {
                    var page = (TerminalTypeRibbonBar)d;
                    if (!page.StartTerminalIsVisible || !page.EndTerminalIsVisible)
                    {
                        return Visibility.Collapsed;
                    }

                    return baseValue;
                }));
        }

        protected TerminalTypeRibbonBar(Boolean isNullEnabled)
        {
            // This is set before InitializeComponent, so it already holds the constructor's value
            // while the XAML content loads.
            this.SetValue(IsNullEnabledProperty, isNullEnabled);
            this.InitializeComponent();
        }

        public Boolean StartTerminalIsVisible
        {
            get
            {
                return (Boolean)this.GetValue(StartTerminalIsVisibleProperty);
            }

            set
            {
                base.SetValue(StartTerminalIsVisibleProperty, value);
            }
        }

        public Boolean EndTerminalIsVisible
        {
            get
            {
                return (Boolean)this.GetValue(EndTerminalIsVisibleProperty);
            }

            set
            {
                base.SetValue(EndTerminalIsVisibleProperty, value);
            }
        }

        /// <summary>
        /// AddOwner reuses MarkerAngleSizeRibbonBar's property identity. The field is private and
        /// the CLR property has only a getter, so within this class only the constructor sets it.
        /// </summary>
        private static readonly DependencyProperty IsNullEnabledProperty = MarkerAngleSizeRibbonBar.IsNullEnabledProperty.AddOwner(typeof(TerminalTypeRibbonBar));

        public Boolean IsNullEnabled
        {
            get
            {
                return (Boolean)base.GetValue(IsNullEnabledProperty);
            }
        }
    }
}
