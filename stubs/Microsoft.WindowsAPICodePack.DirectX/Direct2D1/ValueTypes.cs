// A stand-in for the Windows API Code Pack DirectX library (Direct2D value types): each holds its
// fields as the callers use them.
namespace Microsoft.WindowsAPICodePack.DirectX.Direct2D1
{
	using System;
	using Microsoft.WindowsAPICodePack.DirectX.Direct3D;
	using Microsoft.WindowsAPICodePack.DirectX.Graphics;

	/// <summary>A colour of four channels from 0 to 1.</summary>
	public struct ColorF
	{
		public float Red, Green, Blue, Alpha;

		public ColorF(float red, float green, float blue, float alpha)
		{
			this.Red = red; this.Green = green; this.Blue = blue; this.Alpha = alpha;
		}
	}

	public struct Point2F
	{
		public float X, Y;

		public Point2F(float x, float y) { this.X = x; this.Y = y; }
	}

	public struct SizeF
	{
		public float Width, Height;

		public SizeF(float width, float height) { this.Width = width; this.Height = height; }
	}

	public struct SizeU
	{
		public uint Width, Height;

		public SizeU(uint width, uint height) { this.Width = width; this.Height = height; }
	}

	public struct RectF
	{
		public float Left, Top, Right, Bottom;

		public RectF(float left, float top, float right, float bottom)
		{
			this.Left = left; this.Top = top; this.Right = right; this.Bottom = bottom;
		}

		public float Width { get { return this.Right - this.Left; } }

		public float Height { get { return this.Bottom - this.Top; } }
	}

	/// <summary>A 3x2 affine matrix; points are row vectors: (x, y, 1) times the matrix.</summary>
	public struct Matrix3x2F
	{
		public float M11, M12, M21, M22, M31, M32;

		public Matrix3x2F(float m11, float m12, float m21, float m22, float m31, float m32)
		{
			this.M11 = m11; this.M12 = m12; this.M21 = m21; this.M22 = m22; this.M31 = m31; this.M32 = m32;
		}

		public static Matrix3x2F Identity { get { return new Matrix3x2F(1, 0, 0, 1, 0, 0); } }

		/// <summary>A rotation by angle degrees (clockwise on a y-down target) about center.</summary>
		public static Matrix3x2F Rotation(float angle, Point2F center)
		{
			double radians = angle * Math.PI / 180.0;
			float cos = (float)Math.Cos(radians), sin = (float)Math.Sin(radians);
			return new Matrix3x2F(cos, sin, -sin, cos,
				center.X - center.X * cos + center.Y * sin,
				center.Y - center.X * sin - center.Y * cos);
		}

		/// <summary>The transform of first followed by second.</summary>
		public static Matrix3x2F operator *(Matrix3x2F first, Matrix3x2F second)
		{
			return new Matrix3x2F(
				first.M11 * second.M11 + first.M12 * second.M21, first.M11 * second.M12 + first.M12 * second.M22,
				first.M21 * second.M11 + first.M22 * second.M21, first.M21 * second.M12 + first.M22 * second.M22,
				first.M31 * second.M11 + first.M32 * second.M21 + second.M31, first.M31 * second.M12 + first.M32 * second.M22 + second.M32);
		}

		internal Point2F TransformPoint(Point2F point)
		{
			return new Point2F(point.X * this.M11 + point.Y * this.M21 + this.M31, point.X * this.M12 + point.Y * this.M22 + this.M32);
		}
	}

	public struct Ellipse
	{
		public Point2F Point;
		public float RadiusX, RadiusY;

		public Ellipse(Point2F point, float radiusX, float radiusY)
		{
			this.Point = point; this.RadiusX = radiusX; this.RadiusY = radiusY;
		}
	}

	/// <summary>An elliptical arc from the current point to Point.</summary>
	public struct ArcSegment
	{
		public Point2F Point;
		public SizeF Size;
		public float RotationAngle;
		public SweepDirection SweepDirection;
		public ArcSize ArcSize;

		public ArcSegment(Point2F point, SizeF size, float rotationAngle, SweepDirection sweepDirection, ArcSize arcSize)
		{
			this.Point = point; this.Size = size; this.RotationAngle = rotationAngle; this.SweepDirection = sweepDirection; this.ArcSize = arcSize;
		}
	}

