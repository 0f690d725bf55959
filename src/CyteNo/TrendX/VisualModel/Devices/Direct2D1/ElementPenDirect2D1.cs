/*
 * Strokes lines, rectangles, polylines and arbitrary geometries on a Direct2D render target in up
 * to two passes: a background stroke, then a foreground stroke drawn over it, each with its own
 * color and width. Brushes and stroke styles are created lazily from the drawing context on first
 * use, cached in fields and released by Dispose. When both the caller and the context ask for it,
 * lines and rectangle edges are split so the dash pattern fits a whole number of periods in the
 * middle, and the leftover length is drawn as two solid stubs at the ends. Otherwise Direct2D lays
 * out the pattern over the whole shape.
 */
using System;
using System.Linq;
using Microsoft.WindowsAPICodePack.DirectX.Direct2D1;
using CyteNo.TrendX.VisualModel.Devices.Wpf2D;

namespace CyteNo.TrendX.VisualModel.Devices.Direct2D1
{
	using Geometry = Microsoft.WindowsAPICodePack.DirectX.Direct2D1.Geometry;
	using RenderTarget = Microsoft.WindowsAPICodePack.DirectX.Direct2D1.RenderTarget;
	/// <summary>
	/// Represents a pen with a background and a foreground stroke for Direct2D drawing.
	/// </summary>
	public sealed class ElementPenDirect2D1 : IDisposable
	{
		/// <summary>
		/// Converts the dash pattern to floats and, when it has an odd count, appends a second copy
		/// so the pattern has an even number of entries; for example, [4,2,1] becomes
		/// [4,2,1,4,2,1]. The foreground pass is enabled only when dashesLength is nonzero and the
		/// high byte of dashColor is nonzero, and dashesLength is then used as its stroke width.
		/// The background pass likewise needs a nonzero width and a nonzero high byte in rgba. A
		/// disabled pass keeps its width and color at zero, which the brush getters treat as
		/// absent.
		/// </summary>
		internal ElementPenDirect2D1( double width, double dashesLength, double[] dashes, uint rgba, uint dashColor )
		{
			if( dashes != null )
			{
				var source = 
					from dash in dashes
					select (float)dash;
				if( ( dashes.Length % 2 ) != 0 )
					source = source.Concat( source );

				this.dashes = source.ToArray();
			}
			if( dashesLength != 0d && ( dashColor & 0xFF000000u ) != 0u )
			{
				this.foregroundWidth = (float)dashesLength;
				this.foregroundColor = dashColor;
			}
			if( width != 0d && ( rgba & 0xFF000000u ) != 0u )
			{
				this.backgroundWidth = (float)width;
				this.backgroundColor = rgba;
			}
		}

		/// <summary>
		/// Dash lengths as multiples of the stroke width, always with an even count; null when the
		/// pen has no dash pattern.
		/// </summary>
		private readonly float[] dashes;
		/// <summary>
		/// Widths stay zero for a pass the constructor disabled.
		/// </summary>
		private readonly float backgroundWidth;
		private readonly float foregroundWidth;

		/// <summary>
		/// Packed colors passed to the brush factory; zero marks a pass with no brush.
		/// </summary>
		private readonly uint backgroundColor;
		private readonly uint foregroundColor;

		/// <summary>
		/// Set by Dispose() before resources are released, so a second call returns at once.
		/// </summary>
		private bool isDisposed;

		/// <summary>
		/// True whenever a pattern array was supplied, even an empty one.
		/// </summary>
		internal bool HasDashStyle
		{
			get { return this.dashes != null; }
		}

		/// <summary>
		/// Sum of the pattern entries, computed on first read. A sum of zero cannot be told apart
		/// from "not yet computed", so it is recomputed on every read. Reading it requires dashes
		/// to be non-null.
		/// </summary>
		private float cachedDashesLength;
		private float DashesLength
		{
			get
			{
				if( this.cachedDashesLength == 0f )
					this.cachedDashesLength = this.dashes.Sum( dsh => dsh );
				return this.cachedDashesLength;
			}
		}

