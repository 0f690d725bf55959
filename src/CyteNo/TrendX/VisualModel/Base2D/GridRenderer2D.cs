/*
 * Draws the active grid of a 2D view onto a WPF drawing context, in section coordinates mapped to
 * the device by the view's matrix. Render builds one clip geometry per grid area. RenderArea then
 * handles each graduation of an area: fine finite grids are filled with a tiled brush, and other
 * grids are drawn as line or dot geometry. Line and dot positions are worked out in a local frame
 * shifted by the graduation offset, rotated by the area angle and placed at the area origin, then
 * mapped back. Later areas in the list take over the parts of earlier areas they overlap.
 */
using System.Collections.Generic;
using System.Linq;
using CyteNo.TrendX.Collections.Extended;
using CyteNo.TrendX.Math.Geometry;
using CyteNo.TrendX.Math.Geometry2D;
using Point = System.Windows.Point;
using Rect = System.Windows.Rect;
using Size = System.Windows.Size;

namespace CyteNo.TrendX.VisualModel.Base2D
{
	using Media = System.Windows.Media;

	public sealed class GridRenderer2D
	{
		readonly RenderTarget renderTarget;

		/// <summary>
		/// Indexed by the integer value of the graduation type; a null entry gives a solid pen.
		/// Values are in multiples of pen thickness, as WPF dash arrays are.
		/// </summary>
		static readonly double[][] DashPatterns = {
			null,
			null,
			new[] { 3.0, 6.0 },
			new[] { 24.0, 6.0 },
			new[] { 24.0, 6.0, 3.0, 6.0 },
			new[] { 24.0, 6.0, 3.0, 6.0, 3.0, 6.0 },
			null
		};

		public GridRenderer2D( RenderTarget renderTarget )
		{
			this.renderTarget = renderTarget;
		}

		RenderTarget RenderTarget
		{
			get { return this.renderTarget; }
		}

		View2D View
		{
			get { return ( View2D )this.RenderTarget.View; }
		}

		#region グリッド描画
		/// <summary>
		/// Geometries are built for all areas before any drawing, because each area's clip needs
		/// the geometries of the areas after it.
		/// </summary>
		public void
		Render( Media.DrawingContext context )
		{
			var grid = this.View.EnabledGrid;

			if ( !grid.IsActive ) {
				return;
			}

			var geometries = grid.Areas
				.Select( ( area, index ) => this.GetAreaGeometry( area, grid.Areas, index ) )
				.ToArray();

			// Every later coordinate is in section units; this transform maps them to the device
			// and is popped after the last area.
			context.PushTransform( new Media.MatrixTransform( ( Media.Matrix )this.View.SectionToDeviceMatrix ) );

			for ( int i = 0 ; i < grid.Areas.Count ; i++ ) {
				var area = grid.Areas[i];
				this.RenderArea( context, area, geometries, i );
			}

			context.Pop();
		}

		/// <summary>
		/// Snapshot of one graduation inside one area. For finite grids its origin and offset are
		/// reduced so the numbers stay near the viewport.
		/// </summary>
		sealed class GraduationContext
		{
			public readonly GridGraduationType Type;

			public readonly Media.Color Color;

			public readonly Vector2 AreaOrigin;

			public readonly double AreaAngle;

			public readonly Vector2 Offset;

			public readonly Vector2 Interval;

			public readonly bool IsInfinity;

			public
			GraduationContext( GridArea area, GridGraduation graduation, Vector2 beginForRegulate )
			{
				this.Type = graduation.Type;
				this.Color = graduation.Color;
				this.AreaOrigin = area.Origin;
				this.AreaAngle = area.Angle;
				this.Offset = graduation.Offset;
				this.Interval = graduation.Interval;
				// Negative intervals would flip floor and ceiling in CreateEndPoints, so only
				// magnitudes are kept.
				this.Interval.X = System.Math.Abs( this.Interval.X );
				this.Interval.Y = System.Math.Abs( this.Interval.Y );
				this.IsInfinity = graduation.IsInfinity;

				if ( !this.IsInfinity ) {
					var toLocalMatrix = Matrix2D.Rotation( area.Angle );
					var toGlobalMatrix = Matrix2D.Rotation( -area.Angle );

					var begin = beginForRegulate;
					var areaOrigin = this.AreaOrigin;
					begin.TransformPoint( toGlobalMatrix );
					areaOrigin.TransformPoint( toGlobalMatrix );

					// Moves the origin by whole intervals to within one interval of the viewport
					// centre, so line positions do not change. Example: begin 100, origin 7,
					// interval 10 gives 100 + (-93 % 10) = 97, which lines up with 7.
					this.AreaOrigin.X = begin.X + ( areaOrigin.X - begin.X ) % this.Interval.X;
					this.AreaOrigin.Y = begin.Y + ( areaOrigin.Y - begin.Y ) % this.Interval.Y;

					// Rotates the reduced origin back into the frame the area origin came from.
					this.AreaOrigin.TransformPoint( toLocalMatrix );

					// C# % keeps the sign, so each offset stays within plus or minus one interval.
					this.Offset.X = this.Offset.X % this.Interval.X;
					this.Offset.Y = this.Offset.Y % this.Interval.Y;
				}
			}
		}

