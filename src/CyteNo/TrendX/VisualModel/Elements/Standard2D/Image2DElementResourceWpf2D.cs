using System.Windows.Media.Imaging;
using CyteNo.TrendX.VisualModel.Devices.Wpf2D;

namespace CyteNo.TrendX.VisualModel.Elements.Standard2D
{
	/// <summary>
	/// WPF による <see cref="Image2DElement"/> のリソースを表します。
	/// </summary>
	public sealed class Image2DElementResourceWpf2D : ElementResource
	{
		/// <summary>
		/// イメージです。
		/// </summary>
		private DeviceImageWpf2D image;

		/// <summary>
		/// 凍結済みのビットマップを指定してインスタンスを初期化します。
		/// </summary>
		/// <param name="source">画像のビットマップ。ない場合は null。</param>
		public Image2DElementResourceWpf2D(BitmapSource source)
		{
			this.image = new DeviceImageWpf2D(source);
		}

		/// <summary>
		/// イメージを取得します。
		/// </summary>
		internal DeviceImageWpf2D Image
		{
			get { return this.image; }
		}

		/// <summary>
		/// 派生クラスで、マネージ リソースの破棄およびアンマネージ リソースの解放またはリセットを行います。
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (!disposing || this.image == null)
			{
				return;
			}
			this.image.Dispose();
			this.image = null;
		}
	}
}