		/// <summary>
		/// One lazily created stroke style per StrokeKind. Each is built with the quality of the
		/// first context that asks for it and is then reused for later contexts.
		/// </summary>
		private StrokeStyleValue defaultStrokeStyle;
		private StrokeStyleValue plainStrokeStyle;
		private StrokeStyleValue dashedStrokeStyle;
		private StrokeStyleValue dottedStrokeStyle;

		/// <summary>
		/// Returns the cached style when present. Otherwise it asks the render context for one,
		/// using the given caps, the context quality's line join and the given pattern (null for
		/// none), and stores the result through cache. A null result leaves cache null, so creation
		/// is retried on the next call.
		/// </summary>
		private static StrokeStyleValue GetStrokeStyle( ElementDrawFragmentContextDirect2D1 context, float[] dashes, CapStyle startCap, CapStyle endCap, ref StrokeStyleValue cache )
		{
			if( cache != null )
				return cache;
			var renderContext = context.RenderContext;
			var quality = context.Quality;
			var lineJoin = quality.LineJoin;
			cache = renderContext.CreateStrokeStyle( startCap, endCap, lineJoin, dashes );

			return cache;
		}

		/// <summary>
		/// Selects which of the four cached stroke styles to use; Solid is the default and still
		/// carries the dash pattern when one exists.
		/// </summary>
		private enum StrokeKind
		{
			Solid, Plain, Dashed, Dotted
		}
		/// <summary>
		/// Maps kind to caps and pattern. Dashed uses the pattern with flat caps at both ends, so
		/// the dashed middle ends exactly at its endpoints. Plain has no pattern and the quality
		/// cap at both ends. Dotted has no pattern, the quality cap at its start and a flat cap at
		/// its end. Solid uses the pattern with the quality cap at both ends. The cap is read from
		/// the context on each call, but a cached style keeps the cap it was created with.
		/// </summary>
		private StrokeStyleValue GetStrokeStyle( ElementDrawFragmentContextDirect2D1 context, StrokeKind kind = StrokeKind.Solid )
		{
			var dashes = this.dashes;
			var quality = context.Quality;
			var lineCap = quality.LineCap;
			var defaultCapStyle = CapStyle.Flat;

			switch( kind )
			{
			case StrokeKind.Dashed :
				return GetStrokeStyle( context, dashes, defaultCapStyle, defaultCapStyle, ref this.dashedStrokeStyle );
			case StrokeKind.Plain :
				return GetStrokeStyle( context, null, lineCap, lineCap, ref this.plainStrokeStyle );
			case StrokeKind.Dotted :
				return GetStrokeStyle( context, null, lineCap, defaultCapStyle, ref this.dottedStrokeStyle );
			default :
				return GetStrokeStyle( context, dashes, lineCap, lineCap, ref this.defaultStrokeStyle );
			}
		}

		private SolidColorBrushValue backgroundBrush;
		/// <summary>
		/// Obtains <see cref="SolidColorBrush"/> which represents <c>BackgroundColor</c> of this instance.
		/// </summary>
		/// <remarks>
		/// May return null if this instance doesn't have a <c>BackgroundColor</c>.
		/// </remarks>
		public SolidColorBrushValue GetBackgroundBrush( ElementDrawFragmentContextDirect2D1 context )
		{
			if( this.backgroundBrush != null )
			{
				return this.backgroundBrush;
			}
			// A zero color means the constructor disabled this pass; returning null lets the
			// drawing methods skip it.
			if( this.backgroundColor == 0u )
			{
				return null;
			}
			// The brush is cached and returned for later contexts as well, until Dispose clears
			// it.
			var renderTargetContext = context.RenderTargetContext;
			this.backgroundBrush = renderTargetContext.CreateSolidColorBrush( this.backgroundColor );

			return this.backgroundBrush;
		}