		void
		RenderArea( Media.DrawingContext context, GridArea area, Media.Geometry[] areaGeometries, int areaIndex )
		{
			if ( areaGeometries[areaIndex] == null ) {
				return;
			}

			Media.Geometry areaGeometry = this.GetClipGeometry( area, areaGeometries, areaIndex );

			if ( areaGeometry == null ) {
				return;
			}

			// The viewport centre serves as the anchor when origins are reduced.
			var r = this.View.ViewportRect;
			Vector2 begin = r.Center;
			// Example: an 800 by 600 viewport gives 200.
			var length = System.Math.Max( this.View.ViewportRect.Size.X, this.View.ViewportRect.Size.Y ) / 4;

			foreach ( GridGraduation graduation in area.Graduations )  {
				if ( graduation.Type == GridGraduationType.None ) {
					continue;
				}

				var gc = new GraduationContext( area, graduation, begin );

				// A grid counts as coarse only when both intervals reach the quarter viewport
				// size. A coarse finite grid is drawn as geometry, and a finer one is drawn as a
				// tile brush.
				bool isCoarse = gc.Interval.X >= length && gc.Interval.Y >= length;

				if ( !gc.IsInfinity && !isCoarse ) {
					this.RenderTile( context, gc, areaGeometry );
				}
				else if ( gc.Type == GridGraduationType.Dot ) {
					this.RenderDot( context, gc, areaGeometry );
				}
				else {
					this.RenderLine( context, gc, areaGeometry );
				}
			}
		}

		/// <summary>
		/// Finite grids whose cells would be smaller than MinInterval media units are skipped.
		/// Example: scaling 0.5 means intervals under 2 section units hide the grid.
		/// </summary>
		bool
		IsVisible( GraduationContext graduation )
		{
			if ( graduation.IsInfinity ) {
				return true;
			}

			double minInterval = MinInterval * this.View.MediaToSectionScaling;

			return	graduation.Interval.X >= minInterval && graduation.Interval.Y >= minInterval;
		}

		// グリッド線
		void
		RenderLine( Media.DrawingContext context, GraduationContext graduation, Media.Geometry clipGeometry )
		{
			if ( !this.IsVisible( graduation ) ) {
				return;
			}

			double scale;

			Media.Pen pen = this.CreatePen( graduation, out scale );
			// Line indices run across the viewport bounds taken in the grid's local frame.
			// Infinite grids get index 0 only, so a single line is drawn per axis.
			this.CreateEndPoints( graduation, out Line2D line1, out Line2D line2, out int beginY, out int endY, out int beginX, out int endX );

			var lines = new List<Media.Geometry>();

			for ( int y = beginY ; y <= endY ; y++ ) {
				Line2D line = line1;
				if ( !graduation.IsInfinity ) {
					// Each copy of the horizontal line is moved up by whole intervals. The group
					// transform places all of them in the area frame.
					line.Origin.Y += graduation.Interval.Y * y;
				}
				lines.Add( new Media.LineGeometry( ( Point )line.Start, ( Point )line.End ) );
			}

			for ( int x = beginX ; x <= endX ; x++ ) {
				Line2D line = line2;
				if ( !graduation.IsInfinity ) {
					line.Origin.X += graduation.Interval.X * x;
				}
				lines.Add( new Media.LineGeometry( ( Point )line.Start, ( Point )line.End ) );
			}

			Matrix2D transform = this.GetOffsetMatrix( graduation, scale );

			var geometryGroup = new Media.GeometryGroup {
				Transform	= new Media.MatrixTransform( ( Media.Matrix )transform ),
				Children	= new Media.GeometryCollection( lines )
			};

			context.PushClip( clipGeometry );
			// The geometry was enlarged by scale through GetOffsetMatrix; this shrinks it back, so
			// thickness and dashes end up the same as with an unscaled pen.
			if ( scale != 1 ) {
				context.PushTransform( new Media.ScaleTransform( 1 / scale, 1 / scale ) );
			}
			context.DrawGeometry( null, pen, geometryGroup );
			if ( scale != 1 ) {
				context.Pop();
			}
			context.Pop();
		}

