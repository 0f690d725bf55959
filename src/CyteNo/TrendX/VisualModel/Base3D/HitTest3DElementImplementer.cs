using System.Collections.Generic;
using System.Linq;
using CyteNo.TrendX.Math.Geometry;
using CyteNo.TrendX.Math.Geometry2D;
using CyteNo.TrendX.Math.Geometry3D;

namespace CyteNo.TrendX.VisualModel.Base3D
{
	/// <summary>
	/// Hit-tests a 3D element in a <see cref="View3D"/>: the shapes the element hands to an
	/// <see cref="EnumeratePrimitives3DElementOperation"/> are projected into the view's screen
	/// coordinates, where the parameter's points lie (as <see cref="Camera3D"/> makes them), and
	/// tested there. A point test also hits a face the point lies on, and reports how deep along
	/// the line of sight (0 at the near end of the projection, 1 at the far end) the hit lies.
	/// </summary>
	public static class HitTest3DElementImplementer
	{
		/// <summary>Tests <paramref name="element"/> and records the result on the operation.</summary>
		/// <returns>What the element's answer to the enumeration was; false outside a 3D view.</returns>
		public static bool Operate(HitTestElementOperation operation, OperationElementModifier modifier, Element element)
		{
			var view = operation.View as View3D;
			var parameter = operation.Parameter;
			if (view == null || parameter == null)
				return false;

			var test = new Test(operation, view);
			var isInTest = parameter is RotatedRectInHitTestParameter || parameter is PolygonInHitTestParameter;
			// A containment test holds until a shape lies outside; the others hold once one is hit.
			if (isInTest)
				operation.IsMatched = true;
			else if (!(parameter is PointHitTestParameter))
				operation.IsMatched = false;

			var result = element.Operate(new EnumeratePrimitives3DElementOperation(view, test.Act), modifier);
			if (isInTest && !test.HasPrimitives)
				operation.IsMatched = false;
			return result;
		}

		private sealed class Test
		{
			private readonly HitTestElementOperation operation;
			private readonly View3D view;
			private readonly MatrixPair4 screenMatrix;

			public Test(HitTestElementOperation operation, View3D view)
			{
				this.operation = operation;
				this.view = view;
				this.screenMatrix = view.ScreenMatrix;
			}

			public bool HasPrimitives { get; private set; }

			public void Act(EnumeratePrimitives3DElementOperation enumeration, Matrix4? toWorld, EnumeratedPrimitive3D primitive)
			{
				var points = new List<Vector3>();
				var lines = new List<Line3D>();
				Mesh3D? faces = null;
				bool front = false, back = false;
				if (primitive is PointEnumeratedPrimitive3D point) {
					points.Add(point.Point);
				} else if (primitive is LineEnumeratedPrimitive3D line) {
					lines.Add(line.Line);
				} else if (primitive is LinesEnumeratedPrimitive3D manyLines) {
					if (manyLines.Lines != null)
						lines.AddRange(manyLines.Lines);
				} else if (primitive is MeshEnumeratedPrimitive3D mesh) {
					if (mesh.Mesh.IsEmpty)
						return;
					if (mesh.HasEdge)
						lines.AddRange(mesh.Mesh.Edges);
					if (mesh.HasFrontFace || mesh.HasBackFace) {
						faces = mesh.Mesh;
						front = mesh.HasFrontFace;
						back = mesh.HasBackFace;
					}
					if (!mesh.HasEdge && faces == null)
						return;
				} else {
					return;
				}

				var matrix = toWorld ?? Matrix4.Identity;
				var worldPoints = points.Select(p => Vector3.TransformPoint(p, matrix)).ToList();
				var worldLines = lines.Select(l => Line3D.FromStartEnd(Vector3.TransformPoint(l.Origin, matrix), Vector3.TransformPoint(l.End, matrix))).ToList();
				Mesh3D? worldFaces = null;
				if (faces != null) {
					var transformed = faces.Value.Clone();
					transformed.TransformPoints(matrix);
					worldFaces = transformed;
				}
				this.HasPrimitives = true;

				var parameter = this.operation.Parameter;
				if (parameter is PointHitTestParameter pointParameter)
					this.TestPoint(primitive, pointParameter, worldPoints, worldLines, worldFaces, front, back);
				else if (parameter is RotatedRectInHitTestParameter || parameter is PolygonInHitTestParameter)
					this.TestIn(new Polygon2D(parameter.GetPoints2D()), worldPoints, worldLines, worldFaces);
				else if (parameter is RotatedRectTouchHitTestParameter || parameter is PolygonTouchHitTestParameter)
					this.TestTouch(new Polygon2D(parameter.GetPoints2D()), primitive, worldPoints, worldLines, worldFaces);
				else if (parameter is LineHitTestParameter || parameter is PolylineHitTestParameter)
					this.TestCrossing(parameter.GetPoints2D(), primitive, worldLines, worldFaces);
			}

