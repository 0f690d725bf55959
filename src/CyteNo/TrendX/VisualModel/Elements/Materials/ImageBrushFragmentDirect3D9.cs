namespace CyteNo.TrendX.VisualModel.Elements.Materials
{
	using CyteNo.TrendX.Graphics.Direct3D9;
	using CyteNo.TrendX.Math.Geometry;
	using CyteNo.TrendX.VisualModel.Devices.Direct3D9;
	using Direct3DGeometryConverter = CyteNo.TrendX.Graphics.Direct3D.GeometryConverter;

	/// <summary>
	/// テクスチャの画像を三次元の面に並べる Direct3D 9 のブラシの断片です。面の座標から画像の座標への
	/// 二つの平面 (U と V) を作り、画像の中心が原点に、一枚が区画の大きさになるようにします。
	/// </summary>
	internal sealed class ImageBrushFragmentDirect3D9 : ElementBrushFragmentDirect3D9
	{
		private readonly DeviceImageResource<DeviceImageDirect3D9> image;
		private readonly uint color;
		private readonly TextureTileType tileType;
		private readonly Vector2 origin;
		private readonly Vector2 tileSize;
		private readonly double angle;

		internal ImageBrushFragmentDirect3D9(MaterialFeel feel, DeviceImageResource<DeviceImageDirect3D9> image, uint color,
			TextureTileType tileType, Vector2 origin, Vector2 tileSize, double angle)
			: base(feel)
		{
			this.image = image;
			this.color = color;
			this.tileType = tileType;
			this.origin = origin;
			this.tileSize = tileSize;
			this.angle = angle;
		}

		public override bool KeepResources()
		{
			return this.image.Keep();
		}

		public override void UnkeepResources()
		{
			this.image.Unkeep();
		}

		public override ElementBrushDirect3D9 CreateBrush(ElementDrawFragmentContextDirect3D9 context)
		{
			if (RealType.IsTiny(this.tileSize.X) || RealType.IsTiny(this.tileSize.Y) || this.image.Image == null)
				return null;
			Texture texture = this.image.Image.GetTexture(context.Device);
			if (texture == null)
				return null;
			// V は U を時計回りに四分の一回したもので、どの向きでも二つの軸は直交します。一枚ごとに 1 進むよう区画の大きさで割ります。
			Vector2 axisU = Vector2.PolarVector(1, this.angle);
			Vector2 axisV = new Vector2(axisU.Y, -axisU.X);
			axisU /= this.tileSize.X;
			axisV /= this.tileSize.Y;
			var planeU = (Vector3)axisU;
			var planeV = (Vector3)axisV;
			// 原点が画像の座標の 0.5 に来るよう平面をずらし、画像の中心を原点に置きます。
			planeU.Z = 0.5 - Vector2.DotProduct(this.origin, axisU);
			planeV.Z = 0.5 - Vector2.DotProduct(this.origin, axisV);
			TextureAddress addressU, addressV;
			GetAddresses(this.tileType, out addressU, out addressV);
			return new TextureElementBrushDirect3D9(this, texture, this.color,
				Direct3DGeometryConverter.ToDirect3D(planeU), Direct3DGeometryConverter.ToDirect3D(planeV), addressU, addressV);
		}

		/// <summary>並べ方に当たる、横 (U) と縦 (V) の画像の外側の扱いを返します。</summary>
		internal static void GetAddresses(TextureTileType tileType, out TextureAddress addressU, out TextureAddress addressV)
		{
			switch (tileType)
			{
				case TextureTileType.None:
					addressU = addressV = TextureAddress.Clamp;
					break;
				case TextureTileType.FlipX:
					addressU = TextureAddress.Mirror;
					addressV = TextureAddress.Wrap;
					break;
				case TextureTileType.FlipY:
					addressU = TextureAddress.Wrap;
					addressV = TextureAddress.Mirror;
					break;
				case TextureTileType.FlipXY:
					addressU = addressV = TextureAddress.Mirror;
					break;
				default:
					addressU = addressV = TextureAddress.Wrap;
					break;
			}
		}

		/// <summary>画像、色、並べ方、区画が同じ断片だけが等しく、同じブラシを使えます。</summary>
		public override bool Equals(object obj)
		{
			if (!base.Equals(obj))
				return false;
			var other = (ImageBrushFragmentDirect3D9)obj;
			return ReferenceEquals(other.image, this.image) && other.color == this.color && other.tileType == this.tileType &&
				other.origin == this.origin && other.tileSize == this.tileSize && other.angle == this.angle;
		}

		public override int GetHashCode()
		{
			return base.GetHashCode() ^ (int)this.color ^ this.origin.GetHashCode();
		}
	}
}
