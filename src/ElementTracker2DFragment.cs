/*
 * Draws rectangles and tracker markers (line segments plus small square bitmaps) onto a 2D
 * surface, with one renderer for WPF and one for GDI. Each fragment keeps the pen, brush and
 * geometry it was built with, and its Draw method asks the context for a suitable translation
 * around the shape's anchor point. If one comes back, the geometry is shifted by the suggested
 * offset and drawn inside a pushed transform that is popped afterwards; otherwise it is drawn at
 * its stored coordinates. Segments first pass through the context's GetSafeLine and are skipped
 * when that yields null. Tracker fragments draw every line before any image, so images land on
 * top.
 */
using System.Drawing;
using System.Windows.Media.Imaging;
using CyteNo.TrendX.Graphics.Gdi;
using CyteNo.TrendX.Math.Geometry;
using CyteNo.TrendX.Math.Geometry2D;
using CyteNo.TrendX.VisualModel;
using CyteNo.TrendX.VisualModel.Devices.Gdi2D;
using CyteNo.TrendX.VisualModel.Devices.Wpf2D;
using CyteNo.TrendX.VisualModel.Elements.Standard;
using Bitmap = System.Drawing.Bitmap;
using WindowsPoint = System.Windows.Point;
using WindowsRect = System.Windows.Rect;

/// <summary>
/// Fills and outlines one rectangle whose brush, pen and bounds are fixed at construction.
/// </summary>
internal sealed class RectangleDrawFragmentWpf2D : ElementDrawFragmentWpf2D
{
	readonly ElementBrushFragmentWpf2D _brush_;
	readonly ElementPenFragmentWpf2D _pen_;
	readonly Rect2D _rect_;

	public RectangleDrawFragmentWpf2D(
		ElementBrushFragmentWpf2D brush_,
		ElementPenFragmentWpf2D pen_,
		Rect2D rect_
		)
	{
		this._brush_ = brush_;
		this._pen_ = pen_;
		this._rect_ = rect_;
	}

	/// <summary>
	/// Draws at the stored coordinates with no transform, and draws nothing when the context
	/// returns no brush-and-pen pair.
	/// </summary>
	void _Draw(
		ElementDrawFragmentContextWpf2D context_
		)
	{
		var brushAndPen_ = context_.CreateBrushAndPen(
			this._brush_,
			this._pen_,
			Vector2.Zero
			);

		if (brushAndPen_ == null) return;

		// Reading the drawing context into a local means the lambda captures that one instance.
		var IGNORE_BoundDrawingContext = context_.DrawingContext;

		brushAndPen_.Draw(
			context_,
			(brush_, pen_) => IGNORE_BoundDrawingContext.DrawRectangle(brush_, pen_, (WindowsRect)this._rect_)
			);
	}

	/// <summary>
	/// Shifts a local rect by the suggested offset before pushing the transform, then pops it after
	/// drawing so later drawing is not affected by it.
	/// </summary>
	void _Draw(
		ElementDrawFragmentContextWpf2D context_,
		Matrix2D translation_,
		Vector2 suggestion_
		)
	{
		var brushAndPen_ = context_.CreateBrushAndPen(
			this._brush_,
			this._pen_,
			Vector2.Zero
			);

		if (brushAndPen_ == null) return;

		var rect_ = this._rect_;

		rect_.Origin += suggestion_;
		var IGNORE_BoundDrawingContext = context_.DrawingContext;
		context_.PushTransform(translation_);

		brushAndPen_.Draw(
			context_,
			(brush_, pen_) => IGNORE_BoundDrawingContext.DrawRectangle(brush_, pen_, (WindowsRect)rect_)
			);

		context_.PopTransform();
	}

	public override void Draw(ElementDrawFragmentContextWpf2D context_)
	{
		Vector2 suggestedTranslation_;

		// The translation is chosen about the rectangle's centre; for example, with origin (10,10)
		// and a suggested offset of (5,0), the rectangle is drawn with its origin at (15,10) under
		// the returned transform.
		var translation_ = context_.GetSuitableTranslation(this._rect_.Center, out suggestedTranslation_);

		if (translation_.HasValue)
		{
			this._Draw(context_, translation_.Value, suggestedTranslation_);
			return;
		}

		this._Draw(context_);
	}
}

/// <summary>
/// WPF tracker renderer: one pen for all segments, plus one image per tracker entry from
/// TrackerImages.
/// </summary>
internal sealed class TrackerDrawFragmentWpf2D : ElementDrawFragmentWpf2D
{
	readonly ElementPenFragmentWpf2D _pen_;

