/*
 * Builds a circular gradient that runs from color1 at a centre point to color0 at a fixed radius,
 * with one fragment for GDI+ and one for WPF. Both fragments store the colours as ARGB and the
 * centre and radius as given. On each request they shift the centre by the optional scale vector.
 * The GDI class fills an elliptical path with a path gradient, and the WPF class sets up a radial
 * gradient in absolute coordinates.
 */
using System.Windows;
using System.Windows.Media;
using CyteNo.TrendX.Math.Geometry;
using CyteNo.TrendX.VisualModel;
using CyteNo.TrendX.VisualModel.Base2D;
using CyteNo.TrendX.VisualModel.Devices.Gdi2D;
using CyteNo.TrendX.VisualModel.Devices.Wpf2D;
using Drawing2D = System.Drawing.Drawing2D;
using Drawing = System.Drawing;
using CyteNo.TrendX.Framework;
using CyteNo.TrendX.Graphics.Gdi;
using ColorConverter = CyteNo.TrendX.Graphics.Gdi.ColorConverter;

sealed class PathGradientFragmentGdi2D: ElementBrushFragmentGdi2D {

	//fields
	private readonly uint argb0;
	private readonly uint argb1;
	private readonly Vector2 point0;
	private readonly double radius;

	//constructor
	internal PathGradientFragmentGdi2D( uint ver, Color color0, Color color1, Vector2 origin, double radius ): base( ver ) {
		this.argb0	= ColorType.ToArgb( color0 );
		this.argb1	= ColorType.ToArgb( color1 );
		this.point0	= origin;
		this.radius	= radius;
	}

	//methods
	override public ElementBrushGdi2D CreateBrush( ElementDrawFragmentContextGdi2D context, Vector2 origin, Vector2? scale ) {
		// Only the centre is shifted by the scale vector, and the radius stays unchanged.
		Vector2 _origin	= this.point0;
		if ( scale.HasValue ) {
			_origin += scale.Value;
		}
		Drawing.PointF o = _origin.ToGdi();
		Drawing2D.GraphicsPath path = new Drawing2D.GraphicsPath();
		using ( path ) {
			float _r	= (float) this.radius;
			// The bounding square has a side of twice the radius and is centred on o, so the added
			// ellipse is a circle of the stored radius.
			Drawing.RectangleF rect = new Drawing.RectangleF( o.X - _r, o.Y - _r, _r * 2, _r *2 );
			path.AddEllipse( rect );
			// The path supplies the outline where color0 is reached, and CenterColor and
			// CenterPoint set color1 at o. The using block disposes the path once the brush has
			// been created from it.
			Drawing2D.PathGradientBrush brush	= new Drawing2D.PathGradientBrush( path );
			brush.CenterColor					= ColorConverter.ToGdiColor( this.argb1 );
			brush.SurroundColors				= new Drawing.Color[] { ColorConverter.ToGdiColor( this.argb0 ) };
			brush.CenterPoint					= o;
			return new ElementBrushGdi2D( this, brush );
		}
	}
}








sealed class RadialGradientFragmentWpf2D: ElementBrushFragmentWpf2D {

	//fields
	private readonly uint argb0;
	private readonly uint argb1;
	private readonly Vector2 point0;
	private readonly double radius;

	//constructor
	internal RadialGradientFragmentWpf2D( uint ver, Color color0, Color color1, Vector2 origin, double radius ): base( ver ) {
		this.argb0	= ColorType.ToArgb( color0 );
		this.argb1	= ColorType.ToArgb( color1 );
		this.point0	= origin;
		this.radius	= radius;
	}

	//methods
	override public ElementBrushWpf2D CreateBrush( ElementDrawFragmentContextWpf2D context, Vector2 origin, Vector2? scale ) {
		Brush brush = this.CreFreezedBrush( scale );
		return new ElementBrushWpf2D( this, brush );
	}

	override public ElementPreviewBrush CreatePreviewBrush( Model model ) {
		Brush brush = this.CreFreezedBrush( null );
		return new ElementPreviewBrush( brush );
	}

	//methods (local)
	private Brush CreFreezedBrush( Vector2? scale ) {
		Vector2 _origin	= this.point0;
		if ( scale.HasValue ) {
			_origin += scale.Value;
		}
		Color _color0	= ColorType.ArgbToColor( this.argb0 );
		Color _color1	= ColorType.ArgbToColor( this.argb1 );
		// The start colour color1 is placed at GradientOrigin and the end colour color0 at the
		// radius. Absolute mapping makes the centre and radius user-space units rather than
		// fractions of the filled bounds.
		RadialGradientBrush brush = new RadialGradientBrush( _color1, _color0 );
		brush.MappingMode		= BrushMappingMode.Absolute;
		brush.GradientOrigin	= _origin;
		brush.Center			= _origin;
		// RadiusX and RadiusY are given the same value, so the gradient is circular.
		brush.RadiusY = brush.RadiusX	= this.radius;
		brush.Freeze();
		return brush;
	}
}