		private SolidColorBrushValue foregroundBrush;
		/// <summary>
		/// Obtains <see cref="SolidColorBrush"/> which represents <c>Color</c> of this instance.
		/// </summary>
		/// <remarks>
		/// May return null if this instance doesn't have a <c>Color</c>.
		/// </remarks>
		public SolidColorBrushValue GetForegroundBrush( ElementDrawFragmentContextDirect2D1 context )
		{
			if( this.foregroundBrush != null )
			{
				return this.foregroundBrush;
			}
			// Same zero check and caching as the background brush.
			if( this.foregroundColor == 0u )
			{
				return null;
			}
			var renderTargetContext = context.RenderTargetContext;
			this.foregroundBrush = renderTargetContext.CreateSolidColorBrush( this.foregroundColor );
			return this.foregroundBrush;
		}

		/// <summary>
		/// Strokes one segment so the dash pattern fits it. The pattern period in pixels is
		/// strokeWidth times the pattern sum. A segment shorter than one period is drawn undashed
		/// with the Plain style. A segment whose leftover after whole periods is under one stroke
		/// width is drawn whole with the Solid style. Otherwise the leftover is split between both
		/// ends: the middle, a whole number of periods long, uses the Dashed style, and each end
		/// stub is drawn from the endpoint inward with the Dotted style.
		/// </summary>
		private void DrawDashedLine( ElementDrawFragmentContextDirect2D1 context, Point2F point0, Point2F point1, SolidColorBrush brush, float strokeWidth )
		{
			var renderTarget = context.D2dRenderTarget;
			var dashesLength = strokeWidth * this.DashesLength;

			var deltaX = point1.X - point0.X;
			var deltaY = point1.Y - point0.Y;
			var length = (float)System.Math.Sqrt( deltaX * deltaX + deltaY * deltaY );
			if( length < dashesLength )
			{
				var forPlain = this.GetStrokeStyle( context, StrokeKind.Plain );
				renderTarget.DrawLine( point0, point1, brush, strokeWidth, ( forPlain != null ) ? forPlain.Value : null );
				return;
			}
			var first = length % dashesLength;
			if( first < strokeWidth )
			{
				var forFirst = this.GetStrokeStyle( context, StrokeKind.Solid );
				renderTarget.DrawLine( point0, point1, brush, strokeWidth, ( forFirst != null ) ? forFirst.Value : null );
				return;
			}
			// Offset of length first/2 along the unit direction from point0 to point1.
			var halfX = deltaX / length * first / 2f;
			var halfY = deltaY / length * first / 2f;
			var dfirstFirst = new Point2F( point0.X + halfX, point0.Y + halfY );
			var dfirstSecond = new Point2F( point1.X - halfX, point1.Y - halfY );

			var forFirstFirst = this.GetStrokeStyle( context, StrokeKind.Dashed );
			var forFirstSecond = this.GetStrokeStyle( context, StrokeKind.Dotted );
			var dashedStyle = ( forFirstFirst != null ) ? forFirstFirst.Value : null;
			var endStyle = ( forFirstSecond != null ) ? forFirstSecond.Value : null;
			// The middle is drawn first, then the two stubs. Each stub starts at an outer
			// endpoint, so Dotted's start cap lands on the line's end and its flat end meets the
			// dashed middle.
			renderTarget.DrawLine( dfirstFirst, dfirstSecond, brush, strokeWidth, dashedStyle );
			renderTarget.DrawLine( point0, dfirstFirst, brush, strokeWidth, endStyle );
			renderTarget.DrawLine( point1, dfirstSecond, brush, strokeWidth, endStyle );
		}
		/// <summary>
		/// Applies the same three-way rule as DrawDashedLine to the rectangle's edges. It decides
		/// once by width for the top and bottom edges and once by height for the left and right
		/// edges, so opposite edges always match. point0 to point3 are the top-left, top-right,
		/// bottom-left and bottom-right corners.
		/// </summary>
		private void DrawDashedRect( ElementDrawFragmentContextDirect2D1 context, RectF rect, SolidColorBrush brush, float strokeWidth )
		{
			var renderTarget = context.D2dRenderTarget;
			var dashesLength = strokeWidth * this.DashesLength;

			var width = rect.Width;
			var height = rect.Height;
			var point0 = new Point2F( rect.Left, rect.Top );
			var point1 = new Point2F( rect.Left + width, rect.Top );
			var point2 = new Point2F( rect.Left, rect.Top + height );
			var point3 = new Point2F( rect.Left + width, rect.Top + height );

			// Horizontal edges: the top runs from point0 to point1, the bottom from point2 to
			// point3. This branch does not return, so the vertical edges are always drawn
			// afterwards.
			if( width < dashesLength )
			{
				var forPlain = this.GetStrokeStyle( context, StrokeKind.Plain );
				var plainStyle = ( forPlain != null ) ? forPlain.Value : null;
				renderTarget.DrawLine( point0, point1, brush, strokeWidth, plainStyle );
				renderTarget.DrawLine( point2, point3, brush, strokeWidth, plainStyle );
			}
			else
			{
				var width1 = width % dashesLength;
				if( width1 < strokeWidth )
				{
					var forFirst = this.GetStrokeStyle( context, StrokeKind.Solid );
					var firstStyle = ( forFirst != null ) ? forFirst.Value : null;
					renderTarget.DrawLine( point0, point1, brush, strokeWidth, firstStyle );
					renderTarget.DrawLine( point2, point3, brush, strokeWidth, firstStyle );
				}
				else
				{
					// The edges are axis-aligned, so the half leftover is applied directly on x.
					// For example, a width of 21 with a period of 6 trims 1.5 from each end of
					// both edges.
					var first = width1 / 2;
					var dpoint0 = new Point2F( point0.X + first, point0.Y );
					var dpoint1 = new Point2F( point1.X - first, point1.Y );
					var dpoint2 = new Point2F( point2.X + first, point2.Y );
					var dpoint3 = new Point2F( point3.X - first, point3.Y );

					var forFirst = this.GetStrokeStyle( context, StrokeKind.Dashed );
					var forSecond = this.GetStrokeStyle( context, StrokeKind.Dotted );
					var firstStyle = ( forFirst != null ) ? forFirst.Value : null;
					var secondStyle = ( forSecond != null ) ? forSecond.Value : null;
					renderTarget.DrawLine( dpoint0, dpoint1, brush, strokeWidth, firstStyle );
					renderTarget.DrawLine( dpoint2, dpoint3, brush, strokeWidth, firstStyle );
					// Stubs start at the corners, giving each corner the quality start cap and a
					// flat end where it meets the dashed part.
					renderTarget.DrawLine( point0, dpoint0, brush, strokeWidth, secondStyle );
					renderTarget.DrawLine( point1, dpoint1, brush, strokeWidth, secondStyle );
					renderTarget.DrawLine( point2, dpoint2, brush, strokeWidth, secondStyle );
					renderTarget.DrawLine( point3, dpoint3, brush, strokeWidth, secondStyle );
				}
			}

			// Vertical edges: the left runs from point0 to point2, the right from point1 to
			// point3. Each branch below ends the method.
			if( height < dashesLength )
			{
				var forPlain = this.GetStrokeStyle( context, StrokeKind.Plain );
				var plainStyle = ( forPlain != null ) ? forPlain.Value : null;
				renderTarget.DrawLine( point0, point2, brush, strokeWidth, plainStyle );
				renderTarget.DrawLine( point1, point3, brush, strokeWidth, plainStyle );
				return;
			}
			{
				// The bare block only keeps these names apart from the ones used for the
				// horizontal edges.
				var first = height % dashesLength;
				if( first < strokeWidth )
				{
					var forFirst = this.GetStrokeStyle( context, StrokeKind.Solid );
					var firstStyle = ( forFirst != null ) ? forFirst.Value : null;
					renderTarget.DrawLine( point0, point2, brush, strokeWidth, firstStyle );
					renderTarget.DrawLine( point1, point3, brush, strokeWidth, firstStyle );
					return;
				}
				var half = first / 2;
				var dpoint0 = new Point2F( point0.X, point0.Y + half );
				var dpoint2 = new Point2F( point2.X, point2.Y - half );
				var dpoint1 = new Point2F( point1.X, point1.Y + half );
				var dpoint3 = new Point2F( point3.X, point3.Y - half );

				var forDashed = this.GetStrokeStyle( context, StrokeKind.Dashed );
				var forSecond = this.GetStrokeStyle( context, StrokeKind.Dotted );
				var dashedStyle = ( forDashed != null ) ? forDashed.Value : null;
				var secondStyle = ( forSecond != null ) ? forSecond.Value : null;
				renderTarget.DrawLine( dpoint0, dpoint2, brush, strokeWidth, dashedStyle );
				renderTarget.DrawLine( dpoint1, dpoint3, brush, strokeWidth, dashedStyle );
				renderTarget.DrawLine( point0, dpoint0, brush, strokeWidth, secondStyle );
				renderTarget.DrawLine( point2, dpoint2, brush, strokeWidth, secondStyle );
				renderTarget.DrawLine( point1, dpoint1, brush, strokeWidth, secondStyle );
				renderTarget.DrawLine( point3, dpoint3, brush, strokeWidth, secondStyle );
			}
		}

