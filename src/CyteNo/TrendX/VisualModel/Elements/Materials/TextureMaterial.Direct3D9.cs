namespace CyteNo.TrendX.VisualModel.Elements.Materials
{
	using CyteNo.TrendX.Math.Geometry;
	using CyteNo.TrendX.VisualModel.Devices.Direct3D9;

	public sealed partial class TextureMaterial
	{
		/// <summary>Direct3D 9 の三次元の面に画像を並べるブラシを作ります。</summary>
		partial void CreateBrushDirect3D9(ElementBrushParameter parameter, Image image, ref ElementBrush brush)
		{
			var parameter3D = parameter as ElementBrushParameterDirect3D9;
			if (parameter3D == null)
				return;
			Vector2 tileOrigin, tileSize;
			if (!this.GetTile(parameter3D.GetElementBounds, null, this.Direction, 1.0, 1.0, image.SourceSize, out tileOrigin, out tileSize))
				return;
			var resource = image.GetDeviceImage<DeviceImageDirect3D9>(parameter3D.Context);
			if (resource == null)
				return;
			uint alpha = (uint)System.Math.Round(this.Alpha * parameter3D.Opacity);
			brush = new ImageBrushFragmentDirect3D9(this.Feel, resource, (alpha << 24) | 0x00FFFFFFu, this.TileType, tileOrigin, tileSize, this.Direction);
		}
	}
}
