/*
 * Builds and reshapes a table element's cell grid together with its row-height and column-width
 * arrays, for initialising the table and for inserting or removing rows or columns. Cells are
 * indexed [column, row], so GetLength(0) is the column count and GetLength(1) the row count. Every
 * change builds new arrays, copies the kept cells and sizes around the edited range, and then
 * assigns the arrays back to the table's properties. Delegates create the new cells and choose new
 * sizes; the shorter overloads pass MakeNewCell and a fixed size.
 */
using System;

namespace CyteNo.TrendX.VisualModel.Elements.Standard2D
{
    /// <summary>
    /// 表要素の表の操作(挿入、削除等）を行うユーティリティクラスです。
    /// </summary>
    public static class Table2DElementUtility
    {
        /// <summary>
        /// 表に、セル、行の高さ、列の幅を初期化して設定します。
        /// </summary>
        /// <param name="table">表要素</param>
        /// <param name="columns">列数</param>
        /// <param name="rows">行数</param>
        /// <param name="columnWidth">新しい列の幅</param>
        /// <param name="rowHeight">新しい行の高さ</param>
        public static void InitalTableCell(Table2DElement table, int columns, int rows,
            double columnWidth, double rowHeight)
        {
            // MakeNewCell ignores position, so every cell starts as a default Table2DCell.
            InitalTableCell(table, columns, rows, columnWidth, rowHeight, MakeNewCell);
        }

        /// <summary>
        /// 表に、セル、行の高さと、列の幅を設定します。
        /// </summary>
        /// <param name="table">表要素</param>
        /// <param name="columns">列数</param>
        /// <param name="rows">行数</param>
        /// <param name="columnWidth">新しい列の幅</param>
        /// <param name="rowHeight">新しい行の高さ</param>
        /// <param name="newCellFunc">新しいセルを作成する関数</param>
        public static void InitalTableCell(Table2DElement table, int columns, int rows,
            double columnWidth, double rowHeight, MakeNewCellDelegate newCellFunc)
        {
            // One size delegate serves both axes: a non-null column asks for a width, otherwise
            // the row height is returned. For example, with columnWidth 1000 and rowHeight 300,
            // (2, null) gives 1000 and (null, 0) gives 300.
            InitalTableCell(table, columns, rows, 
                (column, row) => {
                    if (column != null) return columnWidth;
                    return rowHeight;
                }, newCellFunc);
        }

        /// <summary>
        /// 表に、セル、行の高さと、列の幅を初期化して設定します。
        /// </summary>
        /// <param name="table">表要素</param>
        /// <param name="columns">列数</param>
        /// <param name="rows">行数</param>
        /// <param name="newRowHeightFunc">新しい行の高さを取得する関数</param>
        /// <param name="newCellFunc">新しいセルを作成する関数</param>
        public static void InitalTableCell(Table2DElement table, int columns, int rows,
            GetWidthOrHeightDelegate newRowHeightFunc, MakeNewCellDelegate newCellFunc)
        {
            // Any existing cells and sizes are discarded, and the table gets an entirely new
            // columns by rows grid.
            Table2DCell[,] newCells = new Table2DCell[columns, rows];

            double[] newRowHeights = new double[rows];
            double[] newColumnWidths = new double[columns];

            for (int i = 0; i < columns; i++)
            {
                // Despite its name, this delegate is called as (column, null) for widths and as
                // (null, row) for heights.
                newColumnWidths[i] = newRowHeightFunc(i, null);
            }
            for (int i = 0; i < rows; i++)
            {
                newRowHeights[i] = newRowHeightFunc(null, i);
            }
            for (int j = 0; j < rows; j++)
            {
                for (int i = 0; i < columns; i++)
                {
                    // The grid is filled row by row, so newCellFunc is called for (0,0), (1,0) and
                    // so on before (0,1).
                    newCells[i, j] = newCellFunc(i, j);
                }
            }

            // All three arrays are built before any is assigned, so if a delegate throws, the
            // table keeps its old contents.
            table.Cells = newCells;
            table.RowHeights = newRowHeights;
            table.ColumnWidths = newColumnWidths;
        }