			private Vector2 ToScreen(Vector3 world)
			{
				world.TransformPoint(this.screenMatrix.WorldToLocal);
				return new Vector2(world.X, world.Y);
			}

			private Line2D ToScreen(Line3D world)
			{
				return Line2D.FromStartEnd(this.ToScreen(world.Origin), this.ToScreen(world.End));
			}

			private IEnumerable<Line2D> ScreenEdges(Mesh3D? worldFaces)
			{
				return worldFaces == null ? Enumerable.Empty<Line2D>() : worldFaces.Value.Edges.Select(this.ToScreen);
			}

			/// <summary>The line of sight through a screen point, from the near end of the projection to the far end.</summary>
			private Line3D GetSight(Vector2 screenPoint)
			{
				var near = new Vector3(screenPoint.X, screenPoint.Y, 0);
				var far = new Vector3(screenPoint.X, screenPoint.Y, -1);
				near.TransformPoint(this.screenMatrix.LocalToWorld);
				far.TransformPoint(this.screenMatrix.LocalToWorld);
				var eye = this.view.GetEyeVector(near);
				if (Vector3.DotProduct(far - near, eye) < 0) {
					var swap = near;
					near = far;
					far = swap;
				}
				return Line3D.FromStartEnd(near, far);
			}

			private void Match(EnumeratedPrimitive3D primitive, double distance, Line3D sight, Vector3 world)
			{
				this.operation.SetMatch(primitive, distance);
				var length = sight.Vector.SquareLength;
				if (length > 0)
					this.operation.SetDepth(Vector3.DotProduct(world - sight.Origin, sight.Vector) / length);
			}

			private void TestPoint(EnumeratedPrimitive3D primitive, PointHitTestParameter parameter, List<Vector3> points, List<Line3D> lines, Mesh3D? faces, bool front, bool back)
			{
				var target = parameter.Point;
				var range = parameter.Range;
				var sight = this.GetSight(target);
				foreach (var point in points) {
					var distance = (this.ToScreen(point) - target).Length;
					if (distance <= range)
						this.Match(primitive, distance, sight, point);
				}
				foreach (var line in lines) {
					var screen = this.ToScreen(line);
					var distance = screen.GetDistance(target);
					if (distance > range)
						continue;
					// The nearest point's place along the screen line, taken on the line in space.
					var length = screen.Vector.SquareLength;
					var t = length > 0 ? Vector2.DotProduct(target - screen.Origin, screen.Vector) / length : 0;
					t = System.Math.Min(1, System.Math.Max(0, t));
					this.Match(primitive, distance, sight, line.Origin + line.Vector * t);
				}
				if (faces != null) {
					var hit = faces.Value.Probe(sight, front, back);
					if (hit != null)
						this.Match(primitive, 0, sight, hit.Value);
				}
			}

			private void TestIn(Polygon2D region, List<Vector3> points, List<Line3D> lines, Mesh3D? faces)
			{
				var corners = points.Concat(lines.SelectMany(l => new[] { l.Origin, l.End }));
				if (faces != null)
					corners = corners.Concat(faces.Value.Points);
				if (corners.Any(p => !region.Contains(this.ToScreen(p))))
					this.operation.IsMatched = false;
			}

			private void TestTouch(Polygon2D region, EnumeratedPrimitive3D primitive, List<Vector3> points, List<Line3D> lines, Mesh3D? faces)
			{
				var regionEdges = region.Edges.ToArray();
				var screenLines = lines.Select(this.ToScreen).Concat(this.ScreenEdges(faces)).ToArray();
				var touches = points.Any(p => region.Contains(this.ToScreen(p)))
					|| screenLines.Any(l => region.Contains(l.Start) || regionEdges.Any(e => e.IntersectsWith(l)))
					|| (faces != null && regionEdges.Length != 0 && this.FacesContain(faces.Value, regionEdges[0].Start));
				if (touches)
					this.operation.SetMatch(primitive, 0);
			}

			private void TestCrossing(Vector2[] points, EnumeratedPrimitive3D primitive, List<Line3D> lines, Mesh3D? faces)
			{
				var segments = new Polyline2D(points).Edges.ToArray();
				var screenLines = lines.Select(this.ToScreen).Concat(this.ScreenEdges(faces));
				if (screenLines.Any(l => segments.Any(s => s.IntersectsWith(l))))
					this.operation.SetMatch(primitive, 0);
			}

			/// <summary>Whether a screen point lies on one of the projected triangles.</summary>
			private bool FacesContain(Mesh3D faces, Vector2 point)
			{
				foreach (var triangle in faces.Triangles) {
					var polygon = new Polygon2D(this.ToScreen(triangle.Point0), this.ToScreen(triangle.Point1), this.ToScreen(triangle.Point2));
					if (polygon.Contains(point))
						return true;
				}
				return false;
			}
		}
	}
}
