/*
 * Draws up to two line segments and up to two terminal shapes with GDI+. Draw passes each segment
 * through GetSafeLine and unites their rough bounds. If the bounds are empty, nothing is drawn,
 * terminals included. Otherwise, when the context supplies a translation for the bounds center,
 * Draw pushes it and passes the offset to DrawCore, which shifts lines and terminal points by that
 * offset. DrawCore places cloned terminal geometry at each terminal point, excludes clipping
 * terminals from the clip while the lines are drawn, and then fills and outlines the terminals.
 */
using System.Drawing;
using System.Drawing.Drawing2D;
using CyteNo.TrendX.Framework;
using CyteNo.TrendX.Math.Geometry;
using CyteNo.TrendX.Math.Geometry2D;
using CyteNo.TrendX.VisualModel.Base2D;
using CyteNo.TrendX.VisualModel.Devices.Gdi2D;

namespace CyteNo.TrendX.VisualModel.Elements.Standard2D
{
	using Graphics = System.Drawing.Graphics;
	/// <summary>
	/// 端子付きライン要素の<see cref="TerminalElementDrawFragmentGdi2D"/>の実装です。
	/// </summary>
	public sealed class TerminalLineElementDrawFragmentGdi2D : TerminalElementDrawFragmentGdi2D
	{
		/// <summary>
		/// Used for terminal visibility checks, pen creation, safe-line adjustment and the eraser
		/// flag.
		/// </summary>
		private readonly ElementPenFragmentGdi2D pen;
		/// <summary>
		/// A null segment is skipped, but its terminal may still be drawn.
		/// </summary>
		private readonly Line2D? line0;
		private readonly Line2D? line1;
		private readonly TerminalType term0Type;
		private readonly TerminalType term1Type;
		/// <summary>
		/// Terminal points are in the same space as the lines, so DrawCore shifts them by the same
		/// offset.
		/// </summary>
		private readonly Vector2 term0Point;
		private readonly Vector2 term1Point;
		private readonly double term0Size;
		private readonly double term1Size;
		private readonly double term0Angle;
		private readonly double term1Angle;

		public TerminalLineElementDrawFragmentGdi2D( ElementPenFragmentGdi2D pen, Line2D? line0, Line2D? line1, TerminalType term0Type, Vector2 term0Point, double term0Size, double term0Angle, TerminalType term1Type, Vector2 term1Point, double term1Size, double term1Angle )
		{
			this.pen = pen;
			this.line0 = line0;
			this.line1 = line1;
			this.term0Type = term0Type;
			this.term1Type = term1Type;
			this.term0Point = term0Point;
			this.term1Point = term1Point;
			this.term0Size = term0Size;
			this.term1Size = term1Size;
			this.term0Angle = term0Angle;
			this.term1Angle = term1Angle;
		}