        private static Table2DCell MakeNewCell(int column, int row)
        {
            return new Table2DCell();
        }


        /// <summary>
        /// Calls in this class pass exactly one non-null argument: the column index when a width is
        /// wanted, or the row index when a height is wanted.
        /// </summary>
        public delegate double GetWidthOrHeightDelegate(int? column, int? row);
        public delegate Table2DCell MakeNewCellDelegate(int column, int row);

        public static void InsertRow(Table2DElement table, int rowPos, int insertRows, double newRowHeight)
        {
            InsertRow(table, rowPos, insertRows, MakeNewCell, newRowHeight);
        }
        public static void InsertRow(Table2DElement table, int rowPos, int insertRows,
            MakeNewCellDelegate newCellFunc, double newRowHeight)
        {
            // The lambda ignores its arguments, so every inserted row gets newRowHeight.
            InsertRow(table, rowPos, insertRows, newCellFunc, (column, row) => newRowHeight);
        }

        /// <summary>
        /// 表の行を挿入します。
        /// </summary>
        /// <param name="table">表</param>
        /// <param name="rowPos">挿入する行</param>
        public static void InsertRow(Table2DElement table, int rowPos, int insertRows,
            MakeNewCellDelegate newCellFunc, GetWidthOrHeightDelegate newRowHeightFunc)
        {
            // Only the delegates are checked; a null table throws NullReferenceException when
            // Cells is read.
            if (newCellFunc == null) throw new ArgumentNullException(nameof(newCellFunc));
            if (newRowHeightFunc == null) throw new ArgumentNullException(nameof(newRowHeightFunc));

            Table2DCell[,] oldCells = table.Cells;
            double[] oldRowHeights = table.RowHeights;
            int columns;
            // A table without cells counts as one column wide, so inserting into an empty table
            // gives a single-column grid.
            if (oldCells == null)
            {
                columns = 1;
            }
            else columns = oldCells.GetLength(0);
            // With no cells, oldRows is 0, and rowPos must be 0 because the copy loops index
            // oldCells.
            int oldRows = oldCells == null ? 0 : oldCells.GetLength(1);

            //新規に用意
            int newRows = oldRows + insertRows;
            // Example: 3 columns by 4 rows, with rowPos 1 and insertRows 2, become 3 by 6. Row 0
            // is copied, rows 1 and 2 are new, and old rows 1 to 3 move to rows 3 to 5.
            Table2DCell[,] newCells = new Table2DCell[columns, newRows];
            double[] newRowHeights = new double[newRows];

            //挿入位置まで
            for (int j = 0; j < rowPos; j++)
            {
                for (int i = 0; i < columns; i++)
                {
                    newCells[i, j] = oldCells[i, j];
                }
                // Heights move with their rows, so RowHeights must hold at least as many entries
                // as the grid has rows.
                newRowHeights[j] = oldRowHeights[j];
            }
            //新規の位置
            for (int j = rowPos; j < rowPos + insertRows; j++)
            {
                // The height delegate receives the final row index j, not an offset within the
                // inserted block.
                newRowHeights[j] = newRowHeightFunc(null, j);
                for (int i = 0; i < columns; i++)
                {
                    newCells[i, j] = newCellFunc(i, j);
                    
                }
            }
            //挿入位置以降
            for (int j = rowPos + insertRows; j < newRows; j++)
            {
                // Each later old row moves down by insertRows; in the example, old row 3 lands at
                // row 5.
                int oldJ = j - insertRows;
                for (int i = 0; i < columns; i++)
                {
                    newCells[i, j] = oldCells[i, oldJ];
                }
                newRowHeights[j] = oldRowHeights[oldJ];
            }
            table.Cells = newCells;
            table.RowHeights = newRowHeights;
            // Only the row heights are rebuilt here. When no widths exist yet, a single width of
            // 1500 is set to match the one column assumed for an empty table.
            if (table.ColumnWidths == null)
            {
                table.ColumnWidths = new double[] { 1500 };
            }
        }

