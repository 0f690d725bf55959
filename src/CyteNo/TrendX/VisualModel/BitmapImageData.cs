namespace CyteNo.TrendX.VisualModel
{
	using System;
	using System.IO;
	using System.Windows.Media.Imaging;
	using CyteNo.TrendX.Math.Geometry;

	/// <summary>
	/// 画像ファイルの中身 (PNG、JPEG などの符号化されたバイト列) と、それを復号した画像です。
	/// 画像は初めて求められたときに一度だけ復号します。復号した画像はオブジェクトとして持つので、データは WPF なしで読み込めます。
	/// </summary>
	public sealed class BitmapImageData : ICloneable
	{
		private readonly object syncRoot = new object();
		private readonly byte[] bits;
		private object image;

		/// <summary>符号化された画像のバイト列で初期化します。null は画像のないデータです。</summary>
		public BitmapImageData(byte[] bits)
		{
			this.bits = bits;
		}

		/// <summary>符号化された画像のバイト列を取得します。画像がなければ null。</summary>
		public byte[] Bits
		{
			get { return this.bits; }
		}

		/// <summary>復号した画像を取得します。画像がなければ null。</summary>
		public BitmapSource Image
		{
			get
			{
				lock (this.syncRoot)
				{
					if (this.image == null && this.bits != null && this.bits.Length != 0)
					{
						using (var stream = new MemoryStream(this.bits, false))
						{
							var decoder = BitmapDecoder.Create(stream, BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.OnLoad);
							BitmapSource frame = decoder.Frames[0];
							frame.Freeze();
							this.image = frame;
						}
					}
					return (BitmapSource)this.image;
				}
			}
		}

		/// <summary>画像の大きさ (ピクセル) を取得します。画像がなければ 0。</summary>
		public Vector2 ImageSize
		{
			get
			{
				var source = this.Image;
				return source != null ? new Vector2(source.PixelWidth, source.PixelHeight) : Vector2.Zero;
			}
		}

		/// <summary>
		/// ストリームの残りを画像ファイルとして読み込みます。
		/// </summary>
		/// <exception cref="NotSupportedException">画像として復号できないとき。</exception>
		public static BitmapImageData CreateFromStream(Stream stream)
		{
			if (stream == null)
				throw new ArgumentNullException("stream");
			using (var memory = new MemoryStream())
			{
				stream.CopyTo(memory);
				var data = new BitmapImageData(memory.ToArray());
				// 読み込んだときに復号して、画像でないファイルをここで断ります。
				if (data.Image == null)
					throw new NotSupportedException();
				return data;
			}
		}

		/// <summary>画像ファイルを読み込みます。</summary>
		public static BitmapImageData CreateFromFile(string path)
		{
			using (var stream = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.Read))
			{
				return CreateFromStream(stream);
			}
		}

		/// <summary>同じバイト列のデータを作ります。復号した画像は凍結されているので共有します。</summary>
		public object Clone()
		{
			var clone = new BitmapImageData(this.bits);
			lock (this.syncRoot)
			{
				clone.image = this.image;
			}
			return clone;
		}
	}
}