	/// <summary>
	/// Side length of the square each image fills, centred on the entry's position.
	/// </summary>
	readonly double _thickness_;

	readonly DrawEntries.TrackerEntry[] _images_;

	readonly DrawEntries.LineEntry[] _parts_;

	public TrackerDrawFragmentWpf2D(
		ElementPenFragmentWpf2D pen_,
		double thickness_,
		DrawEntries.TrackerEntry[] images_,
		DrawEntries.LineEntry[] parts_
		)
	{
		this._pen_ = pen_;
		this._thickness_ = thickness_;
		this._images_ = images_;
		this._parts_ = parts_;
	}

	void _Draw_Images_Direct(
		ElementDrawFragmentContextWpf2D context_,
		BitmapSource image_,
		Vector2 origin_
		)
	{
		var IGNORE_BoundDrawingContext = context_.DrawingContext;

		// A zero-size rect at the position, inflated by half the thickness, gives a square of side
		// thickness centred there.
		var rect_ = new Rect2D(origin_, Vector2.Zero);

		rect_.Inflate(this._thickness_ / 2);

		IGNORE_BoundDrawingContext.DrawImage(
			image_,
			(WindowsRect)rect_
			);
	}

	/// <summary>
	/// Same square as the direct path, but the origin is first moved by the suggested offset and
	/// the image is drawn inside the pushed transform.
	/// </summary>
	void _Draw_Images(
		ElementDrawFragmentContextWpf2D context_,
		BitmapSource image_,
		Vector2 origin_,
		Matrix2D translation_,
		Vector2 suggestion_
		)
	{
		origin_ += suggestion_;

		var IGNORE_BoundDrawingContext = context_.DrawingContext;

		context_.PushTransform(translation_);

		var rect_ = new Rect2D(origin_, Vector2.Zero);

		rect_.Inflate(this._thickness_ / 2);

		IGNORE_BoundDrawingContext.DrawImage(
			image_,
			(WindowsRect)rect_
			);

		context_.PopTransform();
	}

	/// <summary>
	/// Picks the transformed or the direct path from the translation the context offers about the
	/// image's position.
	/// </summary>
	void _Draw_Images(
		ElementDrawFragmentContextWpf2D context_,
		BitmapSource image_,
		Vector2 origin_
		)
	{
		Vector2 suggestedTranslation_;

		var translation_ = context_.GetSuitableTranslation(origin_, out suggestedTranslation_);

		if (translation_.HasValue)
		{
			this._Draw_Images(context_, image_, origin_, translation_.Value, suggestedTranslation_);
			return;
		}

		this._Draw_Images_Direct(context_, image_, origin_);
	}

	void _Draw_Lines_Direct(
		ElementDrawFragmentContextWpf2D context_,
		ElementPenWpf2D pen_,
		Line2D line_
		)
	{
		var IGNORE_BoundDrawingContext = context_.DrawingContext;

		pen_.Draw(
			context_,
			(pen_gird) => IGNORE_BoundDrawingContext.DrawLine(
				pen_gird,
				(WindowsPoint)line_.Start,
				(WindowsPoint)line_.End
				)
			);
	}

	/// <summary>
	/// The segment is shifted by the suggested offset before the transform is pushed; the shifted
	/// Start and End are what get drawn.
	/// </summary>
	void _Draw_Lines(
		ElementDrawFragmentContextWpf2D context_,
		ElementPenWpf2D pen_,
		Line2D line_,
		Matrix2D translation_,
		Vector2 suggestion_
		)
	{
		var selector_ = line_;

		selector_.Origin += suggestion_;

		var IGNORE_BoundDrawingContext = context_.DrawingContext;

		context_.PushTransform(translation_);

		pen_.Draw(
			context_,
			(pen_gird) => IGNORE_BoundDrawingContext.DrawLine(
				pen_gird,
				(WindowsPoint)selector_.Start,
				(WindowsPoint)selector_.End
				)
			);

		context_.PopTransform();
	}

	void _Draw_Lines(
		ElementDrawFragmentContextWpf2D context_,
		ElementPenWpf2D pen_,
		Line2D line_
		)
	{
		Line2D? safeLine_;
		Vector2 suggestedTranslation_;

		// The line returned by GetSafeLine replaces the input, and the translation is then taken
		// about that line's centre, not the original's.
		safeLine_ = context_.GetSafeLine(line_, this._pen_);

		if (safeLine_ == null) return;

		line_ = safeLine_.Value;

		var translation2D_ = context_.GetSuitableTranslation(line_.Center, out suggestedTranslation_);

		if (translation2D_.HasValue)
		{
			this._Draw_Lines(context_, pen_, line_, translation2D_.Value, suggestedTranslation_);
			return;
		}

		this._Draw_Lines_Direct(context_, pen_, line_);
	}

