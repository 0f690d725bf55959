// A stand-in for the Windows API Code Pack DirectX library (Direct2D brushes): nothing is drawn, so
// a brush keeps only the transform that the callers set and read.
namespace Microsoft.WindowsAPICodePack.DirectX.Direct2D1
{
	public abstract class Brush : DirectObject
	{
		internal Brush(BrushProperties properties)
		{
			this.Transform = properties.Transform;
		}

		public Matrix3x2F Transform { get; set; }
	}

	public sealed class SolidColorBrush : Brush
	{
		internal SolidColorBrush() : base(new BrushProperties(1f, Matrix3x2F.Identity)) { }
	}

	public sealed class BitmapBrush : Brush
	{
		internal BitmapBrush(BrushProperties properties) : base(properties) { }

		public ExtendMode ExtendModeX { get; set; }

		public ExtendMode ExtendModeY { get; set; }

		public BitmapInterpolationMode InterpolationMode { get; set; }
	}

	public sealed class GradientStopCollection : DirectObject
	{
		internal GradientStopCollection() { }
	}

	public sealed class LinearGradientBrush : Brush
	{
		internal LinearGradientBrush() : base(new BrushProperties(1f, Matrix3x2F.Identity)) { }
	}

	public sealed class RadialGradientBrush : Brush
	{
		internal RadialGradientBrush() : base(new BrushProperties(1f, Matrix3x2F.Identity)) { }
	}
}
