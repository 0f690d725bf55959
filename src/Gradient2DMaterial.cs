/*
 * Builds a two-colour linear gradient with a movable focus for both WPF and GDI+ drawing. Each
 * fragment converts its colours to ARGB once, then on every brush request shifts the two end
 * points by the optional scale vector. It maps focus to a position where color1 peaks and color0
 * lies at the ends. The WPF class expresses this as gradient stops and the GDI class as a Blend of
 * colour factors.
 */
using System;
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

sealed class LinearGradientFragmentWpf2D : ElementBrushFragmentWpf2D {

	//fields
	private readonly uint argb0;
	private readonly uint argb1;
	private readonly Vector2 point0;
	private readonly Vector2 point1;
	private readonly double focus;

	//constructor
	internal LinearGradientFragmentWpf2D( uint ver, Color color0, Color color1, Vector2 point0, Vector2 point1, double focus ): base( ver ) {
		this.argb0	= ColorType.ToArgb( color0 );
		this.argb1	= ColorType.ToArgb( color1 );
		this.point0	= point0;
		this.point1	= point1;
		this.focus	= focus;
	}

	//methods
	override public ElementBrushWpf2D CreateBrush( ElementDrawFragmentContextWpf2D context, Vector2 origin, Vector2? scale ) {
		Brush brush = this.ToFreezedBrush( scale );
		return new ElementBrushWpf2D( this, brush );
	}

	override public ElementPreviewBrush CreatePreviewBrush( Model model ) {
		Brush brush = this.ToFreezedBrush( null );
		return new ElementPreviewBrush( brush );
	}

	/// <summary>
	/// Adds the scale vector to both points rather than multiplying by it, then builds an immutable
	/// brush whose points are in absolute user coordinates.
	/// </summary>
	private Brush ToFreezedBrush( Vector2? scale ) {
		Vector2 _point0;
		Vector2 _point1;
		if ( scale.HasValue ) {
			 _point0	= point0 + scale.Value;
			 _point1	= point1 + scale.Value;
		} else {
			_point0	= this.point0;
			_point1	= this.point1;
		}
		GradientStopCollection collection = new GradientStopCollection();
		// Focus is mapped linearly so that -1 gives 0, 0 gives 0.5 and 1 gives 1, and the branches
		// below place the color1 stop at this offset.
		double offset = ( 1 + focus ) / 2;
		Color _color0 = ColorType.ArgbToColor( this.argb0 );
		Color _color1 = ColorType.ArgbToColor( this.argb1 );
		// At or below zero the color1 stop lies before the start, so only the fade from it toward
		// color0 at 1.0 is visible.
		if ( offset <= 0 ) {
			collection.Add( new GradientStop( _color1, offset ) );
			collection.Add( new GradientStop( _color0, 1.0 ) );
		} else if ( offset < 0.5 ) {
			offset = 1 - offset;
			collection.Add( new GradientStop( _color0, 1 - offset * 2 ) );
			collection.Add( new GradientStop( _color1, 1 - offset ) );
			collection.Add( new GradientStop( _color0, 1.0 ) );
		} else if ( offset < 1 ) {
			collection.Add( new GradientStop( _color0, 0.0 ) );
			collection.Add( new GradientStop( _color1, offset ) );
			collection.Add( new GradientStop( _color0, offset * 2 ) );
		} else {
			collection.Add( new GradientStop( _color0, 0.0 ) );
			collection.Add( new GradientStop( _color1, offset ) );
		}
		LinearGradientBrush brush = new LinearGradientBrush( collection, _point0, _point1 );
		brush.MappingMode = BrushMappingMode.Absolute;
		brush.Freeze();
		return brush;
	}
}








sealed class LinearBlendGradientFragmentGdi2D: ElementBrushFragmentGdi2D {

	//fields
	private readonly uint argb0;
	private readonly uint argb1;
	private readonly Vector2 point0;
	private readonly Vector2 point1;
	private readonly double focus;

	//constructor
	internal LinearBlendGradientFragmentGdi2D( uint ver, Color color0, Color color1, Vector2 point0, Vector2 point1, double focus ): base( ver ) {
		this.argb0	= ColorType.ToArgb( color0 );
		this.argb1	= ColorType.ToArgb( color1 );
		this.point0	= point0;
		this.point1	= point1;
		this.focus	= focus;
	}

