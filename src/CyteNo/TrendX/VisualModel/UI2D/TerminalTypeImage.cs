/*
 * Shows a single TerminalType on one end of the inherited connector image. The attached
 * IsEndTerminal flag from TerminalTypeComboBox decides which end gets it. Coercion callbacks set
 * StartTerminalType and EndTerminalType from TerminalType and leave the other end as None,
 * whatever value was assigned. Any change to TerminalType or IsEndTerminal invalidates both end
 * properties so the coercion runs again.
 */
using System.Windows;
using CyteNo.TrendX.VisualModel.Base2D;

namespace CyteNo.TrendX.VisualModel.UI2D
{
    internal class TerminalTypeImage : BothTerminalTypeImage
    {
        #region Constructors

        public TerminalTypeImage() : base() { }

        #endregion

        #region Properties

        static public readonly DependencyProperty TerminalTypeProperty;
        public TerminalType TerminalType { get { return (TerminalType)GetValue(TerminalTypeProperty); } set { SetValue(TerminalTypeProperty, value); } }

        #endregion

        #region Overrides

        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);
            // IsEndTerminal decides which end is filled, so flipping it must re-coerce both end
            // properties, or the old end would keep the type.
            if (e.Property == TerminalTypeComboBox.IsEndTerminalProperty)
            {
                // InvalidateProperty makes both ends run their coercion callbacks again and pick
                // up the new TerminalType or IsEndTerminal value.
                InvalidateProperty(StartTerminalTypeProperty);
                InvalidateProperty(EndTerminalTypeProperty);
            }
            if (e.Property == TerminalTypeProperty)
            {
                InvalidateProperty(StartTerminalTypeProperty);
                InvalidateProperty(EndTerminalTypeProperty);
            }
        }

        #endregion

        #region Shared Members

        static TerminalTypeImage()
        {
            TerminalTypeProperty = DependencyProperty.Register("TerminalType", typeof(TerminalType), typeof(TerminalTypeImage), new FrameworkPropertyMetadata(TerminalType.None, FrameworkPropertyMetadataOptions.AffectsRender));

            // Adds coercion only for this subtype. The base class still treats the two ends as
            // independent, settable properties.
            StartTerminalTypeProperty.OverrideMetadata(typeof(TerminalTypeImage), new FrameworkPropertyMetadata(TerminalType.None, FrameworkPropertyMetadataOptions.AffectsRender, null, StartTerminalTypeCoerceValue));
            EndTerminalTypeProperty.OverrideMetadata(typeof(TerminalTypeImage), new FrameworkPropertyMetadata(TerminalType.None, FrameworkPropertyMetadataOptions.AffectsRender, null, EndTerminalTypeCoerceValue));
        }

        private static object StartTerminalTypeCoerceValue(DependencyObject d, object baseValue)
        {
            TerminalTypeImage selectorBox = (TerminalTypeImage)d;
            bool isEndTerminal = TerminalTypeComboBox.GetIsEndTerminal(d);
            // The assigned base value is ignored. When IsEndTerminal is false, the start end shows
            // TerminalType; otherwise it shows None.
            return isEndTerminal ? TerminalType.None : selectorBox.TerminalType;
        }

        private static object EndTerminalTypeCoerceValue(DependencyObject d, object baseValue)
        {
            TerminalTypeImage selectorBox = (TerminalTypeImage)d;
            bool isEndTerminal = TerminalTypeComboBox.GetIsEndTerminal(d);
            // The mirror of the start coercion, so exactly one end carries TerminalType and the
            // other is None.
            return isEndTerminal ? selectorBox.TerminalType : TerminalType.None;
        }

        #endregion
    }
}