	/// <summary>A cubic Bezier from the current point through two control points to Point3.</summary>
	public struct BezierSegment
	{
		public Point2F Point1, Point2, Point3;

		public BezierSegment(Point2F point1, Point2F point2, Point2F point3)
		{
			this.Point1 = point1; this.Point2 = point2; this.Point3 = point3;
		}
	}

	public struct PixelFormat
	{
		public Format Format;
		public AlphaMode AlphaMode;

		public PixelFormat(Format format, AlphaMode alphaMode) { this.Format = format; this.AlphaMode = alphaMode; }
	}

	public struct BitmapProperties
	{
		public PixelFormat PixelFormat;
		public float DpiX, DpiY;

		public BitmapProperties(PixelFormat pixelFormat, float dpiX, float dpiY)
		{
			this.PixelFormat = pixelFormat; this.DpiX = dpiX; this.DpiY = dpiY;
		}
	}

	public struct BrushProperties
	{
		public float Opacity;
		public Matrix3x2F Transform;

		public BrushProperties(float opacity, Matrix3x2F transform) { this.Opacity = opacity; this.Transform = transform; }
	}

	public struct GradientStop
	{
		public float Position;
		public ColorF Color;

		public GradientStop(float position, ColorF color) { this.Position = position; this.Color = color; }
	}

	public struct LinearGradientBrushProperties
	{
		public Point2F StartPoint, EndPoint;

		public LinearGradientBrushProperties(Point2F startPoint, Point2F endPoint) { this.StartPoint = startPoint; this.EndPoint = endPoint; }
	}

	public struct RadialGradientBrushProperties
	{
		public Point2F Center, GradientOriginOffset;
		public float RadiusX, RadiusY;

		public RadialGradientBrushProperties(Point2F center, Point2F gradientOriginOffset, float radiusX, float radiusY)
		{
			this.Center = center; this.GradientOriginOffset = gradientOriginOffset; this.RadiusX = radiusX; this.RadiusY = radiusY;
		}
	}

	public struct StrokeStyleProperties
	{
		public CapStyle StartCap, EndCap, DashCap;
		public LineJoin LineJoin;
		public float MiterLimit;
		public DashStyle DashStyle;
		public float DashOffset;

		public StrokeStyleProperties(CapStyle startCap, CapStyle endCap, CapStyle dashCap, LineJoin lineJoin, float miterLimit, DashStyle dashStyle, float dashOffset)
		{
			this.StartCap = startCap; this.EndCap = endCap; this.DashCap = dashCap; this.LineJoin = lineJoin;
			this.MiterLimit = miterLimit; this.DashStyle = dashStyle; this.DashOffset = dashOffset;
		}
	}

	public struct LayerParameters
	{
		public RectF ContentBounds;
		public Geometry GeometricMask;
		public AntiAliasMode MaskAntiAliasMode;
		public Matrix3x2F MaskTransform;
		public float Opacity;
		public Brush OpacityBrush;
		public LayerOptions Options;

		public LayerParameters(RectF contentBounds, Geometry geometricMask, AntiAliasMode maskAntiAliasMode, Matrix3x2F maskTransform, float opacity, Brush opacityBrush, LayerOptions options)
		{
			this.ContentBounds = contentBounds; this.GeometricMask = geometricMask; this.MaskAntiAliasMode = maskAntiAliasMode;
			this.MaskTransform = maskTransform; this.Opacity = opacity; this.OpacityBrush = opacityBrush; this.Options = options;
		}
	}

	public struct RenderTargetProperties
	{
		public RenderTargetType Type;
		public PixelFormat PixelFormat;
		public float DpiX, DpiY;
		public RenderTargetUsages Usage;
		public FeatureLevel MinimumFeatureLevel;

		public RenderTargetProperties(RenderTargetType type, PixelFormat pixelFormat, float dpiX, float dpiY, RenderTargetUsages usage, FeatureLevel minimumFeatureLevel)
		{
			this.Type = type; this.PixelFormat = pixelFormat; this.DpiX = dpiX; this.DpiY = dpiY; this.Usage = usage; this.MinimumFeatureLevel = minimumFeatureLevel;
		}
	}
}

namespace Microsoft.WindowsAPICodePack.DirectX.Direct2D1
{
	public struct FactoryOptions
	{
		public DebugLevel DebugLevel;

		public FactoryOptions(DebugLevel debugLevel) { this.DebugLevel = debugLevel; }
	}
}
