namespace CyteNo.TrendX.VisualModel
{
	using System.Windows;
	using System.Windows.Media;
	using System.Windows.Media.Imaging;

	public abstract partial class Material
	{
		/// <summary>コレクションの一覧に並べる縮小画像の一辺 (画素) です。</summary>
		private const int ThumbnailSize = 64;

		/// <summary>
		/// マテリアルの見本 (<see cref="CreatePreviewBrush"/> のブラシを下から重ね、枠を描くものは枠も) の縮小画像を作ります。
		/// </summary>
		/// <param name="material">マテリアル。null なら縮小画像はありません。</param>
		/// <param name="model">マテリアルを使うモデル (画像や記号を引きます)。</param>
		/// <returns>縮小画像 (<see cref="BitmapSource"/>)。マテリアルがなければ null。</returns>
		public static object CreateThumbnail(Material material, Model model)
		{
			if (material == null)
				return null;
			var rect = new Rect(0, 0, ThumbnailSize, ThumbnailSize);
			var visual = new DrawingVisual();
			using (DrawingContext context = visual.RenderOpen()) {
				context.DrawRectangle(Brushes.White, null, rect);
				ElementPreviewBrush preview = material.CreatePreviewBrush(model, rect.Size);
				if (preview != null) {
					foreach (Brush brush in preview.Brushes)
						context.DrawRectangle(brush, null, rect);
				}
				if (material.FrameIsVisible)
					context.DrawRectangle(null, new Pen(Brushes.Black, 1), new Rect(0.5, 0.5, ThumbnailSize - 1, ThumbnailSize - 1));
			}
			var bitmap = new RenderTargetBitmap(ThumbnailSize, ThumbnailSize, 96, 96, PixelFormats.Pbgra32);
			bitmap.Render(visual);
			bitmap.Freeze();
			return bitmap;
		}
	}
}
