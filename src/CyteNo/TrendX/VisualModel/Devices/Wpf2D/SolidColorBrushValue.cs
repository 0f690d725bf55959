/*
 * Holds a SolidColorBrush as a cacheable value for ResourceCacher; disposing it releases nothing,
 * because Dispose is empty.
 */
using System.Windows.Media;
using CyteNo.TrendX.Framework;

namespace CyteNo.TrendX.VisualModel.Devices.Wpf2D
{
    public sealed class SolidColorBrushValue : ResourceCacherValue
    {
        public readonly SolidColorBrush Value;
        internal SolidColorBrushValue(SolidColorBrush value)
        {
            Value = value;
        }

        protected override void Dispose(bool disposing)
        {

        }
    }
}
