/*
 * Finds where pattern tiles go to cover an element: its bounds in the pattern's rotated frame give
 * tile index ranges, and each index pair maps to a point along the rotated, scaled tile axes.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using CyteNo.TrendX.Math.Geometry;
using CyteNo.TrendX.Math.Geometry2D;

namespace CyteNo.TrendX.VisualModel.Elements.Materials
{
	static class PatternTiling
	{
		static public void ComputeTiling(
			DrawingPattern2DMaterialType.BrushSource pattern, Vector2 patternOrigin, double angle, Vector2 scale, 
			Material.GetElementBounds2D getBounds, Matrix2D? matrix,
			out Vector2 topLeft,
			out IEnumerable<Vector2> bitmapPositions,
			out Vector2 dx,
			out Vector2 dy,
			out Vector2 baseTransformX,
			out Vector2 baseTransformY)
		{
			// Undoes the origin shift and rotation so the bounds below line up with the tile grid.
			var matrixToBitmap = Matrix2D.Translation(-patternOrigin) * Matrix2D.Rotation(-angle);
			var bounds = getBounds(matrixToBitmap);
			var bitmapSize = new Vector2(pattern.FirstOffset.X * scale.X, pattern.FirstOffset.Y * scale.Y);
			// Floor and ceiling round outward to whole tiles; Left -3, Right 5 and width 2 give
			// indices -2 to 3.
			var intX0 = (int)System.Math.Floor(bounds.Left / bitmapSize.X);
			var intX1 = (int)System.Math.Ceiling(bounds.Right / bitmapSize.X);
			var intY0 = (int)System.Math.Floor(bounds.Bottom / bitmapSize.Y);
			var intY1 = (int)System.Math.Ceiling(bounds.Top / bitmapSize.Y);

			baseTransformX = Vector2.PolarVector(1.0, angle);
			baseTransformY = new Vector2(-baseTransformX.Y, baseTransformX.X);
			baseTransformX = baseTransformX * scale.X;
			baseTransformY = baseTransformY * scale.Y;
			// Steps back half a tile plus SecondOffset along each axis.
			topLeft = patternOrigin - baseTransformX * (pattern.SecondOffset.X + pattern.FirstOffset.X / 2.0) - baseTransformY * (pattern.SecondOffset.Y + pattern.FirstOffset.Y / 2.0);
			dx = baseTransformX * pattern.FirstOffset.X;
			dy = baseTransformY * pattern.FirstOffset.Y;

			var origin = topLeft;
			var stepX = dx;
			var stepY = dy;
			if( matrix != null )
			{
				origin.TransformPoint(matrix.Value);
				stepX.TransformVector(matrix.Value);
				stepY.TransformVector(matrix.Value);
			}

			// Deferred query: rows outer, columns inner, both index ranges inclusive, computed
			// only when enumerated.
			bitmapPositions =
				Enumerable.Range(intY0, intY1 - intY0 + 1).SelectMany(
					iy => Enumerable.Range(intX0, intX1 - intX0 + 1).Select(
						ix => origin + stepX * ix + stepY * iy)
				);
		}
	}
}
