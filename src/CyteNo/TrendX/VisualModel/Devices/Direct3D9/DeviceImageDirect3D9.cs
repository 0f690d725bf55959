using System.Windows.Media.Imaging;

namespace CyteNo.TrendX.VisualModel.Devices.Direct3D9
{
	/// <summary>
	/// Direct3D 9 のテクスチャの元になる画像と、その符号化されたバイト列を保持します。
	/// </summary>
	public sealed class DeviceImageDirect3D9 : DeviceImage
	{
		readonly BitmapSource source;
		readonly byte[] bits;

		/// <summary>元の画像と、その符号化されたバイト列を指定して初期化します。</summary>
		public DeviceImageDirect3D9(BitmapSource source, byte[] bits)
		{
			this.source = source;
			this.bits = bits;
		}
	}
}