	public override void Draw(ElementDrawFragmentContextWpf2D context_)
	{
		// Draw _lines_:

		if (this._parts_ != null)
		{
			// One pen is created for all segments; if none is returned, no lines are drawn, but
			// images still are.
			var penGird_ = context_.CreatePen(this._pen_);

			if (penGird_ != null)
			{
				foreach (var part_ in this._parts_)
				{
					this._Draw_Lines(
						context_,
						penGird_,
						part_.Line
						);
				}
			}
		}

		// Draw _images_:

		if (this._images_ != null)
		{
			foreach (var image_ in this._images_)
			{
				// Each entry's Tracker type selects its image, placed at the entry's 2D position.
				this._Draw_Images(
					context_,
					TrackerImages.GetImage(image_.Tracker),
					image_.Position2D
					);
			}
		}
	}
}

/// <summary>
/// GDI counterpart of the WPF tracker renderer: bitmaps come from _factorself_, each transform is
/// popped in a finally block, the pen is disposed after use, and line drawing is bracketed by the
/// eraser calls.
/// </summary>
internal sealed class TrackerDrawFragmentGdi2D : ElementDrawFragmentGdi2D
{
	readonly TrackerBitmapResourceGdi2D _factorself_;

	readonly ElementPenFragmentGdi2D _pen_;

	readonly float _thickness_;

	readonly DrawEntries.TrackerEntry[] _images_;

	readonly DrawEntries.LineEntry[] _parts_;

	public TrackerDrawFragmentGdi2D(
		TrackerBitmapResourceGdi2D factorself_,
		ElementPenFragmentGdi2D pen_,
		double thickness_,
		DrawEntries.TrackerEntry[] images_,
		DrawEntries.LineEntry[] parts_
		)
	{
		this._factorself_ = factorself_;
		this._pen_ = pen_;
		// Stored as float because the GDI rectangles built from it take float coordinates.
		this._thickness_ = (float)thickness_;
		this._images_ = images_;
		this._parts_ = parts_;
	}

	void _Draw_Images_Direct(
		ElementDrawFragmentContextGdi2D context_,
		Bitmap image_,
		Vector2 origin_
		)
	{
		var origin_gdi = GeometryConverter.ToGdi(origin_);

		// Square of side _thickness_ centred on the point; for example, thickness 8 at (20,30)
		// gives the rectangle (16,26) with size 8 by 8.
		var rectangle_ = new RectangleF(
			origin_gdi.X - this._thickness_ / 2,
			origin_gdi.Y - this._thickness_ / 2,
			this._thickness_,
			this._thickness_
			);

		var IGNORE_BoundGraphics = context_.Graphics;

		IGNORE_BoundGraphics.DrawImage(
			image_,
			rectangle_
			);
	}

	void _Draw_Images(
		ElementDrawFragmentContextGdi2D context_,
		Bitmap image_,
		Vector2 origin_,
		Matrix2D translation_,
		Vector2 suggestion_
		)
	{
		origin_ += suggestion_;

		var origin_gdi = GeometryConverter.ToGdi(origin_);

		var rectangle_ = new RectangleF(
			origin_gdi.X - this._thickness_ / 2,
			origin_gdi.Y - this._thickness_ / 2,
			this._thickness_,
			this._thickness_
			);

		var IGNORE_BoundGraphics = context_.Graphics;

		context_.PushTransform(translation_);

		// Popping in finally keeps PushTransform and PopTransform balanced even if DrawImage
		// throws.
		try
		{
			IGNORE_BoundGraphics.DrawImage(
				image_,
				rectangle_
				);
		}
		finally
		{
			context_.PopTransform();
		}
	}

	void _Draw_Images(
		ElementDrawFragmentContextGdi2D context_,
		Bitmap image_,
		Vector2 origin_
		)
	{
		Vector2 suggestedTranslation_;

		var translation_ = context_.GetSuitableTranslation(origin_, out suggestedTranslation_);

		if (translation_.HasValue)
		{
			this._Draw_Images(context_, image_, origin_, translation_.Value, suggestedTranslation_);
			return;
		}

		this._Draw_Images_Direct(context_, image_, origin_);
	}

	void _Draw_Lines_Direct(
		ElementDrawFragmentContextGdi2D context_,
		ElementPenGdi2D pen_,
		Line2D line_
		)
	{
		var IGNORE_BoundGraphics = context_.Graphics;

		pen_.Draw(
			context_,
			(pen_gdi) => IGNORE_BoundGraphics.DrawLine(
				pen_gdi,
				GeometryConverter.ToGdi(line_.Start),
				GeometryConverter.ToGdi(line_.End)
				)
			);
	}