		/// <summary>
		/// The size from the united bounds selects the draw restriction, and the offset is non-null
		/// only when Draw pushed a translation.
		/// </summary>
		private void DrawCore( ElementDrawFragmentContextGdi2D context, Line2D? line0, Line2D? line1, Vector2 size, Vector2? offset )
		{
			bool drawsTerm0 = TerminalElementDrawFragmentGdi2D.DrawsTerminal( context, this.pen, this.term0Type, this.term0Point, this.term0Size );
			bool drawsTerm1 = TerminalElementDrawFragmentGdi2D.DrawsTerminal( context, this.pen, this.term1Type, this.term1Point, this.term1Size );
			// An absent segment yields a default line that is shifted but never drawn, because
			// drawing checks the original nullable.
			Line2D drawLine0 = line0.GetValueOrDefault();
			Line2D drawLine1 = line1.GetValueOrDefault();
			Vector2 point0 = this.term0Point;
			Vector2 point1 = this.term1Point;
			if ( offset.HasValue )
			{
				drawLine0.Origin += offset.Value;
				drawLine1.Origin += offset.Value;
				point0 += offset.Value;
				point1 += offset.Value;
			}
			DrawRestrictionGdi2D restriction = context.GetDrawRestriction( size );
			// The solid-pen restriction is removed before the pen is created.
			restriction &= ~DrawRestrictionGdi2D.SolidPen;
			ElementPenGdi2D elementPen = context.CreatePen( this.pen, restriction );
			// Without a pen nothing is drawn, and no geometry, region or brush has been created
			// yet.
			if ( ( object )elementPen == null )
			{
				return;
			}
			using ( elementPen )
			{
				DeviceRenderContext renderContext = context.RenderContext;
				bool clips0 = false, clips1 = false, fills0 = false, fills1 = false;
				GraphicsPath path0;
				if ( drawsTerm0 )
				{
					path0 = renderContext.GetTerminalDeviceGeometry( this.term0Type, out clips0, out fills0 );
				}
				else
				{
					path0 = null;
				}
				GraphicsPath path1;
				if ( drawsTerm1 )
				{
					path1 = renderContext.GetTerminalDeviceGeometry( this.term1Type, out clips1, out fills1 );
				}
				else
				{
					path1 = null;
				}
				// The clones are transformed in place and disposed in the finally block, so the
				// paths returned by GetTerminalDeviceGeometry are neither modified nor disposed
				// here.
				if ( path0 != null )
				{
					path0 = ( GraphicsPath )path0.Clone();
				}
				if ( path1 != null )
				{
					path1 = ( GraphicsPath )path1.Clone();
				}
				Region clipRegion = null;
				SolidBrushValue fillBrush = null;
				try
				{
					// The region starts infinite, so after the exclusions it covers everything
					// except the clipping terminals.
					if ( clips0 || clips1 )
					{
						clipRegion = new Region();
						clipRegion.MakeInfinite();
					}
					TransformTerminal( path0, point0, this.term0Size, this.term0Angle );
					TransformTerminal( path1, point1, this.term1Size, this.term1Angle );
					// clips0 can only be true when drawsTerm0 is true, so path0 is non-null here.
					if ( clips0 )
					{
						clipRegion.Exclude( path0 );
					}
					if ( clips1 )
					{
						clipRegion.Exclude( path1 );
					}
					// Fills take the foreground pen's color. Without a foreground pen the fills
					// are skipped, but the outlines are still drawn.
					if ( fills0 || fills1 )
					{
						Pen foregroundPen = elementPen.GetForegroundPen( context );
						if ( foregroundPen != null )
						{
							fillBrush = renderContext.CreateSolidBrush( foregroundPen.Color );
						}
					}
					Graphics graphics = context.Graphics;
					context.BeginEraser( this.pen.IsEraser );
					try
					{
						Region oldClip = null;
						if ( clipRegion != null )
						{
							// The previous clip is restored after the lines, so the terminals' own
							// fill and outline are not cut away by their exclusion.
							oldClip = graphics.Clip;
							graphics.IntersectClip( clipRegion );
						}
						if ( line0.HasValue )
						{
							LineElementDrawFragmentGdi2D.DrawLine( context, elementPen, drawLine0 );
						}
						if ( line1.HasValue )
						{
							LineElementDrawFragmentGdi2D.DrawLine( context, elementPen, drawLine1 );
						}
						if ( clipRegion != null )
						{
							graphics.Clip = oldClip;
						}
						if ( ( object )fillBrush != null )
						{
							// fills0 implies path0 was fetched and cloned, so it is non-null.
							if ( fills0 )
							{
								graphics.FillPath( ( Brush )fillBrush.Value, path0 );
							}
							if ( fills1 )
							{
								graphics.FillPath( ( Brush )fillBrush.Value, path1 );
							}
						}
						if ( path0 != null )
						{
							elementPen.DrawSolid( context, path0 );
						}
						if ( path1 != null )
						{
							elementPen.DrawSolid( context, path1 );
						}
					}
					finally
					{
						// Pairs with BeginEraser even when drawing throws.
						context.EndEraser();
					}
				}
				finally
				{
					// Everything created in this call is released here on both success and
					// failure.
					if ( ( object )fillBrush != null )
					{
						( ( ResourceCacherValue )fillBrush ).Dispose();
					}
					if ( clipRegion != null )
					{
						clipRegion.Dispose();
					}
					if ( path0 != null )
					{
						path0.Dispose();
					}
					if ( path1 != null )
					{
						path1.Dispose();
					}
				}
			}
		}

		public override void Draw( ElementDrawFragmentContextGdi2D context )
		{
			Line2D? line0, line1;
			if ( this.line0.HasValue )
			{
				// Segments are adjusted for the pen before their bounds are measured.
				line0 = context.GetSafeLine( this.line0.Value, this.pen );
			}
			else
			{
				line0 = null;
			}
			if ( this.line1.HasValue )
			{
				line1 = context.GetSafeLine( this.line1.Value, this.pen );
			}
			else
			{
				line1 = null;
			}
			// Only segments contribute to the bounds, so terminals without any segment produce
			// empty bounds and are not drawn.
			Rect2D bounds = Rect2D.Empty;
			if ( line0.HasValue )
			{
				Line2D line = line0.Value;
				bounds.Unite( line.RoughBounds );
			}
			if ( line1.HasValue )
			{
				Line2D line = line1.Value;
				bounds.Unite( line.RoughBounds );
			}
			if ( !bounds.IsEmpty )
			{
				Vector2 center = bounds.Center, size = bounds.Size, offset;
				Matrix2D? translation = context.GetSuitableTranslation( center, out offset );
				if ( translation.HasValue )
				{
					context.PushTransform( translation.Value );
					try
					{
						this.DrawCore( context, line0, line1, size, offset );
					}
					finally
					{
						context.PopTransform();
					}
				}
				else
				{
					// Without a suitable translation the coordinates are used unshifted.
					this.DrawCore( context, line0, line1, size, null );
				}
			}
		}
	}
}
