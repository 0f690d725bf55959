// A stand-in for the Windows API Code Pack DirectX library (Direct2D render targets): creating
// bitmaps, brushes and layers works, and a bitmap keeps its pixels; drawing does nothing.
namespace Microsoft.WindowsAPICodePack.DirectX.Direct2D1
{
	using System;
	using System.Collections.Generic;
	using Microsoft.WindowsAPICodePack.DirectX.DirectWrite;
	using Wic = Microsoft.WindowsAPICodePack.DirectX.WindowsImagingComponent;

	public class RenderTarget : DirectObject
	{
		int layers, clips;

		internal RenderTarget(SizeU pixelSize)
		{
			this.PixelSize = pixelSize;
			this.Transform = Matrix3x2F.Identity;
		}

		public SizeU PixelSize { get; private set; }

		public Matrix3x2F Transform { get; set; }

		public AntiAliasMode AntiAliasMode { get; set; }

		public TextAntiAliasMode TextAntiAliasMode { get; set; }

		public void BeginDraw() { }

		/// <summary>Ends a frame; layers or clips left pushed are an error, as on a device.</summary>
		public void EndDraw()
		{
			if (this.layers != 0 || this.clips != 0) throw new InvalidOperationException("A layer or clip pushed in this frame was not popped.");
		}

		public void Flush() { }

		public void Clear() { }

		public void DrawLine(Point2F point0, Point2F point1, Brush brush, float strokeWidth = 1f, StrokeStyle strokeStyle = null) { }

		public void DrawRectangle(RectF rect, Brush brush, float strokeWidth = 1f, StrokeStyle strokeStyle = null) { }

		public void DrawEllipse(Ellipse ellipse, Brush brush, float strokeWidth = 1f, StrokeStyle strokeStyle = null) { }

		public void DrawGeometry(Geometry geometry, Brush brush, float strokeWidth = 1f, StrokeStyle strokeStyle = null) { }

		public void FillRectangle(RectF rect, Brush brush) { }

		public void FillEllipse(Ellipse ellipse, Brush brush) { }

		public void FillGeometry(Geometry geometry, Brush brush, Brush opacityBrush = null) { }

		public void DrawBitmap(D2DBitmap bitmap, float opacity, BitmapInterpolationMode interpolationMode, RectF destinationRectangle) { }

		public void DrawGlyphRun(Point2F baselineOrigin, GlyphRun glyphRun, Brush foregroundBrush) { }

		public void PushLayer(LayerParameters layerParameters, Layer layer) { this.layers++; }

		public void PopLayer()
		{
			if (this.layers == 0) throw new InvalidOperationException("No layer is pushed.");
			this.layers--;
		}

		public void PushAxisAlignedClip(RectF clipRect, AntiAliasMode antiAliasMode) { this.clips++; }

		public void PopAxisAlignedClip()
		{
			if (this.clips == 0) throw new InvalidOperationException("No clip is pushed.");
			this.clips--;
		}

		public Layer CreateLayer() { return new Layer(); }

		public SolidColorBrush CreateSolidColorBrush(ColorF color) { return new SolidColorBrush(); }

		public BitmapBrush CreateBitmapBrush(D2DBitmap bitmap, BrushProperties brushProperties) { return new BitmapBrush(brushProperties); }

		public GradientStopCollection CreateGradientStopCollection(IEnumerable<GradientStop> gradientStops, Gamma colorInterpolationGamma, ExtendMode extendMode)
		{
			return new GradientStopCollection();
		}

		public LinearGradientBrush CreateLinearGradientBrush(LinearGradientBrushProperties linearGradientBrushProperties, GradientStopCollection gradientStopCollection)
		{
			return new LinearGradientBrush();
		}

		public RadialGradientBrush CreateRadialGradientBrush(RadialGradientBrushProperties radialGradientBrushProperties, GradientStopCollection gradientStopCollection)
		{
			return new RadialGradientBrush();
		}

		/// <summary>A bitmap of size from source rows pitch bytes apart, which it copies.</summary>
		public D2DBitmap CreateBitmap(SizeU size, byte[] source, uint pitch, BitmapProperties bitmapProperties)
		{
			return new D2DBitmap(size, source, pitch);
		}

		public D2DBitmap CreateBitmapFromWicBitmap(Wic.BitmapSource wicBitmapSource)
		{
			return new D2DBitmap(new SizeU(wicBitmapSource.Width, wicBitmapSource.Height), wicBitmapSource.Pixels, wicBitmapSource.Width * 4);
		}

		public BitmapRenderTarget CreateCompatibleRenderTarget(CompatibleRenderTargetOptions options, SizeU desiredPixelSize)
		{
			return new BitmapRenderTarget(desiredPixelSize);
		}
	}

	/// <summary>A render target that draws into a bitmap of its own.</summary>
	public sealed class BitmapRenderTarget : RenderTarget
	{
		internal BitmapRenderTarget(SizeU pixelSize) : base(pixelSize)
		{
			this.Bitmap = new D2DBitmap(pixelSize, null, pixelSize.Width * 4);
		}

		public D2DBitmap Bitmap { get; private set; }
	}

	/// <summary>A bitmap that keeps its pixel bytes.</summary>
	public sealed class D2DBitmap : DirectObject
	{
		internal D2DBitmap(SizeU pixelSize, byte[] source, uint pitch)
		{
			this.Pixels = new byte[pitch * pixelSize.Height];
			if (source != null) Array.Copy(source, this.Pixels, Math.Min(source.Length, this.Pixels.Length));
		}

		internal byte[] Pixels { get; private set; }
	}

	public sealed class Layer : DirectObject
	{
		internal Layer() { }
	}
}