	void _Draw_Lines(
		ElementDrawFragmentContextGdi2D context_,
		ElementPenGdi2D pen_,
		Line2D line_,
		Matrix2D translation_,
		Vector2 suggestion_
		)
	{
		// Line2D is a struct (it is used as Line2D?), so this shift changes only this call's copy.
		line_.Origin += suggestion_;

		var IGNORE_BoundGraphics = context_.Graphics;

		context_.PushTransform(translation_);

		try
		{
			pen_.Draw(
				context_,
				(pen_gdi) => IGNORE_BoundGraphics.DrawLine(
					pen_gdi,
					GeometryConverter.ToGdi(line_.Start),
					GeometryConverter.ToGdi(line_.End)
					)
				);
		}
		finally
		{
			context_.PopTransform();
		}
	}

	void _Draw_Lines(
		ElementDrawFragmentContextGdi2D context_,
		ElementPenGdi2D pen_,
		Line2D line_
		)
	{
		Line2D? safeLine_;
		Vector2 suggestedTranslation_;

		safeLine_ = context_.GetSafeLine(line_, this._pen_);

		if (safeLine_ == null) return;

		line_ = safeLine_.Value;

		var translation2D_ = context_.GetSuitableTranslation(line_.Center, out suggestedTranslation_);

		if (translation2D_.HasValue)
		{
			this._Draw_Lines(context_, pen_, line_, translation2D_.Value, suggestedTranslation_);
			return;
		}

		this._Draw_Lines_Direct(context_, pen_, line_);
	}

	public override void Draw(ElementDrawFragmentContextGdi2D context_)
	{
		var IGNORE_BoundGraphics = context_.Graphics;

		// Draw _lines_:

		if (this._parts_ != null)
		{
			// Eraser mode is set from the pen before any segment is drawn, and EndEraser runs in
			// finally, after the pen is disposed, even when drawing throws.
			context_.BeginEraser(this._pen_.IsEraser);

			var penGdi_ = context_.CreatePen(this._pen_);

			try
			{
				if (penGdi_ != null)
				{
					foreach (var part_ in this._parts_)
					{
						this._Draw_Lines(
							context_,
							penGdi_,
							part_.Line
							);
					}
				}
			}
			finally
			{
				// The pen created above is owned by this method and is released once every segment
				// has been drawn.
				if (penGdi_ != null) penGdi_.Dispose();

				context_.EndEraser();
			}
		}

		// Draw _images_:

		if (this._images_ != null)
		{
			foreach (var image_ in this._images_)
			{
				// Images are drawn after EndEraser, so the eraser setting does not apply to them;
				// a bitmap is loaded from the resource for each entry.
				this._Draw_Images(
					context_,
					this._factorself_.LoadBitmap(image_.Tracker),
					image_.Position2D
					);
			}
		}
	}
}

/// <summary>
/// Holds only nested value types; an instance has no state.
/// </summary>
internal sealed class DrawEntries
{
	public DrawEntries()
	{
	}

	/// <summary>
	/// One tracker marker: its type plus a 3D position and offset.
	/// </summary>
	public struct TrackerEntry
	{
		public readonly TrackerType Tracker;

		public Vector3 Position;

		public Vector3 Offset;

		public TrackerEntry(TrackerType tracker_, Vector3 position_, Vector3 offset_)
		{
			this.Tracker = tracker_;
			this.Position = position_;
			this.Offset = offset_;
		}

		/// <summary>
		/// 2D construction converts the point to a Vector3 and sets Offset to zero.
		/// </summary>
		public TrackerEntry(TrackerType tracker_, Vector2 position_)
		{
			this.Tracker = tracker_;
			this.Position = (Vector3)position_;
			this.Offset = Vector3.Zero;
		}

		/// <summary>
		/// Both the getter and the setter go through explicit casts between Vector3 and Vector2,
		/// and the setter replaces the whole Position.
		/// </summary>
		public Vector2 Position2D
		{
			get
			{
				return (Vector2)this.Position;
			}
			set
			{
				this.Position = (Vector3)value;
			}
		}
	}

	/// <summary>
	/// One segment of a tracker's line drawing, read by both tracker renderers' Draw loops.
	/// </summary>
	public struct LineEntry
	{
		public readonly Line2D Line;

		public LineEntry(Line2D line_)
		{
			this.Line = line_;
		}
	}
}
