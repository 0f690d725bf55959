/*
 * Computes placement data for a tile grid. BuildDigitPattern turns the first decimal digit of a
 * value into a count and an array of integer cells laid out in blocks: main cells, their mirrored
 * partners, a left/right pair, bottom cells and one top cell. ComputeRotatedFrame derives the axes
 * and start point of a grid rotated by an angle about an origin. ComputeVisibleTiles reuses that
 * frame to list the grid points whose columns and rows cover the bounds returned for the inverse
 * frame, optionally passed through an extra transform. The methods share no state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CyteNo.TrendX.Math.Geometry;
using CyteNo.TrendX.Math.Geometry2D;
using static CyteNo.TrendX.VisualModel.Material;

internal static class TileGrid
{
    #region BuildDigitPattern

    /// <summary>
    /// 小数部から目盛の配置パターンを決定する。
    /// </summary>
    /// <param name="value"></param>
    /// <param name="count"></param>
    /// <param name="cells"></param>
    public static void BuildDigitPattern(double value, out int count, out GridCell[] cells)
    {
        // 数値の小数部（小数第一位）
        int decimal_part = (int)Math.Floor(Math.Abs(value) * 10d) % 10;

        // For negative values the digit is replaced by its complement to 10, so -0.3 gives 7,
        // while a zero digit stays 0.
        if (value < 0d)
        {
            decimal_part = (10 - decimal_part) % 10;
        }

        // Indexed by the digit, so digit 0 gives count 1, digit 5 gives 2 and digit 4 gives 5.
        int[] scale_number = new int[] 
        {
            1, 
            10, 5, 10, 5, 
            2, 5, 10, 5, 10
        };

        count = scale_number[decimal_part];

        // 下端の目盛り数
        int bottom_count = count == 1 ? 1 : 2;

        // 配列の総数
        int all_scl = count + (count - 1) + 2 + bottom_count + 1;

        // 折り返し位置の開始
        int offset_top = count;

        // 左右端の開始
        int scl_num = offset_top + count - 1;

        // 下端の開始
        int scl_draw = scl_num + 2;

        // 上端
        int scl_top = scl_draw + bottom_count;

        // 配列数を決定
        cells = new GridCell[all_scl];

        // Every slot is filled by this loop. For 2.5 (digit 5, count 2, bottom_count 2) the 8
        // entries are [0]=(5,5), [1]=(0,15), [2]=(10,15), [3]=(-5,5), [4]=(15,5), [5]=(0,-5),
        // [6]=(10,-5) and [7]=(5,25).
        for (int i = 0; i < count; i++)
        {
            if (i == 0)
            {
                int center = 5;

                cells[0] = new GridCell(center, 5);
                cells[scl_num] = new GridCell(center - 10, 5);
                cells[scl_num + 1] = new GridCell(center + 10, 5);
                cells[scl_top] = new GridCell(center, 5 + 10 * count);

                if (count == 1)
                {
                    cells[scl_draw] = new GridCell(center, -5);
                }
            }
            else
            {
                // スケールの配置
                int pitch = (5 + decimal_part * i) % 10;
                // Pitch stays in 0..9. The mirror moves 10 units to the opposite side, giving
                // 10..14 for pitches below 5 and -5..-1 otherwise.
                int mirror = pitch + (pitch < 5 ? 10 : -10);
                // Rows step by 10 from 5, so the top cell set at i == 0 with row 5 + 10 * count
                // sits one step above the last row.
                int row = 5 + 10 * i;

                cells[i] = new GridCell(pitch, row);
                cells[offset_top + i - 1] = new GridCell(mirror, row);

                // 最後の行は下端にも配置する
                if (i == count - 1)
                {
                    // The last row is repeated at row -5, below the first row. With count 1 this
                    // happens at i == 0 instead, using a single bottom cell.
                    cells[scl_draw] = new GridCell(pitch, -5);
                    cells[scl_draw + 1] = new GridCell(mirror, -5);
                }
            }
        }
    }

    #endregion BuildDigitPattern

    #region ComputeRotatedFrame

    /// <summary>
    /// 回転した座標系の原点と軸を求める。
    /// </summary>
    /// <param name="offset"></param>
    /// <param name="cellSize"></param>
    /// <param name="origin"></param>
    /// <param name="angle"></param>
    /// <param name="start"></param>
    /// <param name="axisX"></param>
    /// <param name="axisY"></param>
    public static void ComputeRotatedFrame(
        Vector2 offset, Vector2 cellSize, Vector2 origin,
        double angle,
        out Vector2 start, out Vector2 axisX,
        out Vector2 axisY)
    {
        Vector2 ofs = offset;
        Vector2 unit = cellSize;

        axisX = Vector2.PolarVector(1d, angle);
        // axisY is axisX turned a quarter turn counterclockwise, (-y, x), so the two axes are
        // perpendicular.
        axisY = new Vector2(-axisX.Y, axisX.X);

        // The start is the origin moved back along both axes by the offset plus half a cell. For
        // example, offset (0,0) and cell (10,4) give origin - 5*axisX - 2*axisY.
        start = origin - axisX * (ofs.X + unit.X / 2d) - axisY * (ofs.Y + unit.Y / 2d);
    }

    #endregion ComputeRotatedFrame

    #region ComputeVisibleTiles

    /// <summary>
    /// 表示領域に入る格子点の座標を生成する。
    /// </summary>
    /// <param name="offset"></param>
    /// <param name="cellSize"></param>
    /// <param name="origin"></param>
    /// <param name="extent"></param>
    /// <param name="angle"></param>
    /// <param name="getBounds"></param>
    /// <param name="transform"></param>
    /// <param name="start"></param>
    /// <param name="positions"></param>
    /// <param name="axisX"></param>
    /// <param name="axisY"></param>
    public static void ComputeVisibleTiles(
        Vector2 offset, Vector2 cellSize, Vector2 origin, Vector2 extent,
        double angle, GetElementBounds2D getBounds, Matrix2D? transform,
        out Vector2 start, out IEnumerable<Vector2> positions,
        out Vector2 axisX, out Vector2 axisY)
    {
        Vector2 ofs = offset;
        Vector2 unit = cellSize;

        ComputeRotatedFrame(ofs, unit, origin, angle, out start, out axisX, out axisY);

        // 表示領域をローカル座標へ戻す
        Matrix2D invert =
            Matrix2D.Translation(-origin)
            * Matrix2D.Rotation(-angle);

        // getBounds receives the matrix that undoes the origin translation and the rotation, so
        // the returned rectangle is expected in the unrotated grid frame.
        Rect2D scl = getBounds(invert);

        // Floor and Ceiling widen the range to whole cells, and both ends are inclusive. Left -12
        // and Right 25 with unit.X 10 give columns -2 to 3. Rows take Bottom as the minimum and
        // Top as the maximum.
        int min_column = (int)Math.Floor(scl.Left / unit.X);
        int max_column = (int)Math.Ceiling(scl.Right / unit.X);

        int min_row = (int)Math.Floor(scl.Bottom / unit.Y);
        int max_row = (int)Math.Ceiling(scl.Top / unit.Y);

        Vector2 cell_origin = start;
        Vector2 step_x = axisX * unit.X;
        Vector2 step_y = axisY * unit.Y;

        // The extra transform is applied after the grid geometry, to the start as a point and to
        // the steps as vectors.
        if (transform.HasValue)
        {
            cell_origin.TransformPoint(transform.Value);
            step_x.TransformVector(transform.Value);
            step_y.TransformVector(transform.Value);
        }

        // 行ごとの格子点座標
        Func<int, IEnumerable<Vector2>> row_cells = row =>
            Enumerable.Range(min_column, max_column - min_column + 1)
                .Select(column => cell_origin + step_x * (double)column + step_y * (double)row);

        // Deferred, so nothing is computed until positions is enumerated. Rows form the outer loop
        // and columns the inner one, and each point is cell_origin + column*step_x + row*step_y.
        positions = Enumerable.Range(min_row, max_row - min_row + 1).SelectMany(row_cells);
    }

    #endregion ComputeVisibleTiles

    /// <summary>
    /// Integer column and row pair that BuildDigitPattern stores.
    /// </summary>
    public struct GridCell
    {
        public int Column;
        public int Row;

        public GridCell(int column, int row)
        {
            Column = column;
            Row = row;
        }
    }
}
