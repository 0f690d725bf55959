/*
 * Draws a table element into a WPF drawing context: the cell backgrounds, then the ruled grid,
 * then the cell text. All three layers go into one DrawingGroup. The group is rotated and
 * translated onto the table's aligned rectangle and is emitted only if at least one layer added
 * content. Draw may push a translation transform from the context first and shift the rectangle by
 * the matching vector. DrawCore then rebuilds all geometry from the stored sizes on each call.
 */
using System;
using System.Linq;
using CyteNo.TrendX.Math.Geometry;
using CyteNo.TrendX.Math.Geometry2D;
using CyteNo.TrendX.VisualModel.Base2D;
using CyteNo.TrendX.VisualModel.Devices.Wpf2D;
using CyteNo.TrendX.Framework;

namespace CyteNo.TrendX.VisualModel.Elements.Standard2D
{
	// WPF 2D 用表描画フラグメント
	public sealed class TableElementDrawFragmentWpf2D : ElementDrawFragmentWpf2D
	{
		private readonly Table2DElementDrawFragmentResourceWpf2D resource;
		private readonly ElementPenFragmentWpf2D rulePen;
		private readonly uint textColor;
		private readonly Font font;
		private readonly double padding;
		private readonly double[] rowHeights;
		private readonly double[] columnWidths;
		private readonly Table2DCell[,] cells;
		private readonly Alignment alignment;
		private readonly Matrix2D? matrix;
		private readonly Vector2 origin;
		private readonly double angle;

		// 構築
		public TableElementDrawFragmentWpf2D(Table2DElementDrawFragmentResourceWpf2D resource, ElementPenFragmentWpf2D rulePen, System.Windows.Media.Color textColor, Font font, double padding, double[] rowHeights, double[] columnWidths, Table2DCell[,] cells, Alignment alignment, Matrix2D? matrix, Vector2 origin, double angle)
		{
			this.resource = resource;
			this.rulePen = rulePen;
			this.textColor = ColorType.ToArgb(textColor);
			this.font = font;
			this.padding = padding;
			// The arrays and cells are copied, so later changes by the caller do not affect what
			// this fragment draws.
			this.rowHeights = (double[])rowHeights.Clone();
			this.columnWidths = (double[])columnWidths.Clone();
			this.cells = Table2DElement.CloneCells(cells);
			this.alignment = alignment;
			this.matrix = matrix;
			this.origin = origin;
			this.angle = angle;
		}