		/// <summary>
		/// Draws a line segment.
		/// </summary>
		public void DrawLine( ElementDrawFragmentContextDirect2D1 context, Point2F point0, Point2F point1, bool capsDashStyle )
		{
			// Dash fitting applies only when both the caller and the context ask for it for this
			// pen. In every branch the background is drawn before the foreground, so the
			// foreground lies on top.
			capsDashStyle = capsDashStyle && context.CapsDashStyle( this );
			var background = this.GetBackgroundBrush( context );
			var foreground = this.GetForegroundBrush( context );
			var backgroundStrokeWidth = this.backgroundWidth;
			var foregroundStrokeWidth = this.foregroundWidth;

			if( capsDashStyle )
			{
				if( background != null )
					this.DrawDashedLine( context, point0, point1, background.Value, backgroundStrokeWidth );
				if( foreground != null )
					this.DrawDashedLine( context, point0, point1, foreground.Value, foregroundStrokeWidth );
				return;
			}
			var renderTarget = context.D2dRenderTarget;
			// Without dash fitting, each pass strokes the whole line once with the Solid style,
			// and Direct2D lays the pattern from point0 with no adjustment at the ends.
			var strokeStyleValue = this.GetStrokeStyle( context, StrokeKind.Solid );
			var strokeStyle = ( strokeStyleValue != null ) ? strokeStyleValue.Value : null;
			if( background != null )
				renderTarget.DrawLine( point0, point1, background.Value, backgroundStrokeWidth, strokeStyle );
			if( foreground != null )
				renderTarget.DrawLine( point0, point1, foreground.Value, foregroundStrokeWidth, strokeStyle );
		}