	//methods
	override public ElementBrushGdi2D CreateBrush( ElementDrawFragmentContextGdi2D context, Vector2 origin, Vector2? scale ) {
		Vector2 _point0	= this.point0;
		Vector2 _point1	= this.point1;
		if ( scale.HasValue ) {
			_point0	+= scale.Value;
			_point1	+= scale.Value;
		}
		Drawing.PointF p0	= _point0.ToGdi();
		Drawing.PointF p1	= _point1.ToGdi();
		// Point coordinates that differ by less than 0.001 are made equal, so a nearly horizontal
		// or vertical gradient becomes exactly axis-aligned.
		if ( System.Math.Abs( p1.X - p0.X ) < 0.001f ) {
			p1.X	= p0.X;
		}
		if ( System.Math.Abs( p1.Y - p0.Y ) < 0.001f ) {
			p1.Y	= p0.Y;
		}
		Drawing.Drawing2D.Blend blend;
		// Blend factors are the share of color1, so 0 is color0 and 1 is color1. Positions run
		// from p0 at 0 to p1 at 1.
		double offset = ( 1 + focus ) / 2;
		if ( offset <= 0 ) {
			blend = new Drawing2D.Blend( 2 );
			blend.Positions[ 0 ]	= 0.0f;
			blend.Positions[ 1 ]	= 1.0f;
			// For offset -1 the start factor is 1 / 2 = 0.5, which fades to pure color0 at the
			// end.
			blend.Factors[ 0 ]	= (float) ( 1 / ( 1 - offset ) );
			blend.Factors[ 1 ]	= 0.0f;
		} else if ( offset < 0.5 ) {
			offset = 1 - offset;
			blend = new Drawing2D.Blend( 3 );
			blend.Positions[ 0 ]	= 0.0f;
			blend.Positions[ 1 ]	= 1.0f - (float) offset;
			blend.Positions[ 2 ]	= 1.0f;
			// With the offset flipped to 1 - offset, an original offset of 0.25 puts the peak at
			// 0.25 with a start factor of 0.25 / 0.75 ≈ 0.33.
			blend.Factors[ 0 ]	= (float) ( ( 1 - offset ) / offset );
			blend.Factors[ 1 ]	= 1.0f;
			blend.Factors[ 2 ]	= 0.0f;
		} else if ( offset < 1 ) {
			blend = new Drawing2D.Blend( 3 );
			blend.Positions[ 0 ]	= 0.0f;
			blend.Positions[ 1 ]	= (float) offset;
			blend.Positions[ 2 ]	= 1.0f;
			blend.Factors[ 0 ]	= 0.0f;
			blend.Factors[ 1 ]	= 1.0f;
			// For an offset of 0.75 the end factor is 0.25 / 0.75 ≈ 0.33. For an offset of 0.5 it
			// is 1, giving full color1 at the end.
			blend.Factors[ 2 ]	= (float) ( ( 1 - offset ) / offset );
		} else if ( offset == 1 ) {
			blend = new Drawing2D.Blend( 2 );
			blend.Positions[ 0 ]	= 0.0f;
			blend.Positions[ 1 ]	= 1.0f;
			blend.Factors[ 0 ]	= 0.0f;
			blend.Factors[ 1 ]	= 1.0f;
		} else {
			blend = new Drawing2D.Blend( 2 );
			blend.Positions[ 0 ]	= 0.0f;
			blend.Positions[ 1 ]	= 1.0f;
			blend.Factors[ 0 ]	= 0.0f;
			// Past 1 the peak lies beyond p1, so the end only reaches 1 / offset. For example, an
			// offset of 2 gives 0.5.
			blend.Factors[ 1 ]	= (float) ( 1 / offset );
		}
		Drawing.Color color0	= ColorConverter.ToGdiColor( this.argb0 );
		Drawing.Color color1	= ColorConverter.ToGdiColor( this.argb1 );
		Drawing2D.LinearGradientBrush brush = new Drawing2D.LinearGradientBrush( p0, p1, color0, color1 );
		brush.Blend	= blend;
		// TileFlipX mirrors the gradient on each repetition beyond the p0 to p1 span, so the
		// colour stays continuous instead of jumping back at the span's end.
		brush.WrapMode	= Drawing2D.WrapMode.TileFlipX;
		return new ElementBrushGdi2D( this, brush );
	}
}
