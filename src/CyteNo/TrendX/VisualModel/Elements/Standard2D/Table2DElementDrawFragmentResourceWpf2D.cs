/*
 * Caches a frozen WPF drawing of a table's cell texts. UpdateDrawing compares its arguments with
 * copies kept from the previous call and returns early when nothing differs. Otherwise it stores
 * the new key, clears Drawing and rebuilds it from the cells that have text, each laid out in its
 * content rectangle. Callers read Drawing after calling UpdateDrawing. Drawing is null when the
 * colour has zero alpha or no cell has text.
 */
namespace CyteNo.TrendX.VisualModel.Elements.Standard2D
{
    using System.Linq;

    /// <summary>2D表要素の描画フラグメントリソース（Wpf）です。</summary>
    public sealed class Table2DElementDrawFragmentResourceWpf2D
    {
        /// <summary>
        /// Caching rule: the drawing is rebuilt only when the colour, font, sizes, cells,
        /// transform, angle or cell scale differ from the ones last seen.
        /// </summary>
        private bool isInitialized;
        private uint keyColor;
        private CyteNo.TrendX.VisualModel.Base2D.Font keyFont;
        private double keyCellMargin;
        private double[] keyRowHeights;
        private double[] keyColumnWidths;
        private object[] keyCells;
        private System.Nullable<CyteNo.TrendX.Math.Geometry.Matrix2D> keyTransform;
        private double keyAngle;
        private CyteNo.TrendX.Math.Geometry.Vector2 keyCellScale;

        /// <summary>
        /// Two null arrays count as equal, and a null array against a non-null one as different;
        /// otherwise the elements are compared in order.
        /// </summary>
        private static bool SameValues(double[] a, double[] b)
        {
            return a == null ? b == null : b != null && a.SequenceEqual(b);
        }

        /// <summary>
        /// Flattens the grid row by row into text and alignment pairs, and a null cell contributes
        /// two nulls. For example, a 2x3 grid gives a 12-item key, and a null grid gives an empty
        /// key.
        /// </summary>
        private static object[] GetCellKeys(Table2DCell[,] cells)
        {
            return cells == null ? new object[0] : Enumerable.SelectMany(cells.Cast<Table2DCell>(), c => new object[] { c?.Text, c?.Alignment }).ToArray();
        }

        /// <summary>初期化します。</summary>
        public Table2DElementDrawFragmentResourceWpf2D()
        {
        }

        internal System.Windows.Media.Drawing Drawing { get; private set; }

        internal void UpdateDrawing(uint color, CyteNo.TrendX.VisualModel.Base2D.Font font, double cellMargin, double[] rowHeights, double[] columnWidths, Table2DCell[,] cells, System.Nullable<CyteNo.TrendX.Math.Geometry.Matrix2D> transform, double angle, CyteNo.TrendX.Math.Geometry.Vector2 cellScale)
        {
            // キー情報が更新されていない場合、描画フラグメントを更新しない
            var cellKeys = GetCellKeys(cells);
            // The isInitialized test comes first, so keyCells, which is null before the first
            // call, is not enumerated then. Font, transform and scale are matched with
            // object.Equals.
            if (this.isInitialized && this.keyColor == color && object.Equals(this.keyFont, font) && this.keyCellMargin == cellMargin
                && SameValues(this.keyRowHeights, rowHeights) && SameValues(this.keyColumnWidths, columnWidths) && this.keyCells.SequenceEqual(cellKeys)
                && object.Equals(this.keyTransform, transform) && this.keyAngle == angle && object.Equals(this.keyCellScale, cellScale))
            {
                return;
            }

            // キー情報を保持し、描画フラグメントを破棄する
            this.isInitialized = true;
            this.keyColor = color;
            this.keyFont = font;
            this.keyCellMargin = cellMargin;
            // The arrays are copied, so if the caller later edits the same array instances, the
            // next call still sees a difference.
            this.keyRowHeights = rowHeights?.ToArray();
            this.keyColumnWidths = columnWidths?.ToArray();
            this.keyCells = cellKeys;
            this.keyTransform = transform;
            this.keyAngle = angle;
            this.keyCellScale = cellScale;
            this.Drawing = null;

            // The top byte of the ARGB value is alpha; at zero alpha nothing is built and Drawing
            // stays null, though the new key is already stored.
            if ((color >> 24) == 0)
            {
                return;
            }

            var cellItems = Enumerable.Where(Table2DElement.EnumerateCellItems(cellMargin, rowHeights, columnWidths, cells, cellScale), ch => !string.IsNullOrEmpty(ch.Cell.Text)).ToArray();
            if (cellItems.Length == 0)
            {
                return;
            }

            var drawingGroup = new System.Windows.Media.DrawingGroup();
            var brush = new System.Windows.Media.SolidColorBrush(CyteNo.TrendX.Framework.ColorType.ArgbToColor(color));
            // The font is transformed once for all cells, after the key was stored with the
            // untransformed font.
            font = CyteNo.TrendX.VisualModel.Base2D.TextUtility.TransformFont(font, angle, transform);
            for (int index = 0; index < cellItems.Length; index++)
            {
                var cellItem = cellItems[index];

                // テキストの描画
                var contentRect = cellItem.ContentRect;
                // Each cell's content rectangle is used unrotated; the measured text size is then
                // placed inside it according to that cell's alignment.
                var alignmentRect = new CyteNo.TrendX.Math.Geometry2D.RotatedRect2D(contentRect, 0.0);
                var textSize = CyteNo.TrendX.VisualModel.Base2D.TextUtility.GetTextSize(font, cellItem.Cell.Text);
                var textRect = CyteNo.TrendX.VisualModel.Base2D.TextUtility.GetTextRect(alignmentRect, textSize, cellItem.Cell.Alignment);
                var textDrawing = CyteNo.TrendX.VisualModel.Base2D.MultilineTextUtility.CreateTextDrawing(null, brush, font, cellItem.Cell.Text, alignmentRect, textRect, cellItem.Cell.Alignment);

                // 描画グループに登録
                drawingGroup.Children.Add(textDrawing);
            }

            // Freezing makes the drawing immutable, so it can be shared and reused until the
            // key information changes.
            drawingGroup.Freeze();

            this.Drawing = drawingGroup;
        }
    }
}