		/// <summary>
		/// Draws a rectangle.
		/// </summary>
		public void DrawRect( ElementDrawFragmentContextDirect2D1 context, RectF rect, bool capsDashStyle )
		{
			// Same pass order and dash-fitting choice as DrawLine. The fitted path strokes four
			// separate edge lines instead of one rectangle.
			capsDashStyle = capsDashStyle && context.CapsDashStyle( this );
			var background = this.GetBackgroundBrush( context );
			var foreground = this.GetForegroundBrush( context );
			var backgroundStrokeWidth = this.backgroundWidth;
			var foregroundStrokeWidth = this.foregroundWidth;

			if( capsDashStyle )
			{
				if( background != null )
					this.DrawDashedRect( context, rect, background.Value, backgroundStrokeWidth );
				if( foreground != null )
					this.DrawDashedRect( context, rect, foreground.Value, foregroundStrokeWidth );
				return;
			}
			var renderTarget = context.D2dRenderTarget;
			var strokeStyleValue = this.GetStrokeStyle( context, StrokeKind.Solid );
			var strokeStyle = ( strokeStyleValue != null ) ? strokeStyleValue.Value : null;
			if( background != null )
				renderTarget.DrawRectangle( rect, background.Value, backgroundStrokeWidth, strokeStyle );
			if( foreground != null )
				renderTarget.DrawRectangle( rect, foreground.Value, foregroundStrokeWidth, strokeStyle );
		}

