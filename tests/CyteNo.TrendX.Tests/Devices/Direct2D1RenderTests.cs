using System;
using CyteNo.TrendX.Math.Geometry;
using CyteNo.TrendX.VisualModel.Devices.Direct2D1;
using Microsoft.WindowsAPICodePack.DirectX.Direct2D1;
using Xunit;
using D2DGeometry = Microsoft.WindowsAPICodePack.DirectX.Direct2D1.Geometry;
using D3D10 = Microsoft.WindowsAPICodePack.DirectX.Direct3D10;
using DxgiFormat = Microsoft.WindowsAPICodePack.DirectX.Graphics.Format;
using DxgiSurface = Microsoft.WindowsAPICodePack.DirectX.Graphics.Surface;

namespace CyteNo.TrendX.Tests.Devices
{
	/// <summary>
	/// The Direct2D device (029) drawing fragments through its dumb fragment context onto a Direct2D
	/// render target of the stand-in, made over a Direct3D 10.1 texture as the device's surfaces are.
	/// The fragments build their geometries with the context's factory as the standard elements' (037)
	/// do; the test reads each geometry's figures through the render target's transform at the time of
	/// drawing. The control render target and its fragments (ElementDrawFragment2) draw only on Windows:
	/// elsewhere the device context makes no Direct3D 10.1 device to share surfaces with WPF.
	/// </summary>
	public class Direct2D1RenderTests
	{
		// A material's brush fragment: a red fill. (The solid brush fragment's constructors can't be told
		// apart under Mono from another assembly: one of them takes a WPF colour.)
		sealed class RedBrushFragment : ElementBrushFragmentDirect2D1
		{
			public RedBrushFragment() : base(0u)
			{
			}

			public override ElementBrushDirect2D1 CreateBrush(ElementDrawFragmentContextDirect2D1 context, Vector2 elementPosition, Vector2? translation)
			{
				return new ElementBrushDirect2D1(this, 0xFFFF0000u);
			}
		}

		// A fragment as an element hands it over: a shape filled with a solid brush and outlined with a
		// pen, moved near the origin when it lies too far for the device's precision.
		sealed class ShapeFragment : ElementDrawFragmentDirect2D1
		{
			readonly Vector2 center;
			readonly Func<D2DFactory, Vector2, D2DGeometry> createGeometry;
			public RectF DeviceBounds;

			public ShapeFragment(Vector2 center, Func<D2DFactory, Vector2, D2DGeometry> createGeometry)
			{
				this.center = center;
				this.createGeometry = createGeometry;
			}

			public override void Draw(ElementDrawFragmentContextDirect2D1 context)
			{
				Vector2? translation = context.GetSuitableTranslation(this.center);
				using (var brushAndPen = context.CreateBrushAndPen(new RedBrushFragment(), null, this.center, translation))
				using (var pen = new ElementPenDirect2D1(1, 0, null, 0xFF000000u, 0u))
				{
					if (translation.HasValue)
						context.PushTransform(-translation.Value);
					using (D2DGeometry geometry = this.createGeometry(context.D2dFactory, translation ?? Vector2.Zero))
					{
						brushAndPen.Draw(context, geometry);
						pen.Draw(context, geometry);
						this.DeviceBounds = geometry.GetBounds(context.D2dRenderTarget.Transform);
					}
					if (translation.HasValue)
						context.PopTransform();
				}
			}
		}

		static void AssertBounds(double left, double top, double right, double bottom, RectF bounds)
		{
			Assert.InRange(bounds.Left, left - 1, left + 1);
			Assert.InRange(bounds.Top, top - 1, top + 1);
			Assert.InRange(bounds.Right, right - 1, right + 1);
			Assert.InRange(bounds.Bottom, bottom - 1, bottom + 1);
		}

		[Fact]
		public void LineRectangleAndCircleFragmentsLandOnDevicePixelsThroughTheViewportAndFarShifts()
		{
			var renderContext = new DeviceRenderContext();
			renderContext.CreateResources();
			using (var factory = Microsoft.WindowsAPICodePack.DirectX.Graphics.Factory1.Create())
			using (var device = D3D10.D3DDevice1.CreateDevice1(factory.Adapters[0], D3D10.DriverType.Hardware, null, D3D10.CreateDeviceOptions.SupportBgra, Microsoft.WindowsAPICodePack.DirectX.Direct3D.FeatureLevel.TenOne))
			using (var texture = CyteNo.TrendX.VisualModel.Devices.Direct2D1.RenderTargetHolder.CreateCompatibleTexture(device, 200, 100))
			using (var surface = texture.QueryInterface<DxgiSurface>())
			using (var target = renderContext.D2dFactory.CreateGraphicsSurfaceRenderTarget(surface, new RenderTargetProperties(RenderTargetType.Default, new PixelFormat(DxgiFormat.Unknown, AlphaMode.Premultiplied), 96f, 96f, RenderTargetUsages.None, Microsoft.WindowsAPICodePack.DirectX.Direct3D.FeatureLevel.Default)))
			using (var targetContext = new DumbDeviceRenderTargetContext(renderContext, target))
			using (var context = new DumbElementDrawFragmentContextDirect2D1(new RenderQualityDirect2D1(), 1, 200, 100, 2, 1, false))
			{
				var line = new ShapeFragment(new Vector2(15, 10), (d2d, shift) =>
				{
					var path = d2d.CreatePathGeometry();
					using (var sink = path.Open())
					{
						sink.BeginFigure(new Point2F(10 + (float)shift.X, 10 + (float)shift.Y), FigureBegin.Hollow);
						sink.AddLine(new Point2F(20 + (float)shift.X, 10 + (float)shift.Y));
						sink.EndFigure(FigureEnd.Open);
						sink.Close();
					}
					return path;
				});
				// Three million section units to the right: the fragment draws it moved onto the origin.
				var rectangle = new ShapeFragment(new Vector2(3e6 + 5, 20), (d2d, shift) =>
					d2d.CreateRectangleGeometry(new RectF((float)(3e6 + shift.X), (float)(15 + shift.Y), (float)(3e6 + 10 + shift.X), (float)(25 + shift.Y))));
				var circle = new ShapeFragment(new Vector2(50, -2e6), (d2d, shift) =>
					d2d.CreateEllipseGeometry(new Ellipse(new Point2F((float)(50 + shift.X), (float)(-2e6 + shift.Y)), 5, 5)));

				context.BeginDraw(targetContext);
				Matrix3x2F sectionToDevice = target.Transform;
				foreach (var fragment in new[] { line, rectangle, circle })
				{
					fragment.DrawSafely(context);
					// Each fragment's shift is undone before the next one draws.
					Assert.Equal(sectionToDevice.M31, target.Transform.M31);
					Assert.Equal(sectionToDevice.M32, target.Transform.M32);
				}
				// A brush whose colour and state colour are both transparent draws nothing, and doesn't throw.
				using (var clear = new ElementBrushDirect2D1(new RedBrushFragment(), 0u))
				using (D2DGeometry geometry = context.D2dFactory.CreateRectangleGeometry(new RectF(0, 0, 10, 10)))
					clear.Draw(context, geometry);
				context.EndDraw();

				// At scale 2, section (x, y) lies at device pixel (2x, 2y).
				AssertBounds(20, 20, 40, 20, line.DeviceBounds);
				AssertBounds(6e6, 30, 6e6 + 20, 50, rectangle.DeviceBounds);
				AssertBounds(90, -4e6 - 10, 110, -4e6 + 10, circle.DeviceBounds);
			}
			renderContext.DestroyResources();
		}
	}
}
