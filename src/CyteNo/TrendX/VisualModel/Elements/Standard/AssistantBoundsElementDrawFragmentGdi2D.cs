using System.Drawing.Drawing2D;
using CyteNo.TrendX.Graphics.Gdi;
using CyteNo.TrendX.Math.Geometry;
using CyteNo.TrendX.Math.Geometry2D;
using CyteNo.TrendX.VisualModel.Devices.Gdi2D;

namespace CyteNo.TrendX.VisualModel.Elements.Standard
{
	/// <summary>
	/// Draws an <see cref="AssistantBoundsElement"/>'s rectangle on GDI: filled with the brush and
	/// outlined with the pen, shifted near the origin when the context suggests it, as the other
	/// GDI fragments of 036 draw.
	/// </summary>
	internal sealed class AssistantBoundsElementDrawFragmentGdi2D : ElementDrawFragmentGdi2D
	{
		private readonly ElementBrushFragmentGdi2D brush;
		private readonly ElementPenFragmentGdi2D pen;
		private readonly Rect2D rect;

		/// <summary>Initializes the fragment; either the brush or the pen may be null.</summary>
		public AssistantBoundsElementDrawFragmentGdi2D(ElementBrushFragmentGdi2D brush, ElementPenFragmentGdi2D pen, Rect2D rect)
		{
			this.brush = brush;
			this.pen = pen;
			this.rect = rect;
		}

		/// <summary>Keeps the brush's resources while the fragment waits to be drawn.</summary>
		public override bool KeepResources()
		{
			return this.brush == null || this.brush.KeepResources();
		}

		/// <summary>Lets the brush's resources go.</summary>
		public override void UnkeepResources()
		{
			if (this.brush != null)
				this.brush.UnkeepResources();
		}

		/// <summary>Draws the rectangle.</summary>
		public override void Draw(ElementDrawFragmentContextGdi2D context)
		{
			var rect = this.rect;
			var center = rect.Center;
			var translation = context.GetSuitableTranslation(center, out var suggestion);
			var brushAndPen = context.CreateBrushAndPen(this.brush, this.pen, center);
			if (brushAndPen == null)
				return;
			if (translation != null) {
				rect.Origin += suggestion;
				context.PushTransform(translation.Value);
			}
			try {
				using (var path = new GraphicsPath()) {
					path.AddRectangle(GeometryConverter.ToGdi(rect));
					if (brushAndPen.Brush != null) {
						context.BeginEraser(this.brush.IsEraser);
						try {
							brushAndPen.Brush.Draw(context, path);
						} finally {
							context.EndEraser();
						}
					}
					if (brushAndPen.Pen != null) {
						context.BeginEraser(this.pen.IsEraser);
						try {
							brushAndPen.Pen.Draw(context, path);
						} finally {
							context.EndEraser();
						}
					}
				}
			} finally {
				if (translation != null)
					context.PopTransform();
				brushAndPen.Dispose();
			}
		}
	}
}
