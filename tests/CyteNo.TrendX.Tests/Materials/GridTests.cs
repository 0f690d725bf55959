using System.Linq;
using CyteNo.TrendX.Math.Geometry;
using CyteNo.TrendX.Math.Geometry2D;
using Xunit;

namespace CyteNo.TrendX.Tests.Materials
{
	/// <summary>
	/// The grids that 035 lays over an element's bounds: the line grid of a lines material (one line per
	/// pitch across, each as long as the bounds along) and the tile grid of a symbol material.
	/// </summary>
	public class GridTests
	{
		static Rect2D Bounds(Rect2D rect, Matrix2D? matrix)
		{
			return matrix.HasValue ? rect.GetTransformedBounds(matrix.Value) : rect;
		}

		[Fact]
		public void LineGridCoversTheBoundsWithALinePerPitchWholeColumnsLong()
		{
			var rect = new Rect2D(-2.5, -1, 5, 3);
			Vector2 basePoint, along, across;
			System.Collections.Generic.IEnumerable<Line2D> lines;
			LineGridBuilder.BuildGridLines(Vector2.Zero, new Vector2(1, 1), 0, matrix => Bounds(rect, matrix), null,
				out basePoint, out lines, out along, out across);

			var all = lines.ToArray();
			// Rows -1 to 2 (both ends rounded outward), each from column -3 to column 3.
			Assert.Equal(new[] { -1.0, 0.0, 1.0, 2.0 }, all.Select(line => line.Origin.Y).ToArray());
			Assert.All(all, line => Assert.Equal(-3.0, line.Origin.X, 9));
			Assert.All(all, line => Assert.Equal(new Vector2(6, 0), line.Vector));
			Assert.Equal(new Vector2(-3, 0), basePoint);
		}

		[Fact]
		public void LineGridTurnsWithItsAngleAndMovesWithTheTransform()
		{
			var rect = new Rect2D(0, 0, 2, 2);
			Vector2 basePoint, along, across;
			System.Collections.Generic.IEnumerable<Line2D> lines;
			// Lines running up (90 degrees) through the origin, two units apart, then moved by (10, 0).
			LineGridBuilder.BuildGridLines(Vector2.Zero, new Vector2(1, 2), System.Math.PI / 2, matrix => Bounds(rect, matrix),
				Matrix2D.Translation(10, 0), out basePoint, out lines, out along, out across);

			var all = lines.ToArray();
			// Across the lines is -x after the turn: rows -1 and 0 give x = 2 and 0, moved to 12 and 10.
			Assert.Equal(new[] { 12.0, 10.0 }, all.Select(line => System.Math.Round(line.Origin.X, 9)).ToArray());
			Assert.All(all, line => Assert.Equal(0.0, line.Vector.X, 9));
			Assert.All(all, line => Assert.Equal(2.0, line.Vector.Y, 9));
		}

		[Fact]
		public void TileGridRowsFollowTheFirstDecimalOfTheShift()
		{
			int count;
			TileGrid.GridCell[] cells;

			// No shift: one cell with its copies left, right, above and below.
			TileGrid.BuildDigitPattern(0.0, out count, out cells);
			Assert.Equal(1, count);
			Assert.Equal(new[] { (5, 5), (-5, 5), (15, 5), (5, -5), (5, 15) }, cells.Select(cell => (cell.Column, cell.Row)).ToArray());

			// A shift of .5 gives two rows, the second shifted half a cell (to the cell edge, mirrored to the other edge).
			TileGrid.BuildDigitPattern(2.5, out count, out cells);
			Assert.Equal(2, count);
			Assert.Equal((0, 15), (cells[1].Column, cells[1].Row));
			Assert.Equal((10, 15), (cells[2].Column, cells[2].Row));
			Assert.Contains(cells, cell => cell.Column == 0 && cell.Row == -5);

			// A negative shift counts the digit downward: -2.3 behaves as .7 (ten rows), -2.0 as no shift.
			TileGrid.BuildDigitPattern(-2.3, out count, out cells);
			Assert.Equal(10, count);
			Assert.Equal(2, cells[1].Column);
			TileGrid.BuildDigitPattern(-2.0, out count, out cells);
			Assert.Equal(1, count);
		}

		[Fact]
		public void VisibleTilesCoverTheBoundsAroundTheOriginCell()
		{
			var rect = new Rect2D(0, 0, 4, 2);
			Vector2 start, axisX, axisY;
			System.Collections.Generic.IEnumerable<Vector2> positions;
			// Cells of 2 x 1 whose centre is the origin (1, 0.5).
			TileGrid.ComputeVisibleTiles(Vector2.Zero, new Vector2(2, 1), new Vector2(1, 0.5), Vector2.Zero, 0,
				matrix => Bounds(rect, matrix), null, out start, out positions, out axisX, out axisY);

			Assert.Equal(new Vector2(0, 0), start);
			var all = positions.ToArray();
			// Columns -1..2 and rows -1..2 around the origin: every cell that the bounds touch, and one more at each edge.
			Assert.Equal(16, all.Length);
			Assert.Contains(new Vector2(-2, -1), all);
			Assert.Contains(new Vector2(4, 2), all);
		}
	}
}
