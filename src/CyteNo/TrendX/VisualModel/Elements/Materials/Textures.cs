/*
 * Defines two enums for texture sizing and gradient kinds, and two brush fragments that paint an
 * image tiled by an origin, tile size and angle. The Direct3D11/Direct2D fragment's CreateBrush
 * works out an offset and angle, stores them in a DrawState, and returns a brush whose callbacks
 * later either draw tiles from a Direct3D texture with solid back and fore fills or build a
 * Direct2D bitmap brush. The Direct3D11-only fragment turns origin, tile size and angle into two
 * texture-coordinate planes. KeepResources pins the device images and UnkeepResources releases
 * them.
 */
using System;
using CyteNo.TrendX.Framework;
using CyteNo.TrendX.Math.Geometry;
using CyteNo.TrendX.Math.Geometry2D;
using CyteNo.TrendX.VisualModel;
using CyteNo.TrendX.VisualModel.Base3D;
using CyteNo.TrendX.VisualModel.Devices.Direct3D11;
using CyteNo.TrendX.VisualModel.Devices.Direct3D112D;
using Microsoft.WindowsAPICodePack.DirectX.Direct2D1;
using Color = System.Windows.Media.Color;
using Direct2DGeometryConverter = CyteNo.TrendX.Graphics.Direct2D1.GeometryConverter;
using Direct3DGeometryConverter = CyteNo.TrendX.Graphics.Direct3D.GeometryConverter;
namespace CyteNo.TrendX.VisualModel.Elements.Materials
{
	/// <summary>
	/// Defines a kind of a relation to a texture size.
	/// </summary>
	public enum TextureMaterialSizeBase : byte
	{
		/// <summary>
		/// None size. A texture size will be described by width and height.
		/// </summary>
		None,
		/// <summary>
		/// A texture size will be described by width.
		/// </summary>
		Width,
		/// <summary>
		/// A texture size will be described by height.
		/// </summary>
		Height,
	}
}
namespace CyteNo.TrendX.VisualModel.Elements.Materials
{
	/// <summary>
	/// Defines types of a two-dimensional gradient.
	/// </summary>
	public enum Gradient2DMaterialType : byte
	{
		/// <summary>
		/// Linear gradient.
		/// </summary>
		Linear,
		/// <summary>
		/// Radial gradient.
		/// </summary>
		Radial,
	}
}
#region End
internal sealed class ImageBrushFragmentDirect3D112D : ElementBrushFragmentDirect3D112D
{
	/// <summary>
	/// Either image may be null; KeepResources and UnkeepResources skip a null one.
	/// </summary>
	private readonly DeviceImageResource<DeviceImageDirect3D112D> textureImage;
	private readonly DeviceImageResource<DeviceImageDirect2D1> bitmapImage;
	private readonly Vector2 imageSize;
	private readonly double opacity;
	private readonly TextureTileType tileType;
	private readonly Vector2 origin;
	private readonly Vector2 tileSize;
	private readonly double angle;
	internal ImageBrushFragmentDirect3D112D(uint key, DeviceImageResource<DeviceImageDirect3D112D> textureImage, DeviceImageResource<DeviceImageDirect2D1> bitmapImage, Vector2 imageSize, double opacity, TextureTileType tileType, Vector2 origin, Vector2 tileSize, double angle)
		: base(key)
	{
		this.textureImage = textureImage;
		this.bitmapImage = bitmapImage;
		this.imageSize = imageSize;
		this.opacity = opacity;
		this.tileType = tileType;
		this.origin = origin;
		this.tileSize = tileSize;
		this.angle = angle;
	}
	public override bool KeepResources()
	{
		// Starts true so a fragment with no images reports success; the non-short-circuit &= still
		// calls Keep on both images while any single failure makes the result false.
		bool flag = true;
		if (textureImage != null)
			flag &= textureImage.Keep();
		if (bitmapImage != null)
			flag &= bitmapImage.Keep();
		return flag;
	}
	public override void UnkeepResources()
	{
		if (textureImage != null)
			textureImage.Unkeep();
		if (bitmapImage != null)
			bitmapImage.Unkeep();
	}
	public override ElementBrushDirect3D112D CreateBrush(ElementDrawFragmentContextDirect3D112D context, Vector2 basePoint, Vector2? shift)
	{
		var state = new DrawState { context = context, owner = this };
		// A tile side near zero yields no brush at all, which also keeps the later modulo and
		// scaling by tile size away from zero.
		if (RealType.IsTiny(tileSize.X) || RealType.IsTiny(tileSize.Y))
			return null;
		state.offset = origin;
		state.angle = AngleType.Regulate(angle);
		if (shift != null)
			state.offset += shift.Value;
		// Because start also gets the shift, distance equals origin minus basePoint, whatever the
		// shift.
		if (tileType != TextureTileType.None)
		{
			Vector2 start = basePoint;
			Vector2 end = state.offset;
			if (shift != null)
				start += shift.Value;
			var distance = end - start;
			// When the origin lies 10000 or more from the base point, the offset is moved by whole
			// tiles to the tile phase next to the base point: distance is rotated into tile axes,
			// reduced modulo the tile size, added to start and rotated back. Example with angle 0,
			// start.X 0, distance.X 25003, tile width 10: offset.X becomes 3, and the pattern
			// looks the same because it moved by 2500 whole tiles.
			if (Math.Abs(distance.X) >= 10000 || Math.Abs(distance.Y) >= 10000)
			{
				if (state.angle != 0.0)
				{
					var inverseRotation = Matrix2D.Rotation(-state.angle);
					start.TransformPoint(inverseRotation);
					distance.TransformVector(inverseRotation);
				}
				state.offset.X = start.X + distance.X % tileSize.X;
				state.offset.Y = start.Y + distance.Y % tileSize.Y;
				if (state.angle != 0.0)
				{
					var rotation = Matrix2D.Rotation(state.angle);
					state.offset.TransformPoint(rotation);
				}
			}
		}
		// The brush holds no texture itself; both callbacks are bound to this DrawState, so the
		// offset and angle computed here are used whenever it later fills or converts.
		var brush = new ElementBrushDirect3D112D(this,
			new ElementBrushDirect3D112D.FillBoundsCallback(state.FillBounds),
			new ElementBrushDirect3D112D.CreateBrushCallback(state.CreateBrush));
		return brush;
	}
	private Direct2DBrush CreateDirect2DBrush(ElementDrawFragmentContextDirect3D112D context, Vector2 offset, Vector2 size, double rotation)
	{
		var renderTarget = context.D2dRenderTarget;
		var imagingFactory = context.ImagingFactory;
		var bitmap = bitmapImage.Image.GetBitmap(renderTarget, imagingFactory);
		if (bitmap == null)
			return null;
		var brushOpacity = (float)opacity;
		var extendModes = TiledBitmapBrushFragment.GetExtendModePair(tileType);
		// Centers the image on the origin, scales image size to tile size with Y negated, rotates
		// unless the angle is negligible, then moves to the offset. Example: image 100x50, tile
		// 20x10 gives scale (0.2, -0.2).
		var transform = Matrix2D.Translation(-imageSize / 2)
			* Matrix2D.Scaling(size.X / imageSize.X, -size.Y / imageSize.Y);
		if (!AngleType.IsTinyDirection(rotation))
			transform *= Matrix2D.Rotation(rotation);
		transform *= Matrix2D.Translation(offset);
		var brushTransform = Direct2DGeometryConverter.ToDirect2D(transform);
		RectF? sourceRect;
		// Without tiling the source rectangle limits painting to one copy of the image; with
		// tiling it is null and the extend modes repeat the bitmap.
		if (tileType == TextureTileType.None)
			sourceRect = new RectF(0.0f, 0.0f, (float)imageSize.X, (float)imageSize.Y);
		else
			sourceRect = null;
		var brushTarget = context.D2dRenderTarget;
		var properties = new BrushProperties(brushOpacity, brushTransform);
		var bitmapBrush = brushTarget.CreateBitmapBrush(bitmap, properties);
		bitmapBrush.ExtendModeX = extendModes.ExtendModeX;
		bitmapBrush.ExtendModeY = extendModes.ExtendModeY;
		bitmapBrush.InterpolationMode = BitmapInterpolationMode.NearestNeighbor;
		var brush = new Direct2DBrush(bitmapBrush, sourceRect);
		return brush;
	}
	private void FillBounds(ElementDrawFragmentContextDirect3D112D context, uint backColor, uint foreColor, Vector2 offset, Vector2 size, double rotation, Rect2D bounds)
	{
		var device = context.D3d11Device;
		var texture = textureImage.Image.GetTexture(device);
		if (texture == null)
			return;
		// Colors are ARGB, so the top byte is alpha: the back fill goes under the tiles and the
		// fore fill over them, each only when its alpha is non-zero.
		if ((backColor & 0xFF000000u) != 0u)
		{
			using (var backBrush = context.CreateSolidBrush(backColor))
				context.FillRect(backBrush, bounds);
		}
		var drawFragment = context.GetElementTypeResource<FeatureLevelDrawFragment>();
		drawFragment.DrawTile(texture, imageSize, opacity, tileType, offset, size, rotation, bounds);
		if ((foreColor & 0xFF000000u) != 0u)
		{
			using (var foreBrush = context.CreateSolidBrush(foreColor))
				context.FillRect(foreBrush, bounds);
		}
	}
	/// <summary>
	/// Captures one brush's offset and angle; the tile size is read from the owner each time.
	/// </summary>
	private sealed class DrawState
	{
		public Vector2 offset;
		public double angle;
		public ImageBrushFragmentDirect3D112D owner;
		public ElementDrawFragmentContextDirect3D112D context;
		public DrawState()
		{
		}
		public void FillBounds(uint backColor, uint foreColor, Rect2D bounds)
		{
			this.owner.FillBounds(context, backColor, foreColor, offset, this.owner.tileSize, angle, bounds);
		}
		public Direct2DBrush CreateBrush()
		{
			return this.owner.CreateDirect2DBrush(context, offset, this.owner.tileSize, angle);
		}
	}
}
internal sealed class ImageBrushFragmentDirect3D11 : ElementBrushFragmentDirect3D11
{
	private readonly DeviceImageResource<DeviceImageDirect3D11> image;
	private readonly uint color;
	private readonly TextureTileType tileType;
	private readonly Vector2 origin;
	private readonly Vector2 tileSize;
	private readonly double angle;
	internal ImageBrushFragmentDirect3D11(ElementDrawCondition3D condition, MaterialFeel feel, DeviceImageResource<DeviceImageDirect3D11> image, Color color, TextureTileType tileType, Vector2 origin, Vector2 tileSize, double angle)
		: base(condition, feel)
	{
		this.image = image;
		// The color is converted to packed ARGB once, here, rather than per brush.
		this.color = ColorType.ToArgb(color);
		this.tileType = tileType;
		this.origin = origin;
		this.tileSize = tileSize;
		this.angle = angle;
	}
	public override bool KeepResources()
	{
		// Unlike the other fragment, this one holds a single image and calls Keep on it without a
		// null check.
		return image.Keep();
	}
	public override void UnkeepResources()
	{
		image.Unkeep();
	}
	public override ElementBrushDirect3D11 CreateBrush(ElementDrawFragmentContextDirect3D11 context)
	{
		if (RealType.IsTiny(tileSize.X))
			return null;
		if (RealType.IsTiny(tileSize.Y))
			return null;
		var device = context.D3d11Device;
		var texture = image.Image.GetTexture(device);
		if (texture == null)
			return null;
		// axisU is the rotated X axis and axisV the perpendicular (y, -x); dividing by the tile
		// size makes a dot product with a point measure it in tiles. Example: angle 0, tile 4x2
		// gives axisU (0.25, 0) and axisV (0, -0.5).
		var axisU = Vector2.UnitX;
		if (angle != 0.0)
			axisU.Rotate(angle);
		var axisV = new Vector2(axisU.Y, -axisU.X);
		axisU /= tileSize.X;
		axisV /= tileSize.Y;
		var planeU = (Vector3)axisU;
		var planeV = (Vector3)axisV;
		// The Z term is the plane constant, so u = dot(p, axisU) + 0.5 - dot(origin, axisU) puts
		// the origin at 0.5, the middle of a tile. Example: origin (8, 0), tile width 4: u is 0.5
		// at (8, 0) and 1.0 at (10, 0).
		planeU.Z = 0.5 - Vector2.DotProduct(origin, axisU);
		planeV.Z = 0.5 - Vector2.DotProduct(origin, axisV);
		var textureU = Direct3DGeometryConverter.ToDirect3D(planeU);
		var textureV = Direct3DGeometryConverter.ToDirect3D(planeV);
		var brush = new TextureElementBrushDirect3D11(this, texture, color, tileType, textureU, textureV);
		return brush;
	}
}
#endregion