		// グリッド点
		void
		RenderDot( Media.DrawingContext context, GraduationContext graduation, Media.Geometry clipGeometry )
		{
			if ( !this.IsVisible( graduation ) ) {
				return;
			}

			double scale;

			Media.Pen pen = this.CreatePen( graduation, out scale );
			this.CreateEndPoints( graduation, out Line2D line1, out Line2D line2, out int beginY, out int endY, out int beginX, out int endX );

			var lines = new List<Media.Geometry>();
			// Each dot is drawn as a cross built from this length.
			Vector2 length = this.CreateLineLength();

			for ( int y = beginY ; y <= endY ; y++ ) {
				for ( int x = beginX ; x <= endX ; x++ ) {
					Vector2 position = Vector2.Zero;
					if ( !graduation.IsInfinity ) {
						// Lattice points sit on whole multiples of the interval. The offset and
						// area placement come later from the group transform.
						position.X += graduation.Interval.X * x;
						position.Y += graduation.Interval.Y * y;
					}
					lines.AddRange( CreateCrossLine( position, length ) );
				}
			}

			Matrix2D transform = this.GetOffsetMatrix( graduation, scale );

			var geometryGroup = new Media.GeometryGroup {
				Transform	= new Media.MatrixTransform( ( Media.Matrix )transform ),
				Children	= new Media.GeometryCollection( lines )
			};

			context.PushClip( clipGeometry );
			if ( scale != 1 ) {
				context.PushTransform( new Media.ScaleTransform( 1 / scale, 1 / scale ) );
			}
			context.DrawGeometry( null, pen, geometryGroup );
			if ( scale != 1 ) {
				context.Pop();
			}
			context.Pop();
		}

		// タイル状のグリッド
		void
		RenderTile( Media.DrawingContext context, GraduationContext graduation, Media.Geometry clipGeometry )
		{
			if ( !this.IsVisible( graduation ) ) {
				return;
			}

			Media.Brush brush = this.CreatePenBrush( graduation );

			if ( brush == null ) {
				return;
			}

			// The brush's own transform already aligns its tiles with the grid, so filling the
			// clip geometry is enough.
			context.DrawGeometry( brush, null, clipGeometry );
		}

		/// <summary>
		/// Both values are in media units and are turned into section units with
		/// MediaToSectionScaling.
		/// </summary>
		const double MinInterval	= 4;
		const double LineWidth		= .1;

		Vector2 CreateLineLength()
		{
			// Gives a horizontal mark of this length in media units; the zero Y length makes the
			// vertical stroke empty.
			const double Radius = 0.75;

			double scale = this.View.MediaToSectionScaling;
			var dotRadius = Radius * scale;
			return new Vector2( dotRadius, 0 );
		}

		Matrix2D
		GetOffsetMatrix( GraduationContext graduation, double scale )
		{
			// Row-vector order: offset first, then area rotation, then the move to the area
			// origin. A final scale is added when the pen was enlarged.
			Matrix2D toGlobal =	Matrix2D.Translation( graduation.Offset ) *
								Matrix2D.Rotation( graduation.AreaAngle ) *
								Matrix2D.Translation( graduation.AreaOrigin );

			if ( scale != 1 ) {
				toGlobal *= Matrix2D.Scaling( scale );
			}

			return toGlobal;
		}

		static Matrix2D
		GetToLocalMatrix( GraduationContext graduation )
		{
			// Inverse of GetOffsetMatrix without scale. It takes viewport points into the grid
			// frame, where lines run along the axes.
			Matrix2D toLocal =	Matrix2D.Translation( -graduation.AreaOrigin ) *
								Matrix2D.Rotation( -graduation.AreaAngle ) *
								Matrix2D.Translation( -graduation.Offset );
			return toLocal;
		}