		/// <summary>
		/// Draws an open or closed polyline.
		/// </summary>
		public void DrawPolyline( ElementDrawFragmentContextDirect2D1 context, Point2F[] points, bool closes, bool capsDashStyle )
		{
			// Draws nothing for fewer than two points. Closing is honoured only from three points,
			// since closing two points would retrace the single segment.
			capsDashStyle = capsDashStyle && context.CapsDashStyle( this );
			if( points.Length < 2 )
				return;

			closes = closes && points.Length >= 3;
			var background = this.GetBackgroundBrush( context );
			var foreground = this.GetForegroundBrush( context );
			var backgroundStrokeWidth = this.backgroundWidth;
			var foregroundStrokeWidth = this.foregroundWidth;

			if( capsDashStyle )
			{
				// With dash fitting, every segment, including the closing one from the last point
				// back to the first, is fitted on its own, so the pattern restarts at each vertex.
				if( background != null )
				{
					var brush = background.Value;
					for( var index = 1; index < points.Length; index++ )
						this.DrawDashedLine( context, points[index - 1], points[index], brush, backgroundStrokeWidth );
					if( closes )
						this.DrawDashedLine( context, points[points.Length - 1], points[0], brush, backgroundStrokeWidth );
				}
				if( foreground != null )
				{
					var brush = foreground.Value;
					for( var index = 1; index < points.Length; index++ )
						this.DrawDashedLine( context, points[index - 1], points[index], brush, foregroundStrokeWidth );
					if( closes )
						this.DrawDashedLine( context, points[points.Length - 1], points[0], brush, foregroundStrokeWidth );
				}
				return;
			}

			// Otherwise the points become one hollow path figure. Joins between segments then use
			// the style's line join, and the dash pattern runs continuously across vertices.
			var d2dFactory = context.D2dFactory;
			var renderTarget = context.D2dRenderTarget;
			var strokeStyleValue = this.GetStrokeStyle( context, StrokeKind.Solid );
			var strokeStyle = ( strokeStyleValue != null ) ? strokeStyleValue.Value : null;

			// The sink must be closed before the geometry is drawn; both are disposed when their
			// blocks end.
			using( var geometry = d2dFactory.CreatePathGeometry() )
			{
				using( var sink = geometry.Open() )
				{
					var first = points[0];
					var rest = points.Skip( 1 );
					sink.BeginFigure( first, FigureBegin.Hollow );
					sink.AddLines( rest );
					sink.EndFigure( closes ? FigureEnd.Closed : FigureEnd.Open );
					sink.Close();
				}
				if( background != null )
					renderTarget.DrawGeometry( geometry, background.Value, backgroundStrokeWidth, strokeStyle );
				if( foreground != null )
					renderTarget.DrawGeometry( geometry, foreground.Value, foregroundStrokeWidth, strokeStyle );
			}
		}

		/// <summary>
		/// Delegation for <see cref="Draw(ElementDrawFragmentContextDirect2D1, DrawGeometryCallback)"/>.
		/// </summary>
		/// <param name="brush">A <see cref="SolidColorBrush"/> that is applied to the outlined geometry.</param>
		/// <param name="strokeWidth"> A <strong>float</strong> value that specifies the width of the brush stroke.</param>
		/// <param name="strokeStyle">A <see cref="StrokeStyle"/> that specifies the type of stroke to draw.</param>
		public delegate void DrawGeometryCallback( SolidColorBrush brush, float strokeWidth, StrokeStyle strokeStyle );
		/// <summary>
		/// Draws <paramref name="drawGeometry"/> with this instance.
		/// </summary>
		public void Draw( ElementDrawFragmentContextDirect2D1 context, DrawGeometryCallback drawGeometry )
		{
			// Calls drawGeometry once per enabled pass, background first, with that pass's brush
			// and width and the shared Solid style, which may be null.
			var strokeStyle_0 = this.GetStrokeStyle( context, StrokeKind.Solid );
			var strokeStyle = ( strokeStyle_0 != null ) ? strokeStyle_0.Value : null;
			var background = this.GetBackgroundBrush( context );
			var foreground = this.GetForegroundBrush( context );
			if( background != null )
				drawGeometry( background.Value, this.backgroundWidth, strokeStyle );
			if( foreground != null )
				drawGeometry( foreground.Value, this.foregroundWidth, strokeStyle );
		}