        /// <summary>
        /// 表の行を削除します。
        /// </summary>
        /// <param name="table">表</param>
        /// <param name="startRow">削除開始位置</param>
        /// <param name="removeRows">削除行数</param>
        public static void RemoveRow(Table2DElement table, int startRow, int removeRows)
        {
            Table2DCell[,] cells = table.Cells;
            double[] rowHeights = table.RowHeights;
            // A table missing either cells or heights is left unchanged.
            if (cells == null) return;
            if (rowHeights == null) return;

            int columns = cells.GetLength(0);
            int rows = cells.GetLength(1);

            // Callers must keep startRow + removeRows within the row count, because the source
            // rows are read at j + removeRows.
            int newRows = rows - removeRows;

            // Removing every row clears the column widths too, so a later insert starts again from
            // the empty-table case.
            if (newRows <= 0)
            {
                table.Cells = null;
                table.RowHeights = null;
                table.ColumnWidths = null;
                return;
            }

            Table2DCell[,] newCells = new Table2DCell[columns, newRows];
            double[] newRowHeights = new double[newRows];

            //削除位置まで
            for (int j = 0; j < startRow; j++)
            {
                for (int i = 0; i < columns; i++)
                {
                    newCells[i, j] = cells[i, j];
                }
                newRowHeights[j] = rowHeights[j];
            }
            //削除位置以降
            int newRowPos = startRow;
            // Example: 5 rows, with startRow 1 and removeRows 2, give newRows 3. Row 0 is kept,
            // and new rows 1 and 2 take old rows 3 and 4.
            for (int j = startRow; j < newRows; j++)
            {
                int removedRowPos = j + removeRows;
                for (int i = 0; i < columns; i++)
                {
                    newCells[i, newRowPos] = cells[i, removedRowPos];
                }
                newRowHeights[newRowPos] = rowHeights[removedRowPos];
                newRowPos++;
            }
            // ColumnWidths is kept because removing rows leaves the column count as it was.
            table.Cells = newCells;
            table.RowHeights = newRowHeights;
        }

        /// <summary>
        /// 表の列を挿入します。
        /// </summary>
        /// <param name="table">表</param>
        /// <param name="columnPos">挿入する列</param>
        public static void InsertColumn(Table2DElement table, int columnPos, int insertColumns, double newColumnWidth)
        {
            InsertColumn(table, columnPos, insertColumns, MakeNewCell, newColumnWidth);
        }

        public static void InsertColumn(Table2DElement table, int columnPos, int insertColumns,
            MakeNewCellDelegate newCellFunc, double newColumnWidth)
        {
            InsertColumn(table, columnPos, insertColumns, newCellFunc, (column, row) => newColumnWidth);
        }

