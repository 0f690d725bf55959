using System;
using CyteNo.TrendX.Math.Geometry;
using CyteNo.TrendX.Math.Geometry2D;

namespace CyteNo.TrendX.VisualModel.Base2D
{
	/// <summary>
	/// Enumerates primitives with changed coordinates.
	/// </summary>
	public class EnumerateTransformedPrimitives2DElementOperation
		: EnumeratePrimitives2DElementOperation
	{
		/// <summary>
		/// Creates a new instance of the EnumerateTransformedPrimitives2DElementOperation
		/// class with the specified transformation matrix and the specified
		/// action to perform on the geometries.
		/// </summary>
		public EnumerateTransformedPrimitives2DElementOperation
		(
			View2D view,
			EnumeratePrimitives2DPurpose purpose,
			EnumeratePrimitives2DKind kind,
			Nullable<Matrix2D> matrix,
			EnumerateTransformedPrimitives2DAction action,
			object actionData
		)
			: base(view, purpose, kind, null, null)
		{
			// Route the enumeration through the dispatcher of this operation;
			// the supplied action is called with the transformed primitives.
			base.Action = OnAction;

			// Set private members.
			this.matrix = matrix;
			// Action and ActionData are stored so the caller can read them back; they are passed
			// nothing else by this class.
			this.action = action;
			this.actionData = actionData;
		}

		/// <summary>
		/// Gets the <see cref="Matrix2D"/> transformation matrix of this
		/// <see cref="EnumerateTransformedPrimitives2DElementOperation"/>.
		/// </summary>
		public Nullable<Matrix2D> Matrix
		{
			get { return matrix; }
		}

		/// <summary>
		/// Gets the <see cref="EnumerateTransformedPrimitives2DAction"/> for this
		/// <see cref="EnumerateTransformedPrimitives2DElementOperation"/>.
		/// </summary>
		public EnumerateTransformedPrimitives2DAction Action
		{
			get { return action; }
		}

		/// <summary>
		/// Gets the <see cref="Object"/> action data supplied to the Action when
		/// called.
		/// </summary>
		public object ActionData
		{
			get { return actionData; }
		}

		// Creates a composite matrix given a matrix
		private Nullable<Matrix2D> CompositeMatrix
		(
			Nullable<Matrix2D> m
		)
		{
			// A null argument yields this operation's matrix unchanged, and a null Matrix yields
			// the argument, so the result is null only when both are null and the primitive is
			// then passed through untouched. When both are present the argument's matrix comes
			// first in the product, followed by the matrix of this operation.
			if (m == null)
				return Matrix;
			else if (Matrix == null)
				return m;
			else
				return m.Value * Matrix.Value;
		}

		// Adjusts a point with the transformation matrix listed in this operation.
		private void ApplyMatrix(EnumeratePrimitives2DElementOperation operation, Nullable<Matrix2D> matrix, PointEnumeratedPrimitive2D point)
		{
			Nullable<Matrix2D> m = CompositeMatrix(matrix);

			// The point is transformed in place on the enumerated object before it is handed to
			// the action.
			if (m != null)
				point.Point.TransformPoint(m.Value);

			Action.Invoke(this, point);
		}

		// Adjusts a line with the transformation matrix listed in this operation.
		private void ApplyMatrix(EnumeratePrimitives2DElementOperation operation, Nullable<Matrix2D> matrix, LineEnumeratedPrimitive2D line)
		{
			Nullable<Matrix2D> m = CompositeMatrix(matrix);

			if (m != null)
				line.Line.Transform(m.Value);

			Action.Invoke(this, line);
		}

		// Adjusts an infinite line with the transformation matrix listed in
		// this operation.
		private void ApplyMatrix(EnumeratePrimitives2DElementOperation operation, Nullable<Matrix2D> matrix, InfiniteLineEnumeratedPrimitive2D infiniteLine)
		{
			Nullable<Matrix2D> m = CompositeMatrix(matrix);

			if (m != null)
				infiniteLine.InfiniteLine.Transform(m.Value);

			Action.Invoke(this, infiniteLine);
		}

		// Adjusts a rectangle with the transformation matrix listed in this
		// operation.
		private void ApplyMatrix(EnumeratePrimitives2DElementOperation operation, Nullable<Matrix2D> matrix, RectEnumeratedPrimitive2D rect)
		{
			Nullable<Matrix2D> m = CompositeMatrix(matrix);

			// Without a matrix the original rectangle is passed on as it is. An orthogonal matrix
			// keeps right angles, so the result stays a rectangle but may be rotated. Any other
			// matrix can shear it into a general quadrilateral, so the result becomes a polygon.
			// HasStroke and Area are carried over to the new primitive.
			if (m == null)
				Action.Invoke(this, rect);
			else if (m.Value.IsOrthogonal)
			{
				RotatedRect2D rotatedRect =
					Rect2D.TransformOrthogonally(rect.Rect, m.Value);

				RotatedRectEnumeratedPrimitive2D newRotatedRect =
					new RotatedRectEnumeratedPrimitive2D(rotatedRect, rect.HasStroke, rect.Area);

				Action.Invoke(this, newRotatedRect);
			}
			else
			{
				Polygon2D poly = Rect2D.Transform(rect.Rect, m.Value);

				PolygonEnumeratedPrimitive2D newPoly =
					new PolygonEnumeratedPrimitive2D(poly, rect.HasStroke, rect.Area);

				Action.Invoke(this, newPoly);
			}
		}

		// Adjusts a rotated rectangle with the transformation matrix listed in
		// this operation.
		private void ApplyMatrix(EnumeratePrimitives2DElementOperation operation, Nullable<Matrix2D> matrix, RotatedRectEnumeratedPrimitive2D rect)
		{
			Nullable<Matrix2D> m = CompositeMatrix(matrix);

			// An orthogonal matrix keeps the shape a rotated rectangle, so it is transformed in
			// place and the same object is passed on. A non-orthogonal matrix turns it into a
			// polygon, which copies HasStroke and Area.
			if (m == null)
				Action.Invoke(this, rect);
			else if (m.Value.IsOrthogonal)
			{
				rect.RotatedRect.TransformOrthogonally(m.Value);
				
				Action.Invoke(this, rect);
			}
			else
			{
				Polygon2D poly = RotatedRect2D.Transform(rect.RotatedRect, m.Value);

				PolygonEnumeratedPrimitive2D newPoly =
					new PolygonEnumeratedPrimitive2D(poly, rect.HasStroke, rect.Area);

				Action.Invoke(this, newPoly);
			}
		}

		// Adjusts a circle with the transformation matrix listed in this
		// operation.
		private void ApplyMatrix(EnumeratePrimitives2DElementOperation operation, Nullable<Matrix2D> matrix, CircleEnumeratedPrimitive2D circle)
		{
			Nullable<Matrix2D> m = CompositeMatrix(matrix);

			// A circle stays a circle under an orthogonal matrix and is changed in place. Any
			// other matrix can stretch it unevenly, so the result is replaced by an ellipse that
			// keeps HasStroke and Area.
			if (m == null)
				Action.Invoke(this, circle);
			else if (m.Value.IsOrthogonal)
			{
				circle.Circle.TransformOrthogonally(m.Value);
				
				Action.Invoke(this, circle);
			}
			else
			{
				Ellipse2D ellipse = Circle2D.Transform(circle.Circle, m.Value);

				EllipseEnumeratedPrimitive2D newEllipse =
					new EllipseEnumeratedPrimitive2D(ellipse, circle.HasStroke, circle.Area);

				Action.Invoke(this, newEllipse);
			}
		}

		// Adjusts an axis aligned ellipse with the transformation matrix
		// listed in this operation.
		private void ApplyMatrix(EnumeratePrimitives2DElementOperation operation, Nullable<Matrix2D> matrix, EllipseEnumeratedPrimitive2D ellipse)
		{
			Nullable<Matrix2D> m = CompositeMatrix(matrix);

			// An ellipse can represent any affine image of itself, so both branches keep the same
			// primitive and only the transform call differs.
			if (m == null)
				Action.Invoke(this, ellipse);
			else if (m.Value.IsOrthogonal)
			{
				ellipse.Ellipse.TransformOrthogonally(m.Value);

				Action.Invoke(this, ellipse);
			}
			else
			{
				ellipse.Ellipse.Transform(m.Value);
				
				Action.Invoke(this, ellipse);
			}
		}

		// Adjusts a circular arc with the transformation matrix listed in this
		// operation.
		private void ApplyMatrix(EnumeratePrimitives2DElementOperation operation, Nullable<Matrix2D> matrix, ArcEnumeratedPrimitive2D arc)
		{
			Nullable<Matrix2D> m = CompositeMatrix(matrix);

			// A non-orthogonal matrix turns the circular arc into an elliptical arc. The new
			// primitive is built from the geometry alone, so HasStroke and Area from the source
			// arc are not copied over and keep their defaults.
			if (m == null)
				Action.Invoke(this, arc);
			else if (m.Value.IsOrthogonal)
			{
				arc.Arc.TransformOrthogonally(m.Value);
				
				Action.Invoke(this, arc);
			}
			else
			{
				EllipticalArc2D arc2 = Arc2D.Transform(arc.Arc, m.Value);

				EllipticalArcEnumeratedPrimitive2D newArc =
					new EllipticalArcEnumeratedPrimitive2D(arc2);

				Action.Invoke(this, newArc);
			}
		}

		// Adjusts an elliptical arc with the transformation matrix
		// listed in this operation.
		private void ApplyMatrix(EnumeratePrimitives2DElementOperation operation, Nullable<Matrix2D> matrix, EllipticalArcEnumeratedPrimitive2D ellipticalArc)
		{
			Nullable<Matrix2D> m = CompositeMatrix(matrix);

			if (m == null)
				Action.Invoke(this, ellipticalArc);
			else if (m.Value.IsOrthogonal)
			{
				ellipticalArc.EllipticalArc.TransformOrthogonally(m.Value);

				Action.Invoke(this, ellipticalArc);
			}
			else
			{
				// Like the circular-arc case, this builds a new primitive from the geometry only,
				// so the source HasStroke and Area are not carried into the result.
				EllipticalArc2D arc2 =
					EllipticalArc2D.Transform(ellipticalArc.EllipticalArc, m.Value);

				EllipticalArcEnumeratedPrimitive2D newArc =
					new EllipticalArcEnumeratedPrimitive2D(arc2);

				Action.Invoke(this, newArc);
			}
		}

		// Adjusts a Bezier curve with the transformation matrix listed in
		// this operation.
		private void ApplyMatrix(EnumeratePrimitives2DElementOperation operation, Nullable<Matrix2D> matrix, BezierEnumeratedPrimitive2D bezier)
		{
			Nullable<Matrix2D> m = CompositeMatrix(matrix);

			if (m != null)
				bezier.Bezier.Transform(m.Value);

			Action.Invoke(this, bezier);
		}

		// Adjusts a polyline with the transformation matrix listed in this
		// operation.
		private void ApplyMatrix(EnumeratePrimitives2DElementOperation operation, Nullable<Matrix2D> matrix, PolylineEnumeratedPrimitive2D polyline)
		{
			Nullable<Matrix2D> m = CompositeMatrix(matrix);

			// The static Transform result is assigned back to the property rather than changing
			// the shape in place.
			if (m != null)
				polyline.Polyline = Polyline2D.Transform(polyline.Polyline, m.Value);

			Action.Invoke(this, polyline);
		}

		// Adjusts a poly Bezier curve with the transformation matrix listed in
		// this operation.
		private void ApplyMatrix(EnumeratePrimitives2DElementOperation operation, Nullable<Matrix2D> matrix, PolyBezierEnumeratedPrimitive2D polyBezier)
		{
			Nullable<Matrix2D> m = CompositeMatrix(matrix);

			if (m != null)
				polyBezier.PolyBezier = PolyBezier2D.Transform(polyBezier.PolyBezier, m.Value);

			Action.Invoke(this, polyBezier);
		}

		// Adjusts a poly curve with the transformation matrix listed in this
		// operation.
		private void ApplyMatrix(EnumeratePrimitives2DElementOperation operation, Nullable<Matrix2D> matrix, PolyCurveEnumeratedPrimitive2D polyCurve)
		{
			Nullable<Matrix2D> m = CompositeMatrix(matrix);

			if (m != null)
				polyCurve.PolyCurve = PolyCurve2D.Transform(polyCurve.PolyCurve, m.Value);

			Action.Invoke(this, polyCurve);
		}

		// Adjusts a polygon with the transformation matrix listed in this
		// operation.
		private void ApplyMatrix(EnumeratePrimitives2DElementOperation operation, Nullable<Matrix2D> matrix, PolygonEnumeratedPrimitive2D polygon)
		{
			Nullable<Matrix2D> m = CompositeMatrix(matrix);

			// Both shape-conversion branches above end here as polygons, but they call the action
			// directly and are not routed through this method again.
			if (m != null)
				polygon.Polygon = Polygon2D.Transform(polygon.Polygon, m.Value);

			Action.Invoke(this, polygon);
		}

		// Adjusts a poly Bezier-bounded area with the transformation matrix
		// listed in this operation.
		private void ApplyMatrix(EnumeratePrimitives2DElementOperation operation, Nullable<Matrix2D> matrix, PolyBezierAreaEnumeratedPrimitive2D polyBezierArea)
		{
			Nullable<Matrix2D> m = CompositeMatrix(matrix);

			if (m != null)
				polyBezierArea.PolyBezierArea =
					PolyBezierArea2D.Transform(polyBezierArea.PolyBezierArea, m.Value);

			Action.Invoke(this, polyBezierArea);
		}

		// Adjusts a poly curve-bounded area with the transformation matrix
		// listed in this operation.
		private void ApplyMatrix(EnumeratePrimitives2DElementOperation operation, Nullable<Matrix2D> matrix, PolyCurveAreaEnumeratedPrimitive2D polyCurveArea)
		{
			Nullable<Matrix2D> m = CompositeMatrix(matrix);

			if (m != null)
				polyCurveArea.PolyCurveArea =
					PolyCurveArea2D.Transform(polyCurveArea.PolyCurveArea, m.Value);

			Action.Invoke(this, polyCurveArea);
		}

		// Adjusts any type of shape with the transformation matrix listed in
		// this enumeration.
		private void OnAction(EnumeratePrimitives2DElementOperation operation, Nullable<Matrix2D> matrix, EnumeratedPrimitive2D p)
		{
			// Update the transformed coordinates of the current shape according
			// to the type of the geometry.
			if (p is PointEnumeratedPrimitive2D)
				ApplyMatrix(operation, matrix, (PointEnumeratedPrimitive2D)p);
			else if (p is LineEnumeratedPrimitive2D)
				ApplyMatrix(operation, matrix, (LineEnumeratedPrimitive2D)p);
			else if (p is InfiniteLineEnumeratedPrimitive2D)
				ApplyMatrix(operation, matrix, (InfiniteLineEnumeratedPrimitive2D)p);
			else if (p is RectEnumeratedPrimitive2D)
				ApplyMatrix(operation, matrix, (RectEnumeratedPrimitive2D)p);
			else if (p is RotatedRectEnumeratedPrimitive2D)
				ApplyMatrix(operation, matrix, (RotatedRectEnumeratedPrimitive2D)p);
			else if (p is CircleEnumeratedPrimitive2D)
				ApplyMatrix(operation, matrix, (CircleEnumeratedPrimitive2D)p);
			else if (p is EllipseEnumeratedPrimitive2D)
				ApplyMatrix(operation, matrix, (EllipseEnumeratedPrimitive2D)p);
			else if (p is ArcEnumeratedPrimitive2D)
				ApplyMatrix(operation, matrix, (ArcEnumeratedPrimitive2D)p);
			else if (p is EllipticalArcEnumeratedPrimitive2D)
				ApplyMatrix(operation, matrix, (EllipticalArcEnumeratedPrimitive2D)p);
			else if (p is BezierEnumeratedPrimitive2D)
				ApplyMatrix(operation, matrix, (BezierEnumeratedPrimitive2D)p);
			else if (p is PolylineEnumeratedPrimitive2D)
				ApplyMatrix(operation, matrix, (PolylineEnumeratedPrimitive2D)p);
			else if (p is PolyBezierEnumeratedPrimitive2D)
				ApplyMatrix(operation, matrix, (PolyBezierEnumeratedPrimitive2D)p);
			else if (p is PolyCurveEnumeratedPrimitive2D)
				ApplyMatrix(operation, matrix, (PolyCurveEnumeratedPrimitive2D)p);
			else if (p is PolygonEnumeratedPrimitive2D)
				ApplyMatrix(operation, matrix, (PolygonEnumeratedPrimitive2D)p);
			else if (p is PolyBezierAreaEnumeratedPrimitive2D)
				ApplyMatrix(operation, matrix, (PolyBezierAreaEnumeratedPrimitive2D)p);
			else if (p is PolyCurveAreaEnumeratedPrimitive2D)
				ApplyMatrix(operation, matrix, (PolyCurveAreaEnumeratedPrimitive2D)p);
		}

		/// <summary>
		/// These are fixed at construction, so every primitive in one enumeration is composed with
		/// the same matrix.
		/// </summary>
		private readonly Nullable<Matrix2D> matrix;
		private readonly EnumerateTransformedPrimitives2DAction action;
		private readonly object actionData;
	}
}