		void
		CreateEndPoints( GraduationContext graduation, out Line2D line1, out Line2D line2, out int beginY, out int endY, out int beginX, out int endX )
		{
			Matrix2D toLocalMatrix = GetToLocalMatrix( graduation );

			// The bounds of the rotated viewport in the local frame set how far lines must reach.
			Rect2D existingArea = this.View.ViewportRect.GetTransformedBounds( toLocalMatrix );

			double left = existingArea.Left;
			double right = existingArea.Right;
			double bottom = existingArea.Bottom;
			double top = existingArea.Top;

			if ( graduation.IsInfinity ) {
				endX = beginX = 0;
				endY = beginY = 0;
			}
			else {
				Vector2 interval = graduation.Interval;

				// Floor and ceiling widen the span to whole intervals. Example: interval 10, left
				// -23, right 41 gives indices -3 to 5, and the span becomes -30 to 50.
				beginY = ( int )System.Math.Floor( bottom / interval.Y );
				endY = ( int )System.Math.Ceiling( top / interval.Y );

				beginX = ( int )System.Math.Floor( left / interval.X );
				endX = ( int )System.Math.Ceiling( right / interval.X );

				left = interval.X * beginX;
				right = interval.X * endX;
				bottom = interval.Y * beginY;
				top = interval.Y * endY;
			}

			// From here right and top hold extents measured from left and bottom, not end
			// coordinates.
			right -= left;
			top -= bottom;

			line1 = new Line2D( left, 0, right, 0 );
			line2 = new Line2D( 0, bottom, 0, top );
		}

		Media.Brush
		CreatePenBrush( GraduationContext graduation )
		{
			Vector2 lineLength;

			switch ( graduation.Type ) {
				case GridGraduationType.None:
					return null;
				case GridGraduationType.Dot:
					lineLength = this.CreateLineLength();
					break;
				default:
					// Lines span the full cell, so the strokes of neighbouring tiles meet and form
					// continuous lines.
					lineLength = graduation.Interval;
					break;
			}

			Media.Pen pen = this.CreatePen( graduation );

			Media.Geometry[] geometries = CreateCrossLine( Vector2.Zero, lineLength );
			var geometryGroup = new Media.GeometryGroup();
			geometryGroup.Children = new Media.GeometryCollection( geometries );

			var drawingGroup = new Media.DrawingGroup();
			drawingGroup.Children.Add( new Media.GeometryDrawing( null, pen, geometryGroup ) );

			Matrix2D transform = this.GetOffsetMatrix( graduation, 1 );

			// One tile is one cell centred on the local origin, with the cross in its middle.
			// Absolute units and no stretch keep one brush unit equal to one section unit.
			var brush = new Media.DrawingBrush( drawingGroup ) {
				Stretch				= Media.Stretch.None,
				TileMode			= Media.TileMode.Tile,
				ViewportUnits		= Media.BrushMappingMode.Absolute,
				ViewboxUnits		= Media.BrushMappingMode.Absolute,
				Viewport			= new Rect( ( Point )( -graduation.Interval / 2 ), ( Size )graduation.Interval ),
				Viewbox				= new Rect( ( Point )( -graduation.Interval / 2 ), ( Size )graduation.Interval ),
				Transform			= new Media.MatrixTransform( ( Media.Matrix )transform )
			};

			return brush;
		}
		#endregion

		/// <summary>
		/// For dashed pens thinner than 1, the width is multiplied by 10 until it reaches 1, and
		/// scale records the factor. Example: 0.05 becomes 5 with scale 100. Solid pens are never
		/// adjusted.
		/// </summary>
		Media.Pen
		CreatePen( GraduationContext graduation, bool adjustScale, out double scale )
		{
			double[] dashes = DashPatterns[( int )graduation.Type];
			double lineWidth = LineWidth * this.View.MediaToSectionScaling;
			scale = 1;

			if ( adjustScale && dashes != null ) {
				while ( lineWidth < 1 ) {
					scale *= 10;
					lineWidth *= 10;
				}
			}

			var penColor = new Media.SolidColorBrush( graduation.Color );
			var pen = new Media.Pen( penColor, lineWidth );

			if ( dashes != null ) {
				// Shifting the dashes by half the first dash puts the centre of that dash on the
				// start of the line.
				pen.DashStyle = new Media.DashStyle( dashes, ( dashes[0] / 2 ) );
				pen.DashCap = Media.PenLineCap.Flat;
			}

			return pen;
		}