        /// <summary>
        /// 表の列を挿入します。
        /// </summary>
        /// <param name="table">表</param>
        /// <param name="columnPos">挿入する列</param>
        /// <param name="newColumnWidthFunc">新しい列の幅を取得する関数</param>
        public static void InsertColumn(Table2DElement table, int columnPos, int insertColumns, 
            MakeNewCellDelegate newCellFunc, GetWidthOrHeightDelegate newColumnWidthFunc)
        {
            if (newCellFunc == null) throw new ArgumentNullException(nameof(newCellFunc));
            if (newColumnWidthFunc == null) throw new ArgumentNullException(nameof(newColumnWidthFunc));

            // Mirrors InsertRow with the axes swapped: columns shift and ColumnWidths is rebuilt,
            // while the row count stays the same.
            Table2DCell[,] oldCells = table.Cells;
            double[] oldColumnWidths = table.ColumnWidths;
            int rows;
            // A table without cells counts as one row high, so the first inserted columns form a
            // single-row grid.
            if (oldCells == null)
            {
                rows = 1;
            }
            else rows = oldCells.GetLength(1);
            // With no cells, columnPos must be 0, because the copy loops index oldCells and
            // oldColumnWidths.
            int oldColumns = oldCells == null ? 0 : oldCells.GetLength(0);

            //新規に用意
            int newColumns = oldColumns + insertColumns;
            Table2DCell[,] newCells = new Table2DCell[newColumns, rows];
            double[] newColumnWidths = new double[newColumns];

            //挿入位置まで
            for (int i = 0; i < columnPos; i++)
            {
                for (int j = 0; j < rows; j++)
                {
                    newCells[i, j] = oldCells[i, j];
                }
                newColumnWidths[i] = oldColumnWidths[i];
            }
            //新規の位置
            for (int i = columnPos; i < columnPos + insertColumns; i++)
            {
                // The width delegate is called as (i, null) with the column's final index.
                newColumnWidths[i] = newColumnWidthFunc(i, null);
                for (int j = 0; j < rows; j++)
                {
                    newCells[i, j] = newCellFunc(i, j);
                }
            }
            //挿入位置以降
            for (int i = columnPos + insertColumns; i < newColumns; i++)
            {
                // Example: 2 columns, with columnPos 1 and insertColumns 3, give 5 columns; old
                // column 1 ends up at column 4.
                int oldI = i - insertColumns;
                for (int j = 0; j < rows; j++)
                {
                    newCells[i, j] = oldCells[oldI, j];
                }
                newColumnWidths[i] = oldColumnWidths[oldI];
            }
            table.Cells = newCells;
            table.ColumnWidths = newColumnWidths;
            // When no heights exist yet, a single height of 500 is set to match the one row
            // assumed for an empty table.
            if (table.RowHeights == null)
            {
                table.RowHeights = new double[] { 500 };
            }
        }


        /// <summary>
        /// 表の列を削除します。
        /// </summary>
        /// <param name="table">表</param>
        /// <param name="startColumn">削除開始位置</param>
        /// <param name="removeColumns">削除列数</param>
        public static void RemoveColumn(Table2DElement table, int startColumn, int removeColumns)
        {
            Table2DCell[,] cells = table.Cells;
            double[] columnWidths = table.ColumnWidths;
            if (cells == null) return;
            if (columnWidths == null) return;

            int columns = cells.GetLength(0);
            int rows = cells.GetLength(1);

            // Callers must keep startColumn + removeColumns within the column count, because the
            // source columns are read at i + removeColumns.
            int newColumns = columns - removeColumns;

            // Removing every column clears the cells, row heights and column widths together.
            if (newColumns <= 0)
            {
                table.Cells = null;
                table.RowHeights = null;
                table.ColumnWidths = null;
                return;
            }

            Table2DCell[,] newCells = new Table2DCell[newColumns, rows];
            double[] newColumnWidths = new double[newColumns];

            //削除位置まで
            for (int i = 0; i < startColumn; i++)
            {
                for (int j = 0; j < rows; j++)
                {
                    newCells[i, j] = cells[i, j];
                }
                newColumnWidths[i] = columnWidths[i];
            }
            //削除位置以降
            int newColumnPos = startColumn;
            // Example: 4 columns, with startColumn 0 and removeColumns 1, give 3 columns taken
            // from old columns 1 to 3.
            for (int i = startColumn; i < newColumns; i++)
            {
                int removedColumnPos = i + removeColumns;
                for (int j = 0; j < rows; j++)
                {
                    newCells[newColumnPos, j] = cells[removedColumnPos, j];
                }
                newColumnWidths[newColumnPos] = columnWidths[removedColumnPos];
                newColumnPos++;
            }
            // RowHeights is kept because removing columns does not change the row count.
            table.Cells = newCells;
            table.ColumnWidths = newColumnWidths;
        }

    }
}
