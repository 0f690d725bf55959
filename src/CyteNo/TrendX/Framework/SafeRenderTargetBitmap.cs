using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace CyteNo.TrendX.Framework
{
	/// <summary>
	/// 複数の描画先から描かれる <see cref="RenderTargetBitmap"/> を包み、描画を 1 つずつ順に行います。
	/// </summary>
	public sealed class SafeRenderTargetBitmap
	{
		readonly RenderTargetBitmap bitmap;

		/// <summary>ビットマップを包みます。</summary>
		/// <param name="bitmap">ビットマップ。</param>
		public SafeRenderTargetBitmap(RenderTargetBitmap bitmap)
		{
			this.bitmap = bitmap;
		}

		/// <summary>新しいビットマップを作成して包みます。</summary>
		/// <param name="pixelWidth">幅（ピクセル）。</param>
		/// <param name="pixelHeight">高さ（ピクセル）。</param>
		/// <param name="dpiX">横の解像度。</param>
		/// <param name="dpiY">縦の解像度。</param>
		/// <param name="pixelFormat">ピクセル形式。</param>
		public SafeRenderTargetBitmap(int pixelWidth, int pixelHeight, double dpiX, double dpiY, PixelFormat pixelFormat)
			: this(new RenderTargetBitmap(pixelWidth, pixelHeight, dpiX, dpiY, pixelFormat))
		{
		}

		/// <summary>横の解像度を取得します。</summary>
		public double DpiX
		{
			get { return this.bitmap.DpiX; }
		}

		/// <summary>縦の解像度を取得します。</summary>
		public double DpiY
		{
			get { return this.bitmap.DpiY; }
		}

		/// <summary>ビジュアルをビットマップへ描きます。同時に描かれることはありません。</summary>
		/// <param name="visual">描くビジュアル。</param>
		public void Render(Visual visual)
		{
			lock (this.bitmap)
			{
				this.bitmap.Render(visual);
			}
		}

		/// <summary>包んでいるビットマップを取り出します。</summary>
		/// <param name="bitmap">包んだビットマップ。</param>
		public static explicit operator RenderTargetBitmap(SafeRenderTargetBitmap bitmap)
		{
			return bitmap.bitmap;
		}
	}
}
