namespace CyteNo.TrendX.VisualModel.Elements.Materials
{
	using System.Windows;
	using System.Windows.Media;
	using CyteNo.TrendX.Math.Geometry;
	using CyteNo.TrendX.VisualModel.Devices.Wpf2D;

	/// <summary>
	/// テクスチャの画像を並べて塗る WPF のブラシの断片です。
	/// </summary>
	internal sealed class ImageBrushFragmentWpf2D : ElementBrushFragmentWpf2D
	{
		private readonly DeviceImageResource<DeviceImageWpf2D> image;
		private readonly Vector2 imageSize;
		private readonly double opacity;
		private readonly TextureTileType tileType;
		private readonly Vector2 origin;
		private readonly Vector2 tileSize;
		private readonly double angle;

		internal ImageBrushFragmentWpf2D(uint stateColor, DeviceImageResource<DeviceImageWpf2D> image, Vector2 imageSize, double opacity,
			TextureTileType tileType, Vector2 origin, Vector2 tileSize, double angle)
			: base(stateColor)
		{
			this.image = image;
			this.imageSize = imageSize;
			this.opacity = opacity;
			this.tileType = tileType;
			this.origin = origin;
			this.tileSize = tileSize;
			this.angle = angle;
		}

		public override ElementBrushWpf2D CreateBrush(ElementDrawFragmentContextWpf2D context, Vector2 elementPosition, Vector2? translation)
		{
			var brush = this.CreateWindowsBrush(translation);
			return brush != null ? new ElementBrushWpf2D(this, brush) : null;
		}

		public override ElementPreviewBrush CreatePreviewBrush(Model model)
		{
			var brush = this.CreateWindowsBrush(null);
			return brush != null ? new ElementPreviewBrush(brush) : null;
		}

		/// <summary>並べ方に当たる WPF の並べ方を返します。</summary>
		internal static TileMode GetTileMode(TextureTileType tileType)
		{
			switch (tileType)
			{
				case TextureTileType.None: return TileMode.None;
				case TextureTileType.FlipX: return TileMode.FlipX;
				case TextureTileType.FlipY: return TileMode.FlipY;
				case TextureTileType.FlipXY: return TileMode.FlipXY;
				default: return TileMode.Tile;
			}
		}

		/// <summary>
		/// 画像の中心を原点に置き、一枚を区画の大きさに伸ばして向きに回すブラシを作ります。
		/// 画像の行は下へ進み、図面の Y は上へ進むので、Y は裏返します。
		/// </summary>
		private Brush CreateWindowsBrush(Vector2? translation)
		{
			var deviceImage = this.image != null ? this.image.Image : null;
			if (deviceImage == null || deviceImage.Bitmap == null)
				return null;
			if (this.imageSize.X <= 0 || this.imageSize.Y <= 0)
				return null;
			Vector2 offset = this.origin;
			if (translation.HasValue)
				offset += translation.Value;
			Matrix2D transform = Matrix2D.Translation(-this.imageSize / 2)
				* Matrix2D.Scaling(this.tileSize.X / this.imageSize.X, -this.tileSize.Y / this.imageSize.Y)
				* Matrix2D.Rotation(this.angle)
				* Matrix2D.Translation(offset);
			var brush = new ImageBrush(deviceImage.Bitmap);
			brush.Stretch = Stretch.Fill;
			brush.TileMode = GetTileMode(this.tileType);
			brush.ViewportUnits = BrushMappingMode.Absolute;
			brush.Viewport = new Rect(0, 0, this.imageSize.X, this.imageSize.Y);
			brush.Opacity = this.opacity;
			brush.Transform = new MatrixTransform(transform);
			brush.Freeze();
			return brush;
		}
	}
}