		// 描画
		private void DrawCore(ElementDrawFragmentContextWpf2D context, Vector2? translation)
		{
			Vector2 size = Table2DElement.SumSizes(this.rowHeights, this.columnWidths);
			RotatedRect2D rect = RectUtility.GetAlignmentRect(this.origin, size, this.angle, this.alignment);
			if (this.matrix != null)
			{
				rect = RectUtility.TransformOrthogonally(rect, this.matrix.Value, this.alignment);
			}
			if (translation != null)
			{
				rect.Origin += translation.Value;
			}
			// Scale factors from the table's own size to the transformed rectangle, e.g. columns
			// summing to 200 in a 400-wide rect give X = 2. A tiny dimension falls back to 1 to
			// avoid dividing by near zero.
			Vector2 vector = new Vector2((RealType.IsTiny(size.X) ? 1 : (rect.Size.X / size.X)), (RealType.IsTiny(size.Y) ? 1 : (rect.Size.Y / size.Y)));
			// Moves the origin to the opposite edge and negates the height and the Y scale, so the
			// rows are laid out from that edge in the flipped direction.
			rect.Origin += rect.HeightVector;
			rect.Size.Y = -rect.Size.Y;
			vector.Y = -vector.Y;
			System.Windows.Media.DrawingGroup drawingGroup = null;
			System.Windows.Media.DrawingGroup drawingGroup2 = new System.Windows.Media.DrawingGroup();
			System.Windows.Media.TransformGroup transformGroup = new System.Windows.Media.TransformGroup();
			// The group applies the rotation and then the translation, so the cells below are
			// drawn in unrotated local coordinates from (0,0).
			if (rect.Angle != 0.0)
			{
				transformGroup.Children.Add(new System.Windows.Media.RotateTransform(AngleType.ToDegree(rect.Angle)));
			}
			transformGroup.Children.Add(new System.Windows.Media.TranslateTransform(rect.Origin.X, rect.Origin.Y));
			drawingGroup2.Transform = transformGroup;
			Table2DElement.CellItem[] cellItems = Table2DElement.EnumerateCellItems(this.padding, this.rowHeights, this.columnWidths, this.cells, new Vector2?(vector)).Where((Table2DElement.CellItem item) => (item.Cell.BackgroundColor & 4278190080u) != 0u).ToArray<Table2DElement.CellItem>();
			if (cellItems.Length != 0)
			{
				uint currentColor = 0u;
				System.Windows.Media.Brush brush = null;
				for (int index = 0; index < cellItems.Length; index++)
				{
					Table2DElement.CellItem cellItem = cellItems[index];
					uint backgroundColor = cellItem.Cell.BackgroundColor;
					System.Windows.Media.Brush brush2 = brush;
					if ((backgroundColor & 4278190080u) != 0u)
					{
						// A brush is reused only while consecutive cells share a color. A change
						// of color creates a new brush.
						if (backgroundColor != currentColor)
						{
							brush2 = new System.Windows.Media.SolidColorBrush(ColorType.ArgbToColor(backgroundColor));
							currentColor = backgroundColor;
							brush = brush2;
						}
						Rect2D backgroundRect = cellItem.BackgroundRect;
						System.Windows.Media.Geometry windowsGeometry = backgroundRect.GetWindowsGeometry();
						System.Windows.Media.GeometryDrawing geometryDrawing = new System.Windows.Media.GeometryDrawing(brush2, null, windowsGeometry);
						if (drawingGroup == null)
						{
							drawingGroup = drawingGroup2;
						}
						drawingGroup.Children.Add(geometryDrawing);
					}
				}
			}
			if (this.rulePen != null)
			{
				ElementPenWpf2D elementPenWpf2D = context.CreatePen(this.rulePen);
				if (elementPenWpf2D != null)
				{
					if (drawingGroup == null)
					{
						drawingGroup = drawingGroup2;
					}
					// Append opens a context that adds to the group's children after the
					// backgrounds. Its content is committed when it is disposed in the finally
					// block.
					System.Windows.Media.DrawingContext drawingContext = drawingGroup.Append();
					try
					{
						// The border rectangle uses the flipped size, so its height is negative
						// like the grid lines.
						Rect2D rect2D = new Rect2D(Vector2.Zero, rect.Size);
						elementPenWpf2D.DrawRect(context, rect2D, true, drawingContext);
						foreach (Line2D line2D in Table2DElement.EnumerateGridLines(this.rowHeights, this.columnWidths, rect.Size, vector))
						{
							elementPenWpf2D.DrawLine(context, line2D, true, drawingContext);
						}
					}
					finally
					{
						if (drawingContext != null)
						{
							((IDisposable)drawingContext).Dispose();
						}
					}
				}
			}
			// The text layer is added last, so it is drawn over the rules and backgrounds. The
			// resource rebuilds its cached drawing from the current values, and that drawing may
			// be null.
			if ((this.textColor & 4278190080u) != 0u)
			{
				this.resource.UpdateDrawing(this.textColor, this.font, this.padding, this.rowHeights, this.columnWidths, this.cells, this.matrix, this.angle, vector);
				System.Windows.Media.Drawing drawing = this.resource.Drawing;
				if (drawing != null)
				{
					if (drawingGroup == null)
					{
						drawingGroup = drawingGroup2;
					}
					drawingGroup.Children.Add(drawing);
				}
			}
			if (drawingGroup != null)
			{
				System.Windows.Media.DrawingContext drawingContext3 = context.DrawingContext;
				drawingContext3.DrawDrawing(drawingGroup);
			}
		}

		// 描画
		public override void Draw(ElementDrawFragmentContextWpf2D context)
		{
			Vector2 vector;
			// When the context supplies a matrix, it is pushed around DrawCore and popped in
			// finally even if drawing throws. The returned vector is then passed on as the
			// rectangle offset.
			Matrix2D? suitableTranslation = context.GetSuitableTranslation(this.origin, out vector);
			if (suitableTranslation != null)
			{
				context.PushTransform(suitableTranslation.Value);
				try
				{
					this.DrawCore(context, new Vector2?(vector));
					return;
				}
				finally
				{
					context.PopTransform();
				}
			}
			this.DrawCore(context, null);
		}
	}
}
