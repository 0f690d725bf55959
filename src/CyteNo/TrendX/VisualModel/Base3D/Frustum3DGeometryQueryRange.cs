using System;
using System.Collections.Generic;
using System.Linq;
using CyteNo.TrendX.Math.Geometry;
using CyteNo.TrendX.Math.Geometry2D;
using CyteNo.TrendX.Math.Geometry3D;

namespace CyteNo.TrendX.VisualModel.Base3D
{
	/// <summary>
	/// Represents a 3D geometry query range as a frustum.
	/// </summary>
	public sealed partial class Frustum3DGeometryQueryRange : GeometryQueryRange
	{
		/// <summary>
		/// Represents a 3D geometry query frustum face.
		/// </summary>
		private sealed partial class FrustumFace
		{
			/// <summary>
			/// Initializes a new instance of the <see cref="Frustum3DGeometryQueryRange.FrustumFace"/> class.
			/// </summary>
			/// <param name="points">
			/// The face vertices.
			/// </param>
			public FrustumFace(Vector3[] points)
			{
				// The face bounds are the union of its vertices, starting from Empty; an empty
				// point array leaves them Empty.
				bounds = points.Aggregate(GeometryQueryBounds.Empty, (bnd, pnt) => GeometryQueryBounds.Unite(bnd, pnt));

				vertices = points;
			}

			/// <summary>
			/// Computes the two extreme points of the section line of the current frustum face.
			/// </summary>
			/// <param name="values">
			/// The partition values of the face vertices.
			/// </param>
			/// <param name="backFaceVertices">
			/// The indices of the vertices lying behind the partition.
			/// </param>
			/// <param name="frontFaceVertices">
			/// The indices of the vertices lying in front of the partition.
			/// </param>
			/// <returns>
			/// The end points of the section along its longest axis.
			/// </returns>
			private Vector3[] Section(double[] values, List<Int32> backFaceVertices, List<Int32> frontFaceVertices)
			{
				// Minimum trackers start at Double.MaxValue and maximum trackers at
				// Double.MinValue, so the first crossing point replaces all of them. With empty
				// back or front lists the sizes stay hugely negative and the returned points are
				// these sentinels.
				Double maxValue = Double.MinValue;
				Double minValue = Double.MaxValue;

				Vector3 minX = new Vector3(minValue, minValue, minValue);
				Vector3 minY = new Vector3(minValue, minValue, minValue);
				Vector3 minZ = new Vector3(minValue, minValue, minValue);
				Vector3 maxX = new Vector3(maxValue, maxValue, maxValue);
				Vector3 maxY = new Vector3(maxValue, maxValue, maxValue);
				Vector3 maxZ = new Vector3(maxValue, maxValue, maxValue);

				// Every back vertex is paired with every front vertex, not only adjacent ones, so
				// some crossing points may lie inside the face; only the extremes per axis are
				// kept, so those extra points do not change the result.
				foreach (Int32 backIndex in backFaceVertices)
				{
					foreach (Int32 frontIndex in frontFaceVertices)
					{
						Vector3 backVertex = vertices[backIndex];
						Vector3 frontVertex = vertices[frontIndex];

						Double backValue = values[backIndex];
						Double frontValue = values[frontIndex];

						// Linear interpolation of the zero crossing along the back/front vertex
						// pair: with back value -1 and front value 3, the point is 0.75 of the way
						// from back to front. The two values have opposite signs, so the
						// denominator is never zero.
						Vector3 intrVertex = (backVertex * frontValue - frontVertex * backValue) / (frontValue - backValue);

						if (intrVertex.X < minX.X) minX = intrVertex;
						if (intrVertex.Y < minY.Y) minY = intrVertex;
						if (intrVertex.Z < minZ.Z) minZ = intrVertex;

						if (intrVertex.X > maxX.X) maxX = intrVertex;
						if (intrVertex.Y > maxY.Y) maxY = intrVertex;
						if (intrVertex.Z > maxZ.Z) maxZ = intrVertex;
					}
				}

				Double sizeX = maxX.X - minX.X;
				Double sizeY = maxY.Y - minY.Y;
				Double sizeZ = maxZ.Z - minZ.Z;

				// The axis with the largest spread gives the section end points; ties prefer X,
				// then Y.
				if (sizeX >= sizeY && sizeX >= sizeZ)
				{
					return new[] { minX, maxX };
				}

				if (sizeY >= sizeZ)
				{
					return new[] { minY, maxY };
				}

				return new[] { minZ, maxZ };
			}

