/*
 * Wraps a WPF BitmapSource as a DeviceImage so Wpf2D code can read it through Bitmap; the
 * constructor stores the reference as given.
 */
using System.Windows.Media.Imaging;

namespace CyteNo.TrendX.VisualModel.Devices.Wpf2D
{
    /// <summary>
    /// <see cref="DeviceImageWpf2D"/>
    /// </summary>
    public sealed class DeviceImageWpf2D : DeviceImage
    {
        readonly BitmapSource _bitmap;

        /// <summary>
        /// <see cref="DeviceImageWpf2D"/>
        /// </summary>
        public DeviceImageWpf2D(BitmapSource bitmap)
        {
            _bitmap = bitmap;
        }

        public BitmapSource Bitmap { get { return _bitmap; } }
    }
}
