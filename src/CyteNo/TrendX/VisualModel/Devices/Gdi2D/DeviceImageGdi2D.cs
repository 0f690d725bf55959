using System.IO;
using System.Windows.Media.Imaging;
using CyteNo.TrendX.Graphics.Gdi;

namespace CyteNo.TrendX.VisualModel.Devices.Gdi2D
{
	/// <summary>
	/// GDI で描く画像を表します。元の画像は最初に使われるときに GDI+ のビットマップへ変換されます。
	/// </summary>
	public sealed class DeviceImageGdi2D : DeviceImage
	{
		readonly object syncRoot = new object();
		BitmapSource source;
		byte[] bits;
		System.Drawing.Bitmap bitmap;

		/// <summary>WPF の画像と、その符号化されたデータから新しいインスタンスを初期化します。</summary>
		/// <param name="source">元の画像。</param>
		/// <param name="bits">元の画像の符号化されたデータ（PNG などのファイルの内容）。ない場合は <see langword="null"/>。</param>
		public DeviceImageGdi2D(BitmapSource source, byte[] bits)
		{
			this.source = source;
			this.bits = bits;
		}

		/// <summary>GDI+ のビットマップから新しいインスタンスを初期化します。ビットマップはこのインスタンスが破棄します。</summary>
		/// <param name="bitmap">ビットマップ。</param>
		/// <param name="bits">ビットマップの符号化されたデータ。ない場合は <see langword="null"/>。</param>
		public DeviceImageGdi2D(System.Drawing.Bitmap bitmap, byte[] bits)
		{
			this.bitmap = bitmap;
			this.bits = bits;
		}

		/// <summary>GDI+ のビットマップを取得します。符号化されたデータがあればそれを、なければ WPF の画像を変換します。</summary>
		/// <returns>ビットマップ。元の画像がない場合や変換できない場合は <see langword="null"/>。</returns>
		public System.Drawing.Bitmap GetBitmap()
		{
			lock (this.syncRoot)
			{
				if (this.bitmap != null)
					return this.bitmap;

				if (this.bits != null)
				{
					using (var stream = new MemoryStream(this.bits))
					using (var decoded = new System.Drawing.Bitmap(stream))
					{
						// ストリームを閉じても使えるように写します。
						this.bitmap = new System.Drawing.Bitmap(decoded);
					}
				}
				else if (this.source != null)
				{
					this.bitmap = BitmapUtility.CreateBitmap(this.source);
				}
				this.source = null;
				this.bits = null;
				return this.bitmap;
			}
		}

		/// <summary>ビットマップを解放します。</summary>
		/// <param name="disposing">マネージ リソースを解放する場合は <see langword="true"/>。</param>
		protected override void Dispose(bool disposing)
		{
			if (disposing && this.bitmap != null)
			{
				this.bitmap.Dispose();
				this.bitmap = null;
			}
			base.Dispose(disposing);
		}
	}
}
