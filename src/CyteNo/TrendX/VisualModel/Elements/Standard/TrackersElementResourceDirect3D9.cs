using System.Collections.Generic;
using CyteNo.TrendX.Graphics.Direct3D;
using CyteNo.TrendX.Graphics.Direct3D9;
using CyteNo.TrendX.VisualModel.Devices.Direct3D9;

namespace CyteNo.TrendX.VisualModel.Elements.Standard
{
	/// <summary>
	/// A <see cref="TrackersElement"/>'s trackers as a Direct3D 9 vertex buffer: each tracker that
	/// the 3D views show and that has an image (<see cref="TrackerImages"/>) is a square of two
	/// triangles, six vertices at its point, each with its corner (-1 or 1 on x and y) and its
	/// image's index, which the shader turns into a square of fixed device size.
	/// </summary>
	public sealed class TrackersElementResourceDirect3D9 : ElementResource
	{
		private static readonly float[] corners = { -1, -1, 1, -1, -1, 1, -1, 1, 1, -1, 1, 1 };

		/// <summary>The size of one vertex: position (x, y, z), then corner x, corner y and image index.</summary>
		internal const uint VertexStride = 6 * sizeof(float);

		/// <summary>Builds the buffer on the context's device.</summary>
		public TrackersElementResourceDirect3D9(ElementDrawContextDirect3D9 context, Tracker[] trackers)
		{
			var vertices = new List<float>();
			foreach (var tracker in trackers) {
				if ((tracker.ViewType & TrackerViewType.Stereo3D) == 0 || (int)tracker.Type >= TrackerImages.ItemCount)
					continue;
				var point = GeometryConverter.ToDirect3D(tracker.Point);
				for (int i = 0; i < corners.Length; i += 2)
					vertices.AddRange(new[] { point.X, point.Y, point.Z, corners[i], corners[i + 1], (float)(int)tracker.Type });
			}
			this.TrianglesCount = (uint)(vertices.Count / 6 / 3);
			if (this.TrianglesCount == 0)
				return;
			var device = context.Device;
			this.VertexBuffer = VertexBuffer.Create(device, vertices.ToArray(), Usage.WriteOnly, Pool.Default);
			this.VertexDeclaration = new VertexDeclaration(device, new VertexElement[] {
				new VertexElement(0, 0, DeclarationType.Float3, DeclarationUsage.Position, 0),
				new VertexElement(0, 3 * sizeof(float), DeclarationType.Float3, DeclarationUsage.TextureCoordinate, 0),
			});
		}

		/// <summary>Gets the number of triangles, two a drawn tracker; 0 when none is drawn.</summary>
		internal uint TrianglesCount { get; private set; }

		/// <summary>Gets the vertices; null when no tracker is drawn.</summary>
		internal VertexBuffer VertexBuffer { get; private set; }

		/// <summary>Gets the vertex declaration; null when no tracker is drawn.</summary>
		internal VertexDeclaration VertexDeclaration { get; private set; }

		/// <summary>Releases the buffer and the declaration.</summary>
		protected override void Dispose(bool disposing)
		{
			if (!disposing)
				return;
			if (this.VertexBuffer != null) {
				this.VertexBuffer.Dispose();
				this.VertexBuffer = null;
			}
			if (this.VertexDeclaration != null) {
				this.VertexDeclaration.Dispose();
				this.VertexDeclaration = null;
			}
		}
	}
}
