using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using CyteNo.TrendX.Math.Geometry;
using CyteNo.TrendX.VisualModel.Devices.Gdi2D;
using Xunit;

namespace CyteNo.TrendX.Tests.Devices
{
	/// <summary>
	/// The GDI device (033) drawing into a System.Drawing bitmap through its fragment context, the way
	/// GraphicsRenderTargetGdi2D draws each fragment the elements hand it. A whole model can't be drawn
	/// here: the model's 2D extension, the view's background and the element contexts' colours are WPF
	/// colours (PresentationCore, which Mono lacks), and the standard elements (037) are not in the build.
	/// </summary>
	public class Gdi2DRenderTests
	{
		const int Red = unchecked((int)0xFFFF0000);
		const int Blue = unchecked((int)0xFF0000FF);
		const int Black = unchecked((int)0xFF000000);
		const int White = unchecked((int)0xFFFFFFFF);

		// A material's brush fragment: a red fill under the fragment's state colour.
		sealed class RedBrushFragment : ElementBrushFragmentGdi2D
		{
			public RedBrushFragment(uint stateColor) : base(stateColor)
			{
			}

			public override ElementBrushGdi2D CreateBrush(ElementDrawFragmentContextGdi2D context, Vector2 elementPosition, Vector2? translation)
			{
				return new ElementBrushGdi2D(this, 0xFFFF0000u);
			}
		}

		static int Pixel(Bitmap bitmap, int x, int y)
		{
			return bitmap.GetPixel(x, y).ToArgb();
		}

		static void Render(Bitmap bitmap, double scale, bool capsPenDashStyle, System.Action<DumbElementDrawFragmentContextGdi2D> draw)
		{
			using (var graphics = System.Drawing.Graphics.FromImage(bitmap))
			using (var context = new DumbElementDrawFragmentContextGdi2D(new RenderQualityGdi2D { TotalQuality = TotalRenderQualityGdi2D.HighSpeed }, graphics, 1, bitmap.Width, bitmap.Height, scale, 1, capsPenDashStyle))
			{
				context.BeginRender(new DeviceRenderContext());
				draw(context);
				context.EndRender();
			}
		}

		static GraphicsPath Rectangle(float x, float y, float width, float height)
		{
			var path = new GraphicsPath();
			path.AddRectangle(new RectangleF(x, y, width, height));
			return path;
		}

		[Fact]
		public void FragmentsFillInDevicePixelsThroughTheSectionScaleAndPushedTransforms()
		{
			using (var bitmap = new Bitmap(60, 40, PixelFormat.Format32bppArgb))
			{
				Render(bitmap, 2, false, context =>
				{
					using (var path = Rectangle(5, 5, 10, 5))
					{
						using (var red = context.CreateSolidBrush(0xFFFF0000u))
							red.Draw(context, path);
						// A transparent colour gives no brush at all.
						Assert.Null(context.CreateSolidBrush(0x00FF0000u));

						context.PushTransform(new Vector2(10, 0));
						using (var blue = context.CreateSolidBrush(0xFF0000FFu))
							blue.Draw(context, path);
						context.PopTransform();
					}
				});

				// Section (5, 5)-(15, 10) at scale 2 is pixels (10, 10)-(30, 20); moved by 10 it is (30, 10)-(50, 20).
				Assert.Equal(Red, Pixel(bitmap, 20, 15));
				Assert.Equal(Blue, Pixel(bitmap, 40, 15));
				Assert.Equal(0, bitmap.GetPixel(20, 30).A);
				Assert.Equal(0, bitmap.GetPixel(55, 15).A);
			}
		}

		[Fact]
		public void StateColourIsPaintedOverTheFill()
		{
			using (var bitmap = new Bitmap(20, 20, PixelFormat.Format32bppArgb))
			{
				Render(bitmap, 1, false, context =>
				{
					using (var brush = context.CreateBrush(new RedBrushFragment(0x800000FFu), Vector2.Zero))
					using (var path = Rectangle(0, 0, 20, 20))
						brush.Draw(context, path);
				});

				var color = bitmap.GetPixel(10, 10);
				Assert.Equal(255, color.A);
				Assert.InRange(color.R, 120, 135);
				Assert.InRange(color.B, 120, 135);
			}
		}

		[Fact]
		public void TwoLayerPenDrawsItsForegroundOverItsBackground()
		{
			using (var bitmap = new Bitmap(40, 20, PixelFormat.Format32bppArgb))
			{
				Render(bitmap, 1, false, context =>
				{
					using (var pen = new ElementPenGdi2D(context.Quality, 6, 2, null, 0xFFFFFFFFu, 0xFF000000u, false))
						pen.DrawLine(context, new PointF(5, 10), new PointF(35, 10), false);
				});

				Assert.Equal(Black, Pixel(bitmap, 20, 10));
				Assert.Equal(White, Pixel(bitmap, 20, 12));
				Assert.Equal(0, bitmap.GetPixel(20, 16).A);
			}
		}

		[Fact]
		public void DashedLineShorterThanOnePatternIsDrawnSolidWhenDashesAreCapped()
		{
			// Width 2 with dashes 3, 1 makes a pattern 8 long; the line is 7 long.
			var dashes = new[] { 3.0, 1.0 };
			using (var capped = new Bitmap(20, 10, PixelFormat.Format32bppArgb))
			using (var plain = new Bitmap(20, 10, PixelFormat.Format32bppArgb))
			{
				Render(capped, 1, true, context =>
				{
					using (var pen = new ElementPenGdi2D(context.Quality, 2, 0, dashes, 0xFF000000u, 0, false))
						pen.DrawLine(context, new PointF(2, 5), new PointF(9, 5), true);
				});
				Render(plain, 1, false, context =>
				{
					using (var pen = new ElementPenGdi2D(context.Quality, 2, 0, dashes, 0xFF000000u, 0, false))
						pen.DrawLine(context, new PointF(2, 5), new PointF(9, 5), true);
				});

				for (var x = 3; x < 9; x++)
					Assert.Equal(Black, Pixel(capped, x, 5));
				var gaps = 0;
				for (var x = 3; x < 9; x++)
					if (plain.GetPixel(x, 5).A == 0)
						gaps++;
				Assert.NotEqual(0, gaps);
			}
		}
	}
}
