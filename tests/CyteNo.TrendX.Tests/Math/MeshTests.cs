using System.Linq;
using CyteNo.TrendX.Math.Geometry;
using CyteNo.TrendX.Math.Geometry3D;
using Xunit;

namespace CyteNo.TrendX.Tests.Geometry
{
	public class MeshTests
	{
		private static string Key(Triangle3D triangle)
		{
			// Rotations of the same corners name the same triangle with the same winding.
			var corners = new[] { triangle.Point0, triangle.Point1, triangle.Point2 };
			return Enumerable.Range(0, 3).Select(i => string.Join(";", corners[i], corners[(i + 1) % 3], corners[(i + 2) % 3])).Min();
		}

		[Fact]
		public void StripsKeepEveryTriangleAndItsWinding()
		{
			var box = Mesh3D.FromRect(new Rect3D(0, 0, 0, 1, 2, 3), false);
			var stripped = box.Strip(box.Bounds);
			var expected = box.Triangles.Select(Key).OrderBy(k => k).ToArray();
			var actual = stripped.Triangles.Select(Key).OrderBy(k => k).ToArray();
			Assert.Equal(12, expected.Length);
			Assert.Equal(expected, actual);
			Assert.True(stripped.Indices.Length < box.Indices.Length);
		}

		[Fact]
		public void StripIndicesSkipDegenerateTrianglesAndAlternateWinding()
		{
			var points = Enumerable.Range(0, 5).Select(i => new Vector3(i, i % 2, 0)).ToArray();
			var strip = new StrippedMesh3D(points, null, null, new uint[] { 0, 1, 2, 3, 3, 4 });
			var triangles = strip.TriangleIndices.Select(t => new[] { t.Index0, t.Index1, t.Index2 }).ToArray();
			Assert.Equal(new[] { new uint[] { 0, 1, 2 }, new uint[] { 1, 3, 2 } }, triangles);
		}

		[Fact]
		public void OptimizeMergesDuplicateVerticesAndDropsCollapsedTriangles()
		{
			var points = new[]
			{
				new Vector3(0, 0, 0), new Vector3(1, 0, 0), new Vector3(0, 1, 0),
				new Vector3(1, 0, 0), new Vector3(1, 1, 0), new Vector3(0, 1, 0),
				new Vector3(5, 5, 5),
			};
			var mesh = new Mesh3D(points, null, null, new uint[] { 0, 1, 2, 3, 4, 5, 0, 1, 3 });
			Assert.True(mesh.Optimize());
			Assert.Equal(4, mesh.Points.Length);
			Assert.Equal(6, mesh.Indices.Length);
			Assert.Equal(new Vector3(1, 1, 0), mesh.Points[mesh.Indices[4]]);

			var collapsed = new Mesh3D(new[] { Vector3.Zero, Vector3.Zero, Vector3.Zero }, null, null, new uint[] { 0, 1, 2 });
			Assert.False(collapsed.Optimize());
		}

		[Fact]
		public void MeshTextRoundTrips()
		{
			var box = Mesh3D.FromRect(new Rect3D(0, 0, 0, 1, 2, 0.5), true);
			Mesh3D parsed;
			Assert.True(Mesh3D.TryParse(box.ToString(), out parsed));
			Assert.Equal(box.Points, parsed.Points);
			Assert.Equal(box.Normals, parsed.Normals);
			Assert.Empty(parsed.TextureCoordinates);
			Assert.Equal(box.Indices, parsed.Indices);
			Assert.False(Mesh3D.TryParse("0,0,0 1,1,1 0,1", out parsed));
			Assert.False(Mesh3D.TryParse(null, out parsed));
		}

		[Fact]
		public void ProbeFindsTheNearestFaceOfABox()
		{
			var box = Mesh3D.FromRect(new Rect3D(0, 0, 0, 2, 2, 2), false);
			var ray = new Line3D(new Vector3(1, 1, 10), new Vector3(0, 0, -1));
			var hit = box.Probe(ray, true, true);
			Assert.Equal(new Vector3(1, 1, 2), hit.Value);
			Assert.Null(box.Probe(new Line3D(new Vector3(5, 5, 10), new Vector3(0, 0, -1)), true, true));
			Assert.Equal(8d, box.Probe(ray.Origin, ray.Vector, true).Value, 12);
		}
	}
}
