using System;
using System.Collections.Generic;
using System.Linq;
using CyteNo.TrendX.Math.Geometry;

namespace CyteNo.TrendX.VisualModel.Base3D
{
	public sealed partial class Frustum3DGeometryQueryRange
	{
		private sealed partial class FrustumFace
		{
			/// <summary>
			/// Splits the face by a partition into the part behind it and the part in front of it.
			/// </summary>
			/// <param name="partition">
			/// The 3D geometry query partition.
			/// </param>
			/// <param name="backFace">
			/// The part of the face behind the partition, or null when none lies there.
			/// </param>
			/// <param name="frontFace">
			/// The part of the face in front of the partition, or null when none lies there.
			/// </param>
			/// <param name="edgeVertices">
			/// Receives the points where the face meets the partition; created on the first point.
			/// </param>
			public void Section(GeometryQueryPartition partition, out FrustumFace backFace, out FrustumFace frontFace, ref List<Vector3> edgeVertices)
			{
				Double[] values = vertices.Select(partition.GetValue).ToArray();
				List<Int32> backFaceVertices = new List<Int32>();
				List<Int32> frontFaceVertices = new List<Int32>();
				List<Vector3> onPartition = new List<Vector3>();

				for (Int32 i = 0; i < values.Length; i++)
				{
					if (values[i] < 0.0) backFaceVertices.Add(i);
					else if (values[i] > 0.0) frontFaceVertices.Add(i);
					else onPartition.Add(vertices[i]);
				}

				// A face lying on the partition, or wholly on one side, is kept as it is; its
				// points on the partition still close the cap of each half.
				if (backFaceVertices.Count == 0 || frontFaceVertices.Count == 0)
				{
					backFace = frontFaceVertices.Count == 0 ? this : null;
					frontFace = backFaceVertices.Count == 0 ? this : null;
					AddEdgeVertices(onPartition, ref edgeVertices);
					return;
				}

				onPartition.AddRange(Section(values, backFaceVertices, frontFaceVertices));
				backFace = new FrustumFace(backFaceVertices.Select(i => vertices[i]).Concat(onPartition).ToArray());
				frontFace = new FrustumFace(frontFaceVertices.Select(i => vertices[i]).Concat(onPartition).ToArray());
				AddEdgeVertices(onPartition, ref edgeVertices);
			}

			private static void AddEdgeVertices(List<Vector3> points, ref List<Vector3> edgeVertices)
			{
				if (points.Count == 0)
				{
					return;
				}

				if (edgeVertices == null)
				{
					edgeVertices = new List<Vector3>();
				}

				edgeVertices.AddRange(points);
			}
		}
	}
}
