using System;
using System.Collections.Generic;
using System.Linq;

using FTVM2 = CyteNo.TrendX.VisualModel.Material;

using CyteNo.TrendX.Math.Geometry;
using CyteNo.TrendX.Math.Geometry2D;

internal static class LineGridBuilder
{
	public static void BuildGridLines(Vector2 origin, Vector2 pitch, double angle, FTVM2.GetElementBounds2D getBounds, Matrix2D? transform, out Vector2 basePoint, out System.Collections.Generic.IEnumerable<Line2D> lines, out Vector2 stepAlong, out Vector2 stepAcross)
	{
		// Shifts the origin to zero and rotates by minus angle, so the bounds come back in
		// grid-aligned coordinates.
		var matrix2D = Matrix2D.Translation(-origin) * Matrix2D.Rotation(-angle);
		var bounds = getBounds(matrix2D);

		// Floor and ceiling widen the index range outward so the outermost lines cover the bounds;
		// for example, Left -2.5 with pitch.X 1 gives first column -3.
		var firstColumn = (int)System.Math.Floor(bounds.Left / pitch.X);
		var lastColumn = (int)System.Math.Ceiling(bounds.Right / pitch.X);
		var firstRow = (int)System.Math.Floor(bounds.Bottom / pitch.Y);
		var lastRow = (int)System.Math.Ceiling(bounds.Top / pitch.Y);


		stepAlong = Vector2.PolarVector(1, angle);
		// stepAcross is stepAlong turned a quarter turn counterclockwise.
		stepAcross = new Vector2(-stepAlong.Y, stepAlong.X);

		stepAlong *= pitch.X;
		stepAcross *= pitch.Y;

		basePoint = origin + stepAlong * firstColumn;

		var basePosition = basePoint;
		var direction = stepAlong * (lastColumn - firstColumn);
		var path = stepAcross;

		if (transform.HasValue)
		{
			basePosition.TransformPoint(transform.Value);
			direction.TransformVector(transform.Value);
			path.TransformVector(transform.Value);
		}

		// Yields one line per row from firstRow to lastRow inclusive, each spanning every column;
		// evaluated lazily.
		lines = Enumerable.Range(firstRow, lastRow - firstRow + 1).Select(index => new Line2D(basePosition + path * index, direction));
	}
}
