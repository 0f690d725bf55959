// A stand-in for the Windows API Code Pack DirectX library (Direct2D brushes): each keeps the
// colour, bitmap or gradient that it was created with.
namespace Microsoft.WindowsAPICodePack.DirectX.Direct2D1
{
	using System.Collections.Generic;
	using System.Linq;

	public abstract class Brush : DirectObject
	{
		internal Brush(BrushProperties properties)
		{
			this.Opacity = properties.Opacity;
			this.Transform = properties.Transform;
		}

		internal float Opacity { get; private set; }

		public Matrix3x2F Transform { get; set; }
	}

	public sealed class SolidColorBrush : Brush
	{
		internal SolidColorBrush(ColorF color) : base(new BrushProperties(1f, Matrix3x2F.Identity)) { this.Color = color; }

		internal ColorF Color { get; private set; }
	}

	public sealed class BitmapBrush : Brush
	{
		internal BitmapBrush(D2DBitmap bitmap, BrushProperties properties) : base(properties) { this.Bitmap = bitmap; }

		internal D2DBitmap Bitmap { get; private set; }

		public ExtendMode ExtendModeX { get; set; }

		public ExtendMode ExtendModeY { get; set; }

		public BitmapInterpolationMode InterpolationMode { get; set; }
	}

	public sealed class GradientStopCollection : DirectObject
	{
		internal GradientStopCollection(IEnumerable<GradientStop> stops, Gamma gamma, ExtendMode extendMode)
		{
			this.Stops = stops.ToArray();
			this.Gamma = gamma;
			this.ExtendMode = extendMode;
		}

		internal GradientStop[] Stops { get; private set; }

		internal Gamma Gamma { get; private set; }

		internal ExtendMode ExtendMode { get; private set; }
	}

	public sealed class LinearGradientBrush : Brush
	{
		internal LinearGradientBrush(LinearGradientBrushProperties properties, GradientStopCollection stops)
			: base(new BrushProperties(1f, Matrix3x2F.Identity))
		{
			this.Properties = properties;
			this.GradientStops = stops.Stops;
		}

		internal LinearGradientBrushProperties Properties { get; private set; }

		internal GradientStop[] GradientStops { get; private set; }
	}

	public sealed class RadialGradientBrush : Brush
	{
		internal RadialGradientBrush(RadialGradientBrushProperties properties, GradientStopCollection stops)
			: base(new BrushProperties(1f, Matrix3x2F.Identity))
		{
			this.Properties = properties;
			this.GradientStops = stops.Stops;
		}

		internal RadialGradientBrushProperties Properties { get; private set; }

		internal GradientStop[] GradientStops { get; private set; }
	}
}