		Media.Pen
		CreatePen( GraduationContext graduation, out double scale )
		{
			return this.CreatePen( graduation, true, out scale );
		}

		Media.Pen
		CreatePen( GraduationContext graduation )
		{
			double t;

			return this.CreatePen( graduation, false, out t );
		}

		/// <summary>
		/// Returns a horizontal and a vertical segment centred on origin, with full lengths
		/// length.X and length.Y.
		/// </summary>
		static Media.Geometry[]
		CreateCrossLine( Vector2 origin, Vector2 length )
		{
			var offset = origin;

			var beginY = offset;
			var endY = offset;
			var beginX = offset;
			var endX = offset;
			length /= 2;

			beginX.X -= length.X;
			endX.X += length.X;
			beginY.Y -= length.Y;
			endY.Y += length.Y;

			return new Media.Geometry[] {
				new Media.LineGeometry( ( Point )beginX, ( Point )endX ),
				new Media.LineGeometry( ( Point )beginY, ( Point )endY )
			};
		}

		#region 座標計算
		static bool
		IsCoveredByFollowingArea( ObservableList<GridArea> areas, int index )
		{
			// Any later active area with an empty polygon stands for the whole viewport and hides
			// this area completely.
			for ( int i = index + 1 ; i < areas.Count ; i++ ) {
				Polygon2D polygon = areas[i].Area;

				if ( areas[i].IsActive && polygon.IsEmpty ) {
					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// Takes the area's bounds into the unrotated viewport frame and compares bounding
		/// rectangles only.
		/// </summary>
		bool IntersectsViewport( GridArea area )
		{
			var rect2D = this.View.ViewportRect;
			var screenToLocalMatrix = Matrix2D.RotationAt( -rect2D.Angle, rect2D.Origin );
			var rect = area.Area.GetTransformedBounds( screenToLocalMatrix );
			return rect.IntersectsWith( rect2D.GetRect() );
		}

		Media.Geometry GetViewportGeometry()
		{
			var viewportRect = this.View.ViewportRect;
			Rect2D rect = viewportRect.GetRect();
			rect.Regulate();

			var geometry = new Media.RectangleGeometry( ( Rect )rect );

			// The rectangle is built unrotated and then turned by the viewport angle about the
			// viewport origin.
			if ( viewportRect.Angle != 0 ) {
				geometry.Transform = new Media.RotateTransform( AngleType.ToDegree( viewportRect.Angle ), viewportRect.Origin.X, viewportRect.Origin.Y );
			}

			return geometry;
		}

		/// <summary>
		/// Returns null when the area is inactive, covered by a later full-viewport area, or
		/// outside the viewport. An empty polygon stands for the whole viewport.
		/// </summary>
		Media.Geometry GetAreaGeometry( GridArea area, ObservableList<GridArea> areas, int index )
		{
			if ( !area.IsActive ) {
				return null;
			}

			if ( IsCoveredByFollowingArea( areas, index ) ) {
				return null;
			}

			Polygon2D areaData = area.Area;

			if ( areaData.IsEmpty ) {
				return this.GetViewportGeometry();
			}

			if ( !this.IntersectsViewport( area ) ) {
				return null;
			}

			return area.Area.GetWindowsGeometry();
		}

		Media.Geometry GetClipGeometry( GridArea area, Media.Geometry[] geometries, int index )
		{
			Media.Geometry clip = geometries[index];
			Polygon2D areaData = area.Area;

			// Empty polygons already equal the viewport, so only real polygons are cut down to it.
			if ( !areaData.IsEmpty ) {
				clip = Media.Geometry.Combine( clip, this.GetViewportGeometry(), Media.GeometryCombineMode.Intersect, null );
			}

			for ( int i = index + 1 ; i < geometries.Length ; i++ ) {
				Media.Geometry other = geometries[i];

				if ( other == null ) {
					continue;
				}

				// Each later visible area is cut out, so overlapping parts belong to the area
				// nearest the end of the list. If nothing remains, the area is skipped.
				Media.PathGeometry excluded = Media.Geometry.Combine( clip, other, Media.GeometryCombineMode.Exclude, null );

				if ( excluded.IsEmpty() ) {
					return null;
				}

				clip = excluded;
			}

			return clip;
		}
		#endregion
	}
}
