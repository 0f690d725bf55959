/*
 * Strokes lines, rectangles, polylines and paths in GDI+ with up to two pens per element: a
 * background pen drawn first and a foreground pen drawn over it. Each pen is created on first use
 * and cached in one of eight fields, one for each layer and role; Dispose releases them all. When
 * the context asks for capped dashes, each straight segment is stroked on its own, so its dash
 * pattern is centred between the endpoints and the leftover ends are drawn solid with the
 * quality's line cap.
 */
using System;
using System.Linq;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace CyteNo.TrendX.VisualModel.Devices.Gdi2D {

	public sealed class ElementPenGdi2D : IDisposable {

		/// <summary>
		/// Callback that strokes one geometry with the pen it is given; Draw calls it once for each
		/// visible layer.
		/// </summary>
		public delegate void DrawGeometry(Pen pen);

		/// <summary>
		/// Selects which cached pen variant to build: Start is solid with quality caps at both
		/// ends, End is dashed with flat caps, Cap is solid with the quality cap at its start and a
		/// flat end, and Plain is dashed with quality caps.
		/// </summary>
		enum PenRole {
			Plain = 0,
			Start = 1,
			End = 2,
			Cap = 3,
		}

		/// <summary>
		/// Dash pattern in GDI+ units, which GDI+ scales by pen width; null means a solid stroke,
		/// and an odd-length pattern has been doubled.
		/// </summary>
		readonly float[] dashes;
		readonly float backgroundWidth;
		readonly float foregroundWidth;
		readonly uint backgroundColor;
		readonly uint foregroundColor;
		/// <summary>
		/// Cached sum of the dash pattern; zero means it has not been computed yet.
		/// </summary>
		float dashesLength;
		/// <summary>
		/// Pens stay null until GetPen first builds them and are released by Dispose(bool).
		/// </summary>
		Pen backgroundPlainPen;
		Pen backgroundStartPen;
		Pen backgroundEndPen;
		Pen backgroundCapPen;
		Pen foregroundPlainPen;
		Pen foregroundStartPen;
		Pen foregroundEndPen;
		Pen foregroundCapPen;
		bool disposed;

		internal ElementPenGdi2D(RenderQualityGdi2D quality, double backgroundWidth, double foregroundWidth, double[] dashes, uint backgroundColor, uint foregroundColor, bool keepsTransparent) {
			if(dashes != null) {
				var values = dashes.Select(dash => (float)dash);
				// An odd-length pattern is repeated once so dashes and gaps keep alternating:
				// [2,1,4] becomes [2,1,4,2,1,4].
				if(dashes.Length % 2 != 0) values = values.Concat(values);
				this.dashes = values.ToArray();
			}
			// A layer with zero width, or, unless keepsTransparent is set, with an alpha byte of
			// zero, keeps width and color at 0, and a color of 0 later makes that layer invisible.
			var hasBackground = backgroundWidth != 0;
			var hasForeground = foregroundWidth != 0;
			if(!keepsTransparent) {
				if((backgroundColor & 0xff000000) == 0) hasBackground = false;
				if((foregroundColor & 0xff000000) == 0) hasForeground = false;
			}
			if(hasBackground) {
				this.backgroundWidth = (float)backgroundWidth;
				this.backgroundColor = backgroundColor;
			}
			if(hasForeground) {
				this.foregroundWidth = (float)foregroundWidth;
				this.foregroundColor = foregroundColor;
			}
		}

		internal bool HasDashStyle {
			get {
				return dashes != null;
			}
		}

		float DashesLength {
			get {
				// Needs a non-null dash pattern; if the pattern sums to zero it is summed again on
				// every call.
				if(dashesLength == 0) dashesLength = dashes.Sum();
				return dashesLength;
			}
		}

		bool BackgroundPenIsVisible {
			get {
				// Visibility depends only on the stored color, so a fully transparent black color
				// counts as hidden even when keepsTransparent kept it.
				return backgroundColor != 0;
			}
		}

		bool ForegroundPenIsVisible {
			get {
				return foregroundColor != 0;
			}
		}

		/// <summary>
		/// Builds the pen only when the cache slot is empty; after that the width, color, caps and
		/// pattern arguments are ignored and the cached pen is returned.
		/// </summary>
		static Pen GetPen(ElementDrawFragmentContextGdi2D context, float[] dashPattern, float width, uint color, LineCap startCap, LineCap endCap, ref Pen pen) {
			if(pen == null) {
				pen = new Pen(CyteNo.TrendX.Graphics.Gdi.ColorConverter.ToGdiColor(color), width);
				pen.StartCap = startCap;
				pen.EndCap = endCap;
				pen.LineJoin = context.Quality.LineJoin;
				if(dashPattern != null) {
					pen.DashPattern = dashPattern;
					// Shifts the pattern start by half the first dash, rounded: a pattern of [4,2]
					// gets an offset of 2.
					pen.DashOffset = (float)System.Math.Round(dashPattern[0] / 2);
				}
			}
			return pen;
		}

		/// <summary>
		/// Returns null when the background is hidden; otherwise returns the cached pen for the
		/// role, built with this layer's width and color.
		/// </summary>
		Pen GetBackgroundPen(ElementDrawFragmentContextGdi2D context, PenRole role) {
			if(!BackgroundPenIsVisible) {
				return null;
			}
			var lineCap = context.Quality.LineCap;
			var flatCap = LineCap.Flat;
			switch(role) {
				case PenRole.Start:
					return GetPen(context, null, backgroundWidth, backgroundColor, lineCap, lineCap, ref backgroundStartPen);
				case PenRole.End:
					return GetPen(context, dashes, backgroundWidth, backgroundColor, flatCap, flatCap, ref backgroundEndPen);
				case PenRole.Cap:
					return GetPen(context, null, backgroundWidth, backgroundColor, lineCap, flatCap, ref backgroundCapPen);
				default:
					return GetPen(context, dashes, backgroundWidth, backgroundColor, lineCap, lineCap, ref backgroundPlainPen);
			}
		}

		/// <summary>
		/// Same role-to-pen mapping as GetBackgroundPen, applied to the foreground width, color and
		/// cache fields.
		/// </summary>
		Pen GetForegroundPen(ElementDrawFragmentContextGdi2D context, PenRole role) {
			if(!ForegroundPenIsVisible) {
				return null;
			}
			var lineCap = context.Quality.LineCap;
			var flatCap = LineCap.Flat;
			switch(role) {
				case PenRole.Start:
					return GetPen(context, null, foregroundWidth, foregroundColor, lineCap, lineCap, ref foregroundStartPen);
				case PenRole.End:
					return GetPen(context, dashes, foregroundWidth, foregroundColor, flatCap, flatCap, ref foregroundEndPen);
				case PenRole.Cap:
					return GetPen(context, null, foregroundWidth, foregroundColor, lineCap, flatCap, ref foregroundCapPen);
				default:
					return GetPen(context, dashes, foregroundWidth, foregroundColor, lineCap, lineCap, ref foregroundPlainPen);
			}
		}

		public Pen GetBackgroundPen(ElementDrawFragmentContextGdi2D context) {
			return GetBackgroundPen(context, PenRole.Plain);
		}

		public Pen GetForegroundPen(ElementDrawFragmentContextGdi2D context) {
			return GetForegroundPen(context, PenRole.Plain);
		}

		public void Draw(ElementDrawFragmentContextGdi2D context, DrawGeometry drawGeometry) {
			var backgroundPen = GetBackgroundPen(context);
			var foregroundPen = GetForegroundPen(context);
			// Background is drawn before foreground so the foreground stroke lies on top of it.
			if(backgroundPen != null) {
				drawGeometry(backgroundPen);
			}
			if(foregroundPen != null) {
				drawGeometry(foregroundPen);
			}
		}

		public void Draw(ElementDrawFragmentContextGdi2D context, GraphicsPath geometry) {
			// An OutOfMemoryException raised while drawing is caught, and the path is then left
			// wholly or partly undrawn.
			try {
				Draw(context, delegate(Pen pen) {
					context.Graphics.DrawPath(pen, geometry);
				});
			} catch(OutOfMemoryException) {
			}
		}

		public void DrawSolid(ElementDrawFragmentContextGdi2D context, GraphicsPath geometry) {
			try {
				Draw(context, delegate(Pen pen) {
					Pen solidPen = null;
					try {
						// The dashed cached pen is cloned instead of changed, so later dashed
						// draws still use the pattern; the clone is disposed in the finally block.
						if(pen.DashStyle != DashStyle.Solid) {
							solidPen = (Pen)pen.Clone();
							solidPen.DashStyle = DashStyle.Solid;
						}
						context.Graphics.DrawPath(solidPen ?? pen, geometry);
					} finally {
						if(solidPen != null) solidPen.Dispose();
					}
				});
			} catch(OutOfMemoryException) {
			}
		}

		/// <summary>
		/// Disposes and clears every cached pen; a pen that was never built is skipped.
		/// </summary>
		void Dispose(bool disposing) {
			if(disposing) {
				backgroundPlainPen?.Dispose();
				backgroundPlainPen = null;
				backgroundStartPen?.Dispose();
				backgroundStartPen = null;
				backgroundEndPen?.Dispose();
				backgroundEndPen = null;
				backgroundCapPen?.Dispose();
				backgroundCapPen = null;
				foregroundPlainPen?.Dispose();
				foregroundPlainPen = null;
				foregroundStartPen?.Dispose();
				foregroundStartPen = null;
				foregroundEndPen?.Dispose();
				foregroundEndPen = null;
				foregroundCapPen?.Dispose();
				foregroundCapPen = null;
			}
		}

		public void Dispose() {
			// Later calls do nothing once the flag is set.
			if(disposed) {
				return;
			}
			disposed = true;
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		/// <summary>
		/// Strokes one segment with its dash pattern centred so both endpoints look alike. Example
		/// with width 2 and dashes [3,1]: the pattern length is 8. A length of 5 is shorter than
		/// one period and is drawn solid. A length of 17 leaves a rest of 1, less than the width,
		/// and is drawn dashed in full. A length of 20 leaves a rest of 4, so the dashes run from 2
		/// to 18 and solid cap pieces cover 0 to 2 and 18 to 20.
		/// </summary>
		void DrawDashedLine(ElementDrawFragmentContextGdi2D context, PointF point0, PointF point1, bool foreground) {
			var graphics = context.Graphics;
			var width = foreground ? foregroundWidth : backgroundWidth;
			var patternLength = width * DashesLength;
			var dx = point1.X - point0.X;
			var dy = point1.Y - point0.Y;
			var length = (float)System.Math.Sqrt(dx * dx + dy * dy);
			// A zero-length segment also takes this branch, so the division by length below never
			// sees zero.
			if(length < patternLength) {
				var startPen = foreground ? GetForegroundPen(context, PenRole.Start) : GetBackgroundPen(context, PenRole.Start);
				graphics.DrawLine(startPen, point0, point1);
				return;
			}
			var rest = length % patternLength;
			if(rest < width) {
				var plainPen = foreground ? GetForegroundPen(context, PenRole.Plain) : GetBackgroundPen(context, PenRole.Plain);
				graphics.DrawLine(plainPen, point0, point1);
				return;
			}
			// Moves each end inward along the unit direction by half the leftover length, so the
			// dashed part spans whole pattern periods.
			var offsetX = dx / length * rest / 2;
			var offsetY = dy / length * rest / 2;
			var dashStart = new PointF(point0.X + offsetX, point0.Y + offsetY);
			var dashEnd = new PointF(point1.X - offsetX, point1.Y - offsetY);
			var dashPen = foreground ? GetForegroundPen(context, PenRole.End) : GetBackgroundPen(context, PenRole.End);
			var capPen = foreground ? GetForegroundPen(context, PenRole.Cap) : GetBackgroundPen(context, PenRole.Cap);
			graphics.DrawLine(dashPen, dashStart, dashEnd);
			// Cap pieces are drawn from the endpoint toward the dashed part, so the quality cap
			// sits at the endpoint and the flat end meets the dash.
			graphics.DrawLine(capPen, point0, dashStart);
			graphics.DrawLine(capPen, point1, dashEnd);
		}

		/// <summary>
		/// Applies DrawDashedLine's centring to a rectangle: the top and bottom edges are judged by
		/// the rectangle's width and the left and right edges by its height, with cap pieces
		/// running from each corner.
		/// </summary>
		void DrawDashedRect(ElementDrawFragmentContextGdi2D context, RectangleF rect, bool foreground) {
			var graphics = context.Graphics;
			var width = foreground ? foregroundWidth : backgroundWidth;
			var patternLength = width * DashesLength;
			var rectWidth = rect.Width;
			var rectHeight = rect.Height;
			var topLeft = new PointF(rect.Left, rect.Top);
			var topRight = new PointF(rect.Left + rectWidth, rect.Top);
			var bottomLeft = new PointF(rect.Left, rect.Top + rectHeight);
			var bottomRight = new PointF(rect.Left + rectWidth, rect.Top + rectHeight);

			if(rectWidth < patternLength) {
				var startPen = foreground ? GetForegroundPen(context, PenRole.Start) : GetBackgroundPen(context, PenRole.Start);
				graphics.DrawLine(startPen, topLeft, topRight);
				graphics.DrawLine(startPen, bottomLeft, bottomRight);
			} else {
				var restX = rectWidth % patternLength;
				if(restX < width) {
					var plainPen = foreground ? GetForegroundPen(context, PenRole.Plain) : GetBackgroundPen(context, PenRole.Plain);
					graphics.DrawLine(plainPen, topLeft, topRight);
					graphics.DrawLine(plainPen, bottomLeft, bottomRight);
				} else {
					var offsetX = restX / 2;
					var topStart = new PointF(topLeft.X + offsetX, topLeft.Y);
					var topEnd = new PointF(topRight.X - offsetX, topRight.Y);
					var bottomStart = new PointF(bottomLeft.X + offsetX, bottomLeft.Y);
					var bottomEnd = new PointF(bottomRight.X - offsetX, bottomRight.Y);
					var dashPen = foreground ? GetForegroundPen(context, PenRole.End) : GetBackgroundPen(context, PenRole.End);
					var capPen = foreground ? GetForegroundPen(context, PenRole.Cap) : GetBackgroundPen(context, PenRole.Cap);
					graphics.DrawLine(dashPen, topStart, topEnd);
					graphics.DrawLine(dashPen, bottomStart, bottomEnd);
					graphics.DrawLine(capPen, topLeft, topStart);
					graphics.DrawLine(capPen, topRight, topEnd);
					graphics.DrawLine(capPen, bottomLeft, bottomStart);
					graphics.DrawLine(capPen, bottomRight, bottomEnd);
				}
			}

			// The returns below end only the vertical edges; the horizontal edges are already
			// drawn.
			if(rectHeight < patternLength) {
				var startPen = foreground ? GetForegroundPen(context, PenRole.Start) : GetBackgroundPen(context, PenRole.Start);
				graphics.DrawLine(startPen, topLeft, bottomLeft);
				graphics.DrawLine(startPen, topRight, bottomRight);
				return;
			}
			var restY = rectHeight % patternLength;
			if(restY < width) {
				var plainPen = foreground ? GetForegroundPen(context, PenRole.Plain) : GetBackgroundPen(context, PenRole.Plain);
				graphics.DrawLine(plainPen, topLeft, bottomLeft);
				graphics.DrawLine(plainPen, topRight, bottomRight);
				return;
			}
			var offsetY = restY / 2;
			var leftStart = new PointF(topLeft.X, topLeft.Y + offsetY);
			var leftEnd = new PointF(bottomLeft.X, bottomLeft.Y - offsetY);
			var rightStart = new PointF(topRight.X, topRight.Y + offsetY);
			var rightEnd = new PointF(bottomRight.X, bottomRight.Y - offsetY);
			var verticalDashPen = foreground ? GetForegroundPen(context, PenRole.End) : GetBackgroundPen(context, PenRole.End);
			var verticalCapPen = foreground ? GetForegroundPen(context, PenRole.Cap) : GetBackgroundPen(context, PenRole.Cap);
			graphics.DrawLine(verticalDashPen, leftStart, leftEnd);
			graphics.DrawLine(verticalDashPen, rightStart, rightEnd);
			graphics.DrawLine(verticalCapPen, topLeft, leftStart);
			graphics.DrawLine(verticalCapPen, bottomLeft, leftEnd);
			graphics.DrawLine(verticalCapPen, topRight, rightStart);
			graphics.DrawLine(verticalCapPen, bottomRight, rightEnd);
		}

		public void DrawLine(ElementDrawFragmentContextGdi2D context, PointF point0, PointF point1, bool capsDashStyle) {
			// Capped dashing happens only when the caller asks for it and the context agrees for
			// this pen.
			capsDashStyle = capsDashStyle && context.CapsDashStyle(this);
			if(!capsDashStyle) {
				var graphics = context.Graphics;
				var backgroundPen = GetBackgroundPen(context, PenRole.Plain);
				var foregroundPen = GetForegroundPen(context, PenRole.Plain);
				if(backgroundPen != null) {
					graphics.DrawLine(backgroundPen, point0, point1);
				}
				if(foregroundPen != null) {
					graphics.DrawLine(foregroundPen, point0, point1);
				}
			} else {
				var backgroundVisible = BackgroundPenIsVisible;
				var foregroundVisible = ForegroundPenIsVisible;
				// Visibility is checked here because DrawDashedLine does not check it and would
				// otherwise pass a null pen to DrawLine.
				if(backgroundVisible) {
					DrawDashedLine(context, point0, point1, false);
				}
				if(foregroundVisible) {
					DrawDashedLine(context, point0, point1, true);
				}
			}
		}

		/// <summary>
		/// Solid or plainly dashed rectangles go through DrawRectangle; capped dashing goes through
		/// DrawDashedRect once for each visible layer.
		/// </summary>
		public void DrawRect(ElementDrawFragmentContextGdi2D context, RectangleF rect, bool capsDashStyle) {
			capsDashStyle = capsDashStyle && context.CapsDashStyle(this);
			if(!capsDashStyle) {
				var graphics = context.Graphics;
				var backgroundPen = GetBackgroundPen(context, PenRole.Plain);
				var foregroundPen = GetForegroundPen(context, PenRole.Plain);
				var x = rect.X;
				var y = rect.Y;
				var width = rect.Width;
				var height = rect.Height;
				if(backgroundPen != null) {
					graphics.DrawRectangle(backgroundPen, x, y, width, height);
				}
				if(foregroundPen != null) {
					graphics.DrawRectangle(foregroundPen, x, y, width, height);
				}
			} else {
				var backgroundVisible = BackgroundPenIsVisible;
				var foregroundVisible = ForegroundPenIsVisible;
				if(backgroundVisible) {
					DrawDashedRect(context, rect, false);
				}
				if(foregroundVisible) {
					DrawDashedRect(context, rect, true);
				}
			}
		}

		public void DrawPolyline(ElementDrawFragmentContextGdi2D context, PointF[] points, bool closes, bool capsDashStyle) {
			capsDashStyle = capsDashStyle && context.CapsDashStyle(this);
			// Fewer than two points draw nothing, and closing needs at least three, since closing
			// two points would only trace the same segment again.
			if(points.Length < 2) return;
			closes = closes && points.Length >= 3;
			if(!capsDashStyle) {
				var graphics = context.Graphics;
				var backgroundPen = GetBackgroundPen(context, PenRole.Plain);
				var foregroundPen = GetForegroundPen(context, PenRole.Plain);
				if(closes) {
					if(backgroundPen != null) {
						graphics.DrawPolygon(backgroundPen, points);
					}
					if(foregroundPen != null) {
						graphics.DrawPolygon(foregroundPen, points);
					}
				} else {
					if(backgroundPen != null) {
						graphics.DrawLines(backgroundPen, points);
					}
					if(foregroundPen != null) {
						graphics.DrawLines(foregroundPen, points);
					}
				}
			} else {
				var backgroundVisible = BackgroundPenIsVisible;
				var foregroundVisible = ForegroundPenIsVisible;
				if(backgroundVisible) {
					// Each segment is dashed on its own, so the pattern restarts and is centred on
					// every edge; the whole background outline is finished before the foreground
					// starts.
					for(var i = 1; i < points.Length; i++) {
						DrawDashedLine(context, points[i - 1], points[i], false);
					}
					if(closes) {
						// The closing edge runs from the last point back to the first, the same
						// edge DrawPolygon adds when the pattern is not capped.
						DrawDashedLine(context, points[points.Length - 1], points[0], false);
					}
				}
				if(foregroundVisible) {
					for(var i = 1; i < points.Length; i++) {
						DrawDashedLine(context, points[i - 1], points[i], true);
					}
					if(closes) {
						DrawDashedLine(context, points[points.Length - 1], points[0], true);
					}
				}
			}
		}
	}
}
