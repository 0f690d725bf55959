/*
 * Turns a list of line definitions into tiled WPF brushes, one brush per line, each repeating a
 * stroked segment across the filled area. Every tile is Position in size and has a horizontal
 * stroke through its middle. Each tile is anchored at the line's origin, shifted by the scale
 * vector, and rotated by the line's direction about that anchor. The preview path passes no
 * context, a zero origin and no scale.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using CyteNo.TrendX.Framework;
using CyteNo.TrendX.Math.Geometry;
using CyteNo.TrendX.VisualModel;
using CyteNo.TrendX.VisualModel.Base2D;
using CyteNo.TrendX.VisualModel.Devices.Wpf2D;
using CyteNo.TrendX.VisualModel.Elements.Materials;

sealed class LinePatternFragmentWpf2D: ElementBrushFragmentWpf2D {

	//fields
	private readonly Lines2DMaterial.DrawnLine[] lines;

	//constructor
		internal LinePatternFragmentWpf2D( uint ver, Lines2DMaterial.DrawnLine[] lines ): base( ver ) {
		this.lines	= lines;
	}

	//methods (local)
	private Pen CreatePen( ElementDrawFragmentContextWpf2D context, Lines2DMaterial.DrawnLine line ) {
		double width			= line.Thickness;
		double[] dashes			= line.DashStyle;
		// A drawing context may change the width and the dash pattern. In preview the context is
		// null, so the stored values are used.
		if ( context != null ) {
			context.AdjustPen( ref width, ref dashes );
		}
		Color color			= ColorType.ArgbToColor( line.Color );
		SolidColorBrush br	= new SolidColorBrush( color );
		Pen pen				= new Pen( br, width );
		pen.StartLineCap = pen.EndLineCap		= PenLineCap.Flat;
		if ( dashes != null ) {
			// Dashes start half a first dash into the pattern, and flat caps keep dashes and ends
			// from extending past their nominal length.
			pen.DashStyle			= new DashStyle( dashes, dashes[ 0 ] / 2 );
			pen.DashCap				= PenLineCap.Flat;
		}
		pen.Freeze();
		return pen;
	}

	private Brush CreateBrush(
		ElementDrawFragmentContextWpf2D context,
		Lines2DMaterial.DrawnLine line,
		Vector2 origin,
		Vector2? scale
	) {
		//バックプレーン - 線を描く
		Pen pen				= this.CreatePen( context, line );
		// The segment spans the full tile width at half the tile height.
		LineGeometry gline	= new LineGeometry( new Point( 0, line.Position.Y / 2 ), new Point( line.Position.X, line.Position.Y / 2 ) );
		GeometryDrawing gd	= new GeometryDrawing( null, pen, gline );
		Vector2 sp		= line.Origin3;
		if ( scale.HasValue ) {
			sp	+= scale.Value;
		}
		double angle	= AngleType.Regulate( line.Direction2 );
		Vector2 op		= origin;
		if ( scale.HasValue ) {
			op	+= scale.Value;
		}
		Vector2 delta	= sp - op;
		// When the anchor is 10000 or more units from the origin on either axis, it is moved by
		// whole tiles toward the origin. Because the pattern repeats every tile, this does not
		// change what is drawn. The reduction is done in the unrotated frame, and the result is
		// then rotated back.
		if ( System.Math.Abs( delta.X ) >= 10000 || System.Math.Abs( delta.Y ) >= 10000 ) {
			if ( angle != 0 ) {
				Matrix2D inverse	= Matrix2D.Rotation( -angle );
				op.TransformPoint( inverse );
				delta.TransformVector( inverse );
			}
			// The remainder keeps the sign of delta. For example, with a delta.X of 25003 and a
			// tile width of 8, the anchor X becomes op.X + 3.
			sp.X	= op.X + delta.X % line.Position.X;
			sp.Y	= op.Y + delta.Y % line.Position.Y;
			if ( angle != 0 ) {
				Matrix2D matrix	= Matrix2D.Rotation( angle );
				sp.TransformPoint( matrix );
			}
		}
		Rect viewport	= new Rect( (Size)line.Position );
		Rect viewbox	= viewport;
		viewport.X		= sp.X;
		// Moving the viewport up by half a tile places the stroke, which sits at half height in
		// the tile, exactly through the anchor.
		viewport.Y		= sp.Y - line.Position.Y / 2;
		Transform transform;
		// Rotation about the anchor is skipped when the angle is negligible, and the brush is then
		// left without a transform.
		if ( !AngleType.IsTinyDirection( angle ) ) {
			transform		= new RotateTransform( AngleType.ToDegree( angle ), sp.X, sp.Y );
		} else {
			transform		= null;
		}
		DrawingBrush db		= new System.Windows.Media.DrawingBrush( gd );
		db.TileMode			= TileMode.Tile;
		db.ViewportUnits	= db.ViewboxUnits	= BrushMappingMode.Absolute;
		db.Viewbox			= viewbox;
		db.Viewport			= viewport;
		// The viewbox is the same size as the viewport, and Stretch None draws the tile content
		// one to one.
		db.Stretch			= Stretch.None;
		db.Transform		= transform;
		db.Freeze();
		return db;
	}

	private IEnumerable<Brush> CreateBrushes( ElementDrawFragmentContextWpf2D context, Vector2 origin, Vector2? scale ) {
		// ToArray builds every brush immediately, so the returned sequence is not recomputed each
		// time it is enumerated.
		return this.lines.Select( line=> this.CreateBrush( context, line, origin, scale ) ).ToArray();
	}

	//methods
	override public ElementBrushWpf2D CreateBrush( ElementDrawFragmentContextWpf2D context, Vector2 origin, Vector2? scale ) {
		IEnumerable<Brush> brush = this.CreateBrushes( context, origin, scale );
		return new ElementBrushWpf2D( this, brush );
	}

	override public ElementPreviewBrush CreatePreviewBrush( Model model ) {
		IEnumerable<Brush> brush = this.CreateBrushes( null, Vector2.Zero, null );
		return new ElementPreviewBrush( brush );
	}
}
