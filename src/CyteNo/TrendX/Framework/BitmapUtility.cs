namespace CyteNo.TrendX.Framework
{
	using System;
	using System.IO;
	using System.Windows.Media;
	using System.Windows.Media.Imaging;

	/// <summary>
	/// WPF の画像を読み込み、凍結し、保存し、調べる手助けをします。
	/// </summary>
	public static class BitmapUtility
	{
		/// <summary>ストリームの画像の形式に合う復号器を作ります。</summary>
		public static BitmapDecoder CreateDecoder(Stream stream, BitmapCreateOptions createOptions, BitmapCacheOption cacheOption)
		{
			return BitmapDecoder.Create(stream, createOptions, cacheOption);
		}

		/// <summary>
		/// どのスレッドからも使えるように凍結した画像を返します。凍結されていれば同じ画像、できなければ複製を凍結します。
		/// </summary>
		public static BitmapSource GetFrozenBitmap(BitmapSource source)
		{
			if (source == null || source.IsFrozen)
				return source;
			BitmapSource frozen = source.CanFreeze ? (BitmapSource)source.Clone() : new WriteableBitmap(source);
			frozen.Freeze();
			return frozen;
		}

		/// <summary>
		/// 画像を JPEG で保存します。JPEG は透明を持てないので、透明な画素のある画像は保存しません。
		/// </summary>
		/// <returns>保存したとき true。</returns>
		public static bool SaveAsJpeg(BitmapSource source, Stream stream)
		{
			if (source == null || IsTransparent(source))
				return false;
			return Save(new JpegBitmapEncoder(), source, stream);
		}

		/// <summary>画像を PNG で保存します。</summary>
		/// <returns>保存したとき true。</returns>
		public static bool SaveAsPng(BitmapSource source, Stream stream)
		{
			if (source == null)
				return false;
			return Save(new PngBitmapEncoder(), source, stream);
		}

		private static bool Save(BitmapEncoder encoder, BitmapSource source, Stream stream)
		{
			encoder.Frames.Add(BitmapFrame.Create(source));
			encoder.Save(stream);
			return true;
		}

		/// <summary>
		/// 画像に不透明でない画素があるかどうかを返します。透明度を持たない形式の画像は不透明です。
		/// </summary>
		public static bool IsTransparent(BitmapSource source)
		{
			if (source == null)
				return false;
			var format = source.Format;
			if (format != PixelFormats.Bgra32 && format != PixelFormats.Pbgra32 && format != PixelFormats.Prgba64 &&
				format != PixelFormats.Rgba64 && format != PixelFormats.Rgba128Float && format != PixelFormats.Prgba128Float &&
				format != PixelFormats.Indexed1 && format != PixelFormats.Indexed2 && format != PixelFormats.Indexed4 && format != PixelFormats.Indexed8)
				return false;
			var converted = new FormatConvertedBitmap(source, PixelFormats.Bgra32, null, 0);
			int stride = converted.PixelWidth * 4;
			var pixels = new byte[stride * converted.PixelHeight];
			converted.CopyPixels(pixels, stride, 0);
			for (int index = 3; index < pixels.Length; index += 4)
			{
				if (pixels[index] != 255)
					return true;
			}
			return false;
		}
	}
}
