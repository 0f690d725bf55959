// A stand-in for the Windows API Code Pack DirectX library (Direct2D enumerations): the values
// that the callers name.
namespace Microsoft.WindowsAPICodePack.DirectX.Direct2D1
{
	using System;

	public enum AlphaMode { Premultiplied = 1, Ignore = 3 }
	public enum AntiAliasMode { PerPrimitive = 0, Aliased = 1 }
	public enum TextAntiAliasMode { Grayscale = 2, Aliased = 3 }
	public enum ArcSize { Small = 0, Large = 1 }
	public enum SweepDirection { CounterClockwise = 0, Clockwise = 1 }
	public enum CapStyle { Flat = 0, Round = 2, Triangle = 3 }
	public enum LineJoin { Miter = 0, Bevel = 1, Round = 2 }
	public enum DashStyle { Solid = 0, Custom = 5 }
	public enum FigureBegin { Filled = 0, Hollow = 1 }
	public enum FigureEnd { Open = 0, Closed = 1 }
	public enum FillMode { Winding = 1 }
	public enum CombineMode { Exclude = 3 }
	public enum ExtendMode { Clamp = 0, Wrap = 1, Mirror = 2 }
	public enum Gamma { StandardRgb = 0 }
	public enum BitmapInterpolationMode { NearestNeighbor = 0, Linear = 1 }
	public enum CompatibleRenderTargetOptions { None = 0 }
	public enum LayerOptions { None = 0 }
	public enum RenderTargetType { Default = 0 }
	[Flags] public enum RenderTargetUsages { None = 0 }
	public enum D2DFactoryType { Multithreaded = 1 }
	public enum DebugLevel { None = 0 }
}
