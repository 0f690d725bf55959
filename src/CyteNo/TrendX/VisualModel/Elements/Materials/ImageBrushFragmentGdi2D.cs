namespace CyteNo.TrendX.VisualModel.Elements.Materials
{
	using System.Drawing;
	using System.Drawing.Drawing2D;
	using System.Drawing.Imaging;
	using CyteNo.TrendX.Math.Geometry;
	using CyteNo.TrendX.VisualModel.Devices.Gdi2D;

	/// <summary>
	/// テクスチャの画像を並べて塗る GDI+ のブラシの断片です。
	/// </summary>
	internal sealed class ImageBrushFragmentGdi2D : ElementBrushFragmentGdi2D
	{
		private readonly DeviceImageResource<DeviceImageGdi2D> image;
		private readonly double opacity;
		private readonly TextureTileType tileType;
		private readonly Vector2 origin;
		private readonly Vector2 tileSize;
		private readonly double angle;

		internal ImageBrushFragmentGdi2D(uint stateColor, DeviceImageResource<DeviceImageGdi2D> image, double opacity,
			TextureTileType tileType, Vector2 origin, Vector2 tileSize, double angle)
			: base(stateColor)
		{
			this.image = image;
			this.opacity = opacity;
			this.tileType = tileType;
			this.origin = origin;
			this.tileSize = tileSize;
			this.angle = angle;
		}

		public override bool KeepResources()
		{
			return this.image != null && this.image.Keep();
		}

		public override void UnkeepResources()
		{
			if (this.image != null)
				this.image.Unkeep();
		}

		/// <summary>並べ方に当たる GDI+ の並べ方を返します。一枚だけのときは外側を塗りません。</summary>
		internal static WrapMode GetWrapMode(TextureTileType tileType)
		{
			switch (tileType)
			{
				case TextureTileType.None: return WrapMode.Clamp;
				case TextureTileType.FlipX: return WrapMode.TileFlipX;
				case TextureTileType.FlipY: return WrapMode.TileFlipY;
				case TextureTileType.FlipXY: return WrapMode.TileFlipXY;
				default: return WrapMode.Tile;
			}
		}

		/// <summary>
		/// 画像の中心を原点に置き、一枚を区画の大きさに伸ばして向きに回すブラシを作ります。
		/// 描画先の画像は縮められていることがあるので、伸ばす倍率はその画像の大きさで求めます。
		/// </summary>
		public override ElementBrushGdi2D CreateBrush(ElementDrawFragmentContextGdi2D context, Vector2 elementPosition, Vector2? translation)
		{
			var deviceImage = this.image != null ? this.image.Image : null;
			Bitmap bitmap = deviceImage != null ? deviceImage.GetBitmap() : null;
			if (bitmap == null || bitmap.Width == 0 || bitmap.Height == 0)
				return null;
			Vector2 offset = this.origin;
			if (translation.HasValue)
				offset += translation.Value;
			var size = new Vector2(bitmap.Width, bitmap.Height);
			Matrix2D transform = Matrix2D.Translation(-size / 2)
				* Matrix2D.Scaling(this.tileSize.X / size.X, -this.tileSize.Y / size.Y)
				* Matrix2D.Rotation(this.angle)
				* Matrix2D.Translation(offset);

			TextureBrush brush;
			using (var attributes = new ImageAttributes())
			{
				var colorMatrix = new ColorMatrix();
				colorMatrix.Matrix33 = (float)this.opacity;
				attributes.SetColorMatrix(colorMatrix);
				brush = new TextureBrush(bitmap, new Rectangle(0, 0, bitmap.Width, bitmap.Height), attributes);
			}
			brush.WrapMode = GetWrapMode(this.tileType);
			brush.Transform = new System.Drawing.Drawing2D.Matrix((float)transform.M11, (float)transform.M12,
				(float)transform.M21, (float)transform.M22, (float)transform.M31, (float)transform.M32);
			return new ElementBrushGdi2D(this, brush);
		}
	}
}