		/// <summary>
		/// Draws <paramref name="geometry"/> with this instance.
		/// </summary>
		public void Draw( ElementDrawFragmentContextDirect2D1 context, Geometry geometry )
		{
			// Routes both passes to DrawGeometry on the context's render target.
			var renderTarget = context.D2dRenderTarget;
			this.Draw( context, ( brush, strokeWidth, strokeStyle ) => renderTarget.DrawGeometry( geometry, brush, strokeWidth, strokeStyle ) );
		}
		/// <summary>
		/// Draws <paramref name="geometry"/> with this instance. This ignores dash-styles.
		/// </summary>
		public void DrawSolid( ElementDrawFragmentContextDirect2D1 context, Geometry geometry )
		{
			// Works like Draw(context, geometry), except when the shared style has a non-solid
			// dash style. In that case the callback builds a temporary style from the factory,
			// copying the caps, dash cap, line join and miter limit but with solid dashes and zero
			// offset. It draws with that style and disposes it, once per pass, and leaves the
			// cached styles untouched.
			var d2dFactory = context.D2dFactory;
			var renderTarget = context.D2dRenderTarget;
			this.Draw( context, ( brush, strokeWidth, strokeStyle ) =>
			{
				if( strokeStyle != null && strokeStyle.DashStyle != DashStyle.Solid )
				{
					var properties = new StrokeStyleProperties( strokeStyle.StartCap, strokeStyle.EndCap, strokeStyle.DashCap, strokeStyle.LineJoin, strokeStyle.MiterLimit, DashStyle.Solid, 0 );
					using( strokeStyle = d2dFactory.CreateStrokeStyle( properties ) )
					{
						renderTarget.DrawGeometry( geometry, brush, strokeWidth, strokeStyle );
					}
					return;
				}
				renderTarget.DrawGeometry( geometry, brush, strokeWidth, strokeStyle );
			} );
		}

		/// <summary>
		/// Releases the four cached stroke styles and both brushes and nulls the fields; the false
		/// path releases nothing.
		/// </summary>
		private void Dispose( bool disposing )
		{
			if( !disposing )
				return;

			if( this.defaultStrokeStyle != null )
			{
				this.defaultStrokeStyle.Dispose();
				this.defaultStrokeStyle = null;
			}
			if( this.plainStrokeStyle != null )
			{
				this.plainStrokeStyle.Dispose();
				this.plainStrokeStyle = null;
			}
			if( this.dashedStrokeStyle != null )
			{
				this.dashedStrokeStyle.Dispose();
				this.dashedStrokeStyle = null;
			}
			if( this.dottedStrokeStyle != null )
			{
				this.dottedStrokeStyle.Dispose();
				this.dottedStrokeStyle = null;
			}
			if( this.backgroundBrush != null )
			{
				this.backgroundBrush.Dispose();
				this.backgroundBrush = null;
			}
			if( this.foregroundBrush != null )
			{
				this.foregroundBrush.Dispose();
				this.foregroundBrush = null;
			}
		}

		/// <include file="Defines.xml" path="Comments/Comment[@id='IDisposable.Dispose']/*"/>
		public void Dispose()
		{
			// The flag is set before anything is released, so repeated calls return immediately.
			if( this.isDisposed )
			{
				return;
			}
			this.isDisposed = true;
			this.Dispose( true );
			GC.SuppressFinalize( this );
		}
	}
}