			public readonly GeometryQueryBounds bounds;
			public readonly Vector3[] vertices;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="Frustum3DGeometryQueryRange"/> class.
		/// </summary>
		/// <param name="faces">
		/// The collection of query range faces;
		/// </param>
		private Frustum3DGeometryQueryRange(IEnumerable<FrustumFace> faces)
		{
			// Materialized once so the enumerable is not enumerated again by the bounds
			// aggregation.
			this.faces = faces.ToArray();

			bounds = this.faces.Aggregate(GeometryQueryBounds.Empty, (bnd, fac) => GeometryQueryBounds.Unite(bnd, fac.bounds));
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="Frustum3DGeometryQueryRange"/> class.
		/// </summary>
		/// <param name="bounds">
		/// The bounding rectangle of the query range in its local space.
		/// </param>
		/// <param name="transform">
		/// The query range local space transformation.
		/// </param>
		public Frustum3DGeometryQueryRange(Rect3D bounds, Matrix4 transform)
		{
			Vector3[] vertices = new Vector3[8];

			// Bits 0, 1 and 2 of the index select the far X, Y and Z side, so vertex 5 is origin
			// plus size X and Z.
			for (Int32 i = 0; i < vertices.Length;)
			{
				Vector3 vertex = bounds.Origin;

				if (i % 2 >= 1) vertex.X += bounds.Size.X;
				if (i % 4 >= 2) vertex.Y += bounds.Size.Y;
				if (i % 8 >= 4) vertex.Z += bounds.Size.Z;

				vertex.TransformPoint(transform);

				vertices[i++] = vertex;
			}

			// Each face lists its four corners in a ring order, so consecutive entries share a box
			// edge.
			Vector3[][] faces =
			{
				new[] { vertices[0], vertices[1], vertices[3], vertices[2] },
				new[] { vertices[4], vertices[6], vertices[7], vertices[5] },
				new[] { vertices[0], vertices[4], vertices[5], vertices[1] },
				new[] { vertices[1], vertices[5], vertices[7], vertices[3] },
				new[] { vertices[3], vertices[7], vertices[6], vertices[2] },
				new[] { vertices[2], vertices[6], vertices[4], vertices[0] }
			};

			this.faces = faces.Select((fac) => new FrustumFace(fac)).ToArray();

			this.bounds = this.faces.Aggregate(GeometryQueryBounds.Empty, (bnd, fac) => GeometryQueryBounds.Unite(bnd, fac.bounds));
		}

		/// <summary>
		/// Creates the frustum 3D geometry query range based on the specified 3D rectangle.
		/// </summary>
		/// <param name="view">
		/// The 3D geometry query view context.
		/// </param>
		/// <param name="bounds">
		/// The world space bounding rectangle.
		/// </param>
		/// <returns>
		/// The 3D geometry query view frustum.
		/// </returns>
		public static Frustum3DGeometryQueryRange CreateFromWorldBounds(View3D view, Rect3D bounds)
		{
			// The world box is taken into screen space, and only its rough screen rectangle is
			// used as the selection.
			Matrix4 localToScreen = view.ScreenMatrix.WorldToLocal;

			Rect3D sectionBounds = bounds.GetTransformedRoughBounds(localToScreen);
			// The box is flattened to screen depth 0 with a depth size of -1, so the pyramid spans
			// depth 0 down to -1 in screen space before it is mapped back to world space.
			sectionBounds.Origin.Z = 0;
			sectionBounds.Size.Z = -1;

			Matrix4 screenToLocal = view.ScreenMatrix.LocalToWorld;

			return new Frustum3DGeometryQueryRange(sectionBounds, screenToLocal);
		}

		/// <summary>
		/// Creates the frustum 3D geometry query range based on the specified 2D rectangle.
		/// </summary>
		/// <param name="view">
		/// The 3D geometry query view context.
		/// </param>
		/// <param name="bounds">
		/// The viewport space bounding rectangle.
		/// </param>
		/// <returns>
		/// The 3D geometry query view frustum.
		/// </returns>
		public static Frustum3DGeometryQueryRange CreateFromViewBounds(View3D view, Rect2D bounds)
		{
			Rect3D sectionBounds = bounds;

			sectionBounds.Origin.Z = 0;
			sectionBounds.Size.Z = -1;

			Matrix4 screenToLocal = view.ScreenMatrix.LocalToWorld;

			return new Frustum3DGeometryQueryRange(sectionBounds, screenToLocal);
		}

		/// <summary>
		/// Creates the frustum 3D geometry query range corresponding to the viewport.
		/// </summary>
		/// <param name="view">
		/// The 3D geometry query view context.
		/// </param>
		/// <returns>
		/// The 3D geometry query view frustum.
		/// </returns>
		public static Frustum3DGeometryQueryRange CreateFromViewport(View3D view)
		{
			Vector2 size = view.ViewportSize;

			Rect3D sectionBounds = Rect2D.FromCenterSize(Vector2.Zero, size);
			sectionBounds.Origin.Z = 0;
			sectionBounds.Size.Z = -1;

			Matrix4 screenToLocal = view.ScreenMatrix.LocalToWorld;

			return new Frustum3DGeometryQueryRange(sectionBounds, screenToLocal);
		}

		/// <summary>
		/// Checks if the specified geometry query bounds match in regards to inversion.
		/// </summary>
		/// <param name="bounds">
		/// The geometry query bounds to check.
		/// </param>
		/// <param name="value">
		/// A value indicating whether the query range should be inverted.
		/// </param>
		/// <returns>
		/// True if the geometry query bounds match; otherwise - false.
		/// </returns>
		protected override Boolean CheckContains(GeometryQueryBounds bounds, Boolean value)
		{
			// Returns true when the range does not fully contain the bounds; with inversion
			// requested it always returns false. Only the overall box bounds are tested, not the
			// faces.
			return value ? false : !this.bounds.Contains(bounds);
		}

		/// <summary>
		/// Checks if the specified geometry query bounds match in regards to inversion.
		/// </summary>
		/// <param name="bounds">
		/// The geometry query bounds to check.
		/// </param>
		/// <param name="value">
		/// A value indicating whether the query range should be inverted.
		/// </param>
		/// <returns>
		/// True if the geometry query bounds match; otherwise - false.
		/// </returns>
		protected override Boolean CheckIntersectsWith(GeometryQueryBounds bounds, Boolean value)
		{
			// Returns true when the bounds lie fully outside the range's box; with inversion
			// requested it always returns false.
			return value ? false : !this.bounds.IntersectsWith(bounds);
		}

		/// <summary>
		/// Splits the current query range according to a 3D geometry query partition.
		/// </summary>
		/// <param name="partition">
		/// The 3D geometry query range partition.
		/// </param>
		/// <param name="back">
		/// The back part of the current query range.
		/// </param>
		/// <param name="front">
		/// The front part of the current query range.
		/// </param>
		protected override void Section(GeometryQueryPartition partition, out GeometryQueryRange back, out GeometryQueryRange front)
		{
			// Lists are created only when a face produces a part, so a side that no face reaches
			// stays null and its output range is null.
			List<FrustumFace> backFaces = null;
			List<FrustumFace> frontFaces = null;
			List<Vector3> edgeVertices = null;

			foreach (FrustumFace face in this.faces)
			{
				FrustumFace backFace;
				FrustumFace frontFace;

				// Each face adds the points where it crosses the partition to edgeVertices, which
				// starts null and is created only on the first crossing.
				face.Section(partition, out backFace, out frontFace, ref edgeVertices);

				if (backFace != null)
				{
					if (backFaces == null)
					{
						backFaces = new List<FrustumFace>(this.faces.Length);
					}

					backFaces.Add(backFace);
				}

				if (frontFace != null)
				{
					if (frontFaces == null)
					{
						frontFaces = new List<FrustumFace>(this.faces.Length);
					}

					frontFaces.Add(frontFace);
				}
			}

			if (edgeVertices != null)
			{
				// The crossing points are shared between adjacent faces, so duplicates are removed
				// before they close each half as a cap face.
				FrustumFace edgeFace = new FrustumFace(edgeVertices.Distinct().ToArray());

				if (backFaces != null)
				{
					backFaces.Add(edgeFace);
				}

				if (frontFaces != null)
				{
					frontFaces.Add(edgeFace);
				}
			}

			// A null output means no part of the range lies on that side of the partition.
			back = backFaces != null ? new Frustum3DGeometryQueryRange(backFaces) : null;
			front = frontFaces != null ? new Frustum3DGeometryQueryRange(frontFaces) : null;
		}

		private readonly GeometryQueryBounds bounds;

		private readonly FrustumFace[] faces;
	}
}
