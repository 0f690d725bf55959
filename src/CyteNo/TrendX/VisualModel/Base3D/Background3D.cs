namespace CyteNo.TrendX.VisualModel.Base3D
{
	using System.Windows.Media;
	using System.Windows.Media.Imaging;
	using CyteNo.TrendX.Framework;

	/// <summary>
	/// The background of a three-dimensional model: a colour, a gradient or an image, laid on a shape
	/// around the camera. The colours are kept as 0xAARRGGBB, so the background loads without
	/// PresentationCore, and its image data as an object.
	/// </summary>
	public sealed class Background3D
	{
		private uint color0 = 0xFFFFFFFF;
		private uint color1 = 0xFFFFFFFF;

		// BitmapImageData holds a WPF image: kept as an object, so the background loads without WPF.
		private object imageData;

		/// <summary>Gets or sets what the background paints.</summary>
		public Background3DType Type { get; set; }

		/// <summary>Gets or sets the shape the background is laid on.</summary>
		public Background3DShapeType ShapeType { get; set; }

		/// <summary>Gets or sets how the image is repeated.</summary>
		public Background3DTileType TileType { get; set; }

		/// <summary>Gets or sets the first colour (the one colour, or where the gradient starts).</summary>
		public Color Color0
		{
			get { return ColorType.FromArgb(this.color0); }
			set { this.color0 = ColorType.ToArgb(value); }
		}

		/// <summary>Gets or sets the second colour (where the gradient ends).</summary>
		public Color Color1
		{
			get { return ColorType.FromArgb(this.color1); }
			set { this.color1 = ColorType.ToArgb(value); }
		}

		/// <summary>Gets or sets the direction of the gradient or of the image around the shape, in radians.</summary>
		public double Direction { get; set; }

		/// <summary>Gets or sets the image's data; null when the background has no image.</summary>
		public BitmapImageData ImageData
		{
			get { return (BitmapImageData)this.imageData; }
			set { this.imageData = value; }
		}

		/// <summary>Gets the image; null when the background has none.</summary>
		public BitmapSource Image
		{
			get { return this.ImageData != null ? this.ImageData.Image : null; }
		}
	}
}
