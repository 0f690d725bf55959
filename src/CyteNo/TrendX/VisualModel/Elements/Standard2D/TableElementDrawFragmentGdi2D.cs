/*
 * Draws a table element with GDI from a snapshot of its style and layout taken at construction.
 * Draw sums the row heights and column widths, places the result by origin, angle, alignment and
 * the optional matrix, and derives per-axis scales. It then flips the Y axis and builds one array
 * of cell items. DrawContent fills cell backgrounds and draws the rules under a pushed transform,
 * and DrawText then draws each non-empty cell's text on top.
 */
using System;
using System.Linq;
using System.Windows.Media;
using CyteNo.TrendX.Framework;
using CyteNo.TrendX.Graphics.Gdi;
using CyteNo.TrendX.Math.Geometry;
using CyteNo.TrendX.Math.Geometry2D;
using CyteNo.TrendX.VisualModel.Base2D;
using CyteNo.TrendX.VisualModel.Devices.Gdi2D;
using Gdi = System.Drawing;
namespace CyteNo.TrendX.VisualModel.Elements.Standard2D {
	/// <summary>
	/// <see cref="Table2DElement"/> を <see cref="Gdi"/> を利用して描画するための描画情報です。
	/// </summary>
	public sealed class TableElementDrawFragmentGdi2D : ElementDrawFragmentGdi2D {
		/// <summary>
		/// Its Items are read by the same index as the cell items in DrawText, so it needs at least
		/// as many entries as there are cells.
		/// </summary>
		readonly Table2DGlyphsElementResource glyphsResource;
		readonly ElementPenFragmentGdi2D rulePen;
		/// <summary>
		/// Stored as packed ARGB; a zero alpha byte makes DrawText skip all text.
		/// </summary>
		readonly UInt32 textColor;
		readonly Font font;
		readonly Double paddingAsDip;
		readonly Double[] rowHeights, columnWidths;
		readonly Table2DCell[,] cells;
		readonly Alignment alignment;
		readonly Matrix2D? matrix;
		readonly Vector2 origin;
		readonly Double angle;
		/// <summary>
		/// <see cref="TableElementDrawFragmentGdi2D"/> の新しいインスタンスを初期化します。
		/// </summary>
		/// <param name="glyphsResource"></param>
		/// <param name="rulePen"></param>
		/// <param name="textColor"></param>
		/// <param name="font"></param>
		/// <param name="padding"></param>
		/// <param name="rowHeights"></param>
		/// <param name="columnWidths"></param>
		/// <param name="cells"></param>
		/// <param name="alignment"></param>
		/// <param name="matrix"></param>
		/// <param name="origin"></param>
		/// <param name="angle"></param>
		public TableElementDrawFragmentGdi2D(
			Table2DGlyphsElementResource glyphsResource,
			ElementPenFragmentGdi2D rulePen,
			Color textColor, Font font, Double padding,
			Double[] rowHeights, Double[] columnWidths, Table2DCell[,] cells,
			Alignment alignment, Matrix2D? matrix, Vector2 origin, Double angle 
		) {
			this.glyphsResource = glyphsResource;
			this.rulePen = rulePen;
			this.textColor = ColorType.ToArgb( textColor );
			this.font = font;
			this.paddingAsDip = padding;
			// Copying the arrays keeps this fragment's layout fixed even if the caller later edits
			// its own arrays.
			this.rowHeights = (Double[])rowHeights.Clone();
			this.columnWidths = (Double[])columnWidths.Clone();
			this.cells = Table2DElement.CloneCells( cells );
			this.alignment = alignment;
			this.matrix = matrix;
			this.origin = origin;
			this.angle = angle;
		}
		/// <summary>
		/// Fills only cells whose background alpha is nonzero, and returns before touching the
		/// context when no cell qualifies.
		/// </summary>
		static void DrawBackground( ElementDrawFragmentContextGdi2D context, Table2DElement.CellItem[] items ) {
			var filteredItems = ( from item in items where 0u != ( item.Cell.BackgroundColor & 0xFF000000u ) select item ).ToArray();
			if( 0 == filteredItems.Length )
				return;
			var renderContext = context.RenderContext;
			var g = context.Graphics;
			foreach( var item in filteredItems ) {
				var color = item.Cell.BackgroundColor;
				if( 0u == ( color & 0xFF000000u ) )
					continue;
				// A brush is created and disposed for each filled cell.
				using( var brush = renderContext.CreateSolidBrush( color.ToGdiColor() ) ) {
					var rect = item.BackgroundRect.ToGdi();
					g.FillRectangle( brush.Value, rect );
				}
			}
		}
		void DrawTable( ElementDrawFragmentContextGdi2D context, RotatedRect2D rectangle, Vector2 scales ) {
			// Without a rule pen, neither the outer border nor the grid lines are drawn; using
			// accepts the null pen.
			using( var pen = rulePen == null ? null : context.CreatePen( rulePen ) ) {
				if( pen == null )
					return;
				var g = context.Graphics;
				// Built at the local origin because DrawContent's pushed transform already moves
				// and rotates to the table; its Y size arrives negated from Draw.
				var rect = new Rect2D( Vector2.Zero, rectangle.Size );
				rect.Regulate();
				var r = rect.ToGdi();
				pen.DrawRect( context, r, true );
				// Grid line positions come from the row and column sizes multiplied by scales, so
				// they line up with the scaled cell rectangles.
				var lines =
					Table2DElement.EnumerateGridLines( rowHeights, columnWidths, rectangle.Size, scales );
				foreach( var line in lines )
					LineElementDrawFragmentGdi2D.DrawLine( context, pen, line );
			}
		}
		void DrawContent( ElementDrawFragmentContextGdi2D context, RotatedRect2D rectangle, Vector2 scales, Table2DElement.CellItem[] items ) {
			var transform = Matrix2D.Translation( rectangle.Origin );
			if( 0 != rectangle.Angle )
				transform = Matrix2D.Rotation( rectangle.Angle ) * transform;
			context.PushTransform( transform );
			// The finally block pops the transform even if drawing throws, so the context's
			// transform stack stays balanced.
			try {
				DrawBackground( context, items );
				this.DrawTable( context, rectangle, scales );
			}
			finally {
				context.PopTransform();
			}
		}
		void DrawText( ElementDrawFragmentContextGdi2D context, RotatedRect2D rectangle, Table2DElement.CellItem[] items ) {
			if( 0u == ( this.textColor & 0xFF000000u ) )
				return;
			// Returning when every cell is empty also skips creating the transformed font and the
			// font cache.
			if( items.All( item => string.IsNullOrEmpty( item.Cell.Text ) ) )
				return;
			var baseFont = TextUtility.TransformFont( this.font, angle, matrix );
			var transform = Matrix2D.Translation( rectangle.Origin );
			if( 0 != rectangle.Angle )
				transform *= Matrix2D.RotationAt( rectangle.Angle, rectangle.Origin );
			var renderContext = context.RenderContext;
			var color = this.textColor.ToGdiColor();
			using( var brush = renderContext.CreateSolidBrush( color ) ) {
				var tcDic = TextElementDrawFragmentGdi2D.TextFontCache.Create( baseFont );
				try {
					for( var count = 0 ; count < items.Length ; count++ ) {
						var item = items[ count ];
						// The glyphs are read before the empty-text check so that count stays
						// aligned with the cell items.
						var glyphs = glyphsResource.Items[ count ];
						if( string.IsNullOrEmpty( item.Cell.Text ) )
							continue;
						var contentRectangle = item.ContentRect;
						var computedRect = new RotatedRect2D( contentRectangle, rectangle.Angle );
						computedRect.Origin.TransformPoint( transform );
						var textSize = TextUtility.GetTextSize( baseFont, item.Cell.Text );
						var textRect = TextUtility.GetTextRect( computedRect, textSize, item.Cell.Alignment );
						TextElementDrawFragmentGdi2D.DrawText( context, glyphs, null, brush.Value, tcDic, item.Cell.Alignment, computedRect, textRect );
					}
				}
				finally {
					// The font cache is released in finally, so it is freed even when drawing a
					// cell throws.
					if( tcDic != null )
						tcDic.Release();
				}
			}
		}
		/// <summary>
		/// この描画情報を描画します。
		/// </summary>
		/// <param name="context"></param>
		public override void Draw( ElementDrawFragmentContextGdi2D context ) {
			// セルのサイズから矩形を生成
			var totalSize = Table2DElement.SumSizes( rowHeights, columnWidths );
			var rectangle = RectUtility.GetAlignmentRect( origin, totalSize, angle, alignment );
			if( matrix != null )
				rectangle = RectUtility.TransformOrthogonally( rectangle, matrix.Value, alignment );
			// Example: a total width of 200 drawn 300 wide gives X scale 1.5; a near-zero total
			// gives 1 and avoids dividing by almost nothing.
			var scales = new Vector2(
					!RealType.IsTiny( totalSize.X ) ? rectangle.Size.X / totalSize.X : 1d,
					!RealType.IsTiny( totalSize.Y ) ? rectangle.Size.Y / totalSize.Y : 1d
			);

			// 行列は左上基準。
			// 矩形は中央基準。
			rectangle.Origin = rectangle.Origin + rectangle.HeightVector;
			rectangle.Size.Y = -rectangle.Size.Y;
			scales.Y = -scales.Y;
			// Enumerated once and shared by the background, grid and text steps, so that item
			// indexes match the glyph items. Backgrounds and rules are drawn first so that text
			// appears on top.
			var items = Table2DElement.EnumerateCellItems( paddingAsDip, rowHeights, columnWidths, cells, scales ).ToArray();

			// 矩形を描画
			this.DrawContent( context, rectangle, scales, items );

			// 文字列を描画
			this.DrawText( context, rectangle, items );
		}
	}
}
