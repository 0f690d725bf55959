// A stand-in for the Windows API Code Pack DirectX library (the Direct2D factory): it creates the
// geometries, stroke styles and render targets, each keeping what it was given.
namespace Microsoft.WindowsAPICodePack.DirectX.Direct2D1
{
	using System.Collections.Generic;
	using System.Linq;
	using Microsoft.WindowsAPICodePack.DirectX.Graphics;

	public sealed class D2DFactory : DirectObject
	{
		D2DFactory() { }

		public static D2DFactory CreateFactory(D2DFactoryType factoryType, FactoryOptions factoryOptions)
		{
			return new D2DFactory();
		}

		public PathGeometry CreatePathGeometry() { return new PathGeometry(); }

		public RectangleGeometry CreateRectangleGeometry(RectF rectangle) { return new RectangleGeometry(rectangle); }

		public EllipseGeometry CreateEllipseGeometry(Ellipse ellipse) { return new EllipseGeometry(ellipse); }

		public GeometryGroup CreateGeometryGroup(FillMode fillMode, IEnumerable<Geometry> geometries)
		{
			return new GeometryGroup(geometries.ToArray());
		}

		public TransformedGeometry CreateTransformedGeometry(Geometry sourceGeometry, Matrix3x2F transform)
		{
			return new TransformedGeometry(sourceGeometry, transform);
		}

		public StrokeStyle CreateStrokeStyle(StrokeStyleProperties strokeStyleProperties)
		{
			return new StrokeStyle(strokeStyleProperties);
		}

		public StrokeStyle CreateStrokeStyle(StrokeStyleProperties strokeStyleProperties, float[] dashes)
		{
			return new StrokeStyle(strokeStyleProperties);
		}

		/// <summary>A render target that draws onto a DXGI surface; its pixel size is the surface's.</summary>
		public RenderTarget CreateGraphicsSurfaceRenderTarget(Surface surface, RenderTargetProperties renderTargetProperties)
		{
			var size = surface.PixelSize;
			return new RenderTarget(new SizeU(size.Width, size.Height));
		}
	}

	/// <summary>How the ends, joins and dashes of a stroke look.</summary>
	public sealed class StrokeStyle : DirectObject
	{
		readonly StrokeStyleProperties properties;

		internal StrokeStyle(StrokeStyleProperties properties)
		{
			this.properties = properties;
		}

		public CapStyle StartCap { get { return this.properties.StartCap; } }
		public CapStyle EndCap { get { return this.properties.EndCap; } }
		public CapStyle DashCap { get { return this.properties.DashCap; } }
		public LineJoin LineJoin { get { return this.properties.LineJoin; } }
		public float MiterLimit { get { return this.properties.MiterLimit; } }
		public DashStyle DashStyle { get { return this.properties.DashStyle; } }
	}
}
