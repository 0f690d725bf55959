using System.Collections.Generic;
using System.Linq;
using CyteNo.TrendX.Math.Geometry;
using CyteNo.TrendX.Math.Geometry3D;

/// <summary>
/// The node tree of an animated model as the ArenaX 3D exporter writes it.
/// </summary>
internal static class MeshGraph
{
	/// <summary>
	/// A node: its transform (relative to its parent), the meshes it holds in its own coordinates with
	/// their materials, and its children. <see cref="MaterialName"/> is the node's id, by which the
	/// animations' motions name their target.
	/// </summary>
	public sealed class MeshNode
	{
		public MeshNode(string materialName, Matrix4 transform, FaceSet[] faces, ExportItem[] materials, MeshNode[] children)
		{
			this.MaterialName = materialName;
			this.Transform = transform;
			this.Faces = faces;
			this.Materials = materials;
			this.Children = children;
			this.Positions = faces.SelectMany(face => face.Mesh.Points ?? new Vector3[0]).ToArray();
			this.Normals = faces.SelectMany(face => face.Mesh.Normals ?? new Vector3[0]).ToArray();
		}

		public string MaterialName { get; private set; }

		public Matrix4 Transform { get; private set; }

		/// <summary>The meshes, each with the material of the same index in <see cref="Materials"/>.</summary>
		public FaceSet[] Faces { get; private set; }

		public ExportItem[] Materials { get; private set; }

		/// <summary>The points of the node's meshes, one after another.</summary>
		public Vector3[] Positions { get; private set; }

		/// <summary>The normals of the node's meshes, one after another.</summary>
		public Vector3[] Normals { get; private set; }

		/// <summary>The children; null for a leaf.</summary>
		public MeshNode[] Children { get; private set; }

		/// <summary>The node and its descendants level by level (each before its children, siblings adjacent), as the
		/// exporter lists the nodes of a model.</summary>
		public IEnumerable<MeshNode> Descendants()
		{
			var nodes = new List<MeshNode> { this };
			for (int index = 0; index < nodes.Count; index++) {
				if (nodes[index].Children != null)
					nodes.AddRange(nodes[index].Children);
			}
			return nodes;
		}
	}
}
