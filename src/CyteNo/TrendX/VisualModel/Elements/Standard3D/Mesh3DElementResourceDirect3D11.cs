/*
 * Uploads one or more 3D meshes to a Direct3D 11 device as one shared vertex buffer and one shared
 * index buffer. CreateResource first drops empty meshes together with their materials. It then
 * records where each remaining mesh's vertices and indices start in the shared buffers, and ORs
 * the meshes' vertex types into one buffer layout. Exactly one of the four CreateVertexBuffer
 * methods is called for that layout, and one of the two CreateIndexBuffer methods is chosen by the
 * total index count. Dispose releases both buffers.
 */
using System.Linq;
using CyteNo.TrendX.VisualModel.Devices.Direct3D11;
using CyteNo.TrendX.Math.Geometry3D;
using CyteNo.TrendX.Graphics.Direct3D;
using CyteNo.TrendX.Graphics.Direct3D11;

namespace CyteNo.TrendX.VisualModel.Elements.Standard3D {
	/// <summary>
	/// Owns the two GPU buffers; they are built in the constructor and held until Dispose(true)
	/// releases them.
	/// </summary>
	public sealed class Mesh3DElementResourceDirect3D11 : ElementResource {
		public Mesh3DElementResourceDirect3D11 (ElementDrawContextDirect3D11 context, Mesh3D[] meshes, Material[] materials)
		{
			CreateResource (context, meshes, materials);
		}
		/// <summary>
		/// Wraps the single mesh and material in one-element arrays, so they follow the same
		/// filtering and layout rules as the array constructor.
		/// </summary>
		public Mesh3DElementResourceDirect3D11 (ElementDrawContextDirect3D11 context, Mesh3D mesh, Material material)
		{
			CreateResource (context, new Mesh3D[1] {mesh}, new Material[1] {material});
		}
		/// <summary>
		/// Holds one entry per non-empty mesh in input order after filtering; entry i pairs with
		/// entry i of the materials as filtered in CreateResource.
		/// </summary>
		internal MeshDescription[] MeshDescriptions {get; private set;}
		/// <summary>
		/// The vertex type of the shared vertex buffer: the union of the meshes' vertex types.
		/// </summary>
		internal int VertexType {get; private set;}
		internal RawVertexBuffer VertexBuffer {get; private set;}
		internal RawIndexBuffer IndexBuffer {get; private set;}
		/// <summary>
		/// Locates one mesh inside the shared buffers: VerticesBase is the number of vertices of
		/// all earlier meshes and IndicesIndex the number of their indices. VertexType is the
		/// mesh's own type, which may have fewer channels than the buffer's.
		/// </summary>
		internal struct MeshDescription {
			public readonly int  VertexType;
			public readonly uint VerticesCount;
			public readonly uint VerticesBase;
			public readonly uint IndicesIndex;
			public readonly uint IndicesCount;

			public MeshDescription (int vertexType, uint verticesCount, uint verticesBase, uint indicesIndex, uint indicesCount)
			{
				VertexType    = vertexType;
				VerticesCount = verticesCount;
				VerticesBase  = verticesBase;
				IndicesIndex  = indicesIndex;
				IndicesCount  = indicesCount;
			}
		}
		/// <summary>
		/// Vertex0 to Vertex3 are the per-vertex layouts for vertex types 0 to 3: position, then
		/// normal when bit 1 is set, then texture coordinate when bit 2 is set. Constructors that
		/// lack a channel fill it with zero, so a mesh without normals or texcoords can share a
		/// buffer with one that has them.
		/// </summary>
		private struct Vertex0
		{
			private readonly Vector3 point;

			public Vertex0 (Math.Geometry.Vector3 point)
			{
				this.point = GeometryConverter.ToDirect3D (point);
			}
		}
		private struct Vertex1
		{
			private readonly Vector3 point;
			private readonly Vector3 normal;

			public Vertex1 (Math.Geometry.Vector3 point)
			{
				this.point = GeometryConverter.ToDirect3D (point);
				this.normal = Vector3.Zero;
			}
			public Vertex1 (Math.Geometry.Vector3 point, Math.Geometry.Vector3 normal)
			{
				this.point  = GeometryConverter.ToDirect3D (point);
				this.normal = GeometryConverter.ToDirect3D (normal);
			}
		}
		private struct Vertex2
		{
			private readonly Vector3 point;
			private readonly Vector2 texCoord;

			public Vertex2 (Math.Geometry.Vector3 point)
			{
				this.point    = GeometryConverter.ToDirect3D (point);
				this.texCoord = Vector2.Zero;
			}
			public Vertex2 (Math.Geometry.Vector3 point, Math.Geometry.Vector2 texCoord)
			{
				this.point    = GeometryConverter.ToDirect3D (point);
				this.texCoord = GeometryConverter.ToDirect3D (texCoord);
			}
		}
		private struct Vertex3
		{
			private readonly Vector3 point;
			private readonly Vector3 normal;
			private readonly Vector2 texCoord;

			public Vertex3 (Math.Geometry.Vector3 point)
			{
				this.point    = GeometryConverter.ToDirect3D (point);
				this.normal   = Vector3.Zero;
				this.texCoord = Vector2.Zero;
			}
			public Vertex3 (Math.Geometry.Vector3 point, Math.Geometry.Vector3 normal)
			{
				this.point    = GeometryConverter.ToDirect3D (point);
				this.normal   = GeometryConverter.ToDirect3D (normal);
				this.texCoord = Vector2.Zero;
			}
			public Vertex3 (Math.Geometry.Vector3 point, Math.Geometry.Vector2 texCoord)
			{
				this.point    = GeometryConverter.ToDirect3D (point);
				this.normal   = Vector3.Zero;
				this.texCoord = GeometryConverter.ToDirect3D (texCoord);
			}
			public Vertex3 (Math.Geometry.Vector3 point, Math.Geometry.Vector3 normal, Math.Geometry.Vector2 texCoord)
			{
				this.point    = GeometryConverter.ToDirect3D (point);
				this.normal   = GeometryConverter.ToDirect3D (normal);
				this.texCoord = GeometryConverter.ToDirect3D (texCoord);
			}
		}
		/// <summary>
		/// Bit 1 means the mesh has normals and bit 2 that it has texture coordinates; a mesh with
		/// both gives 3, one with only texcoords gives 2.
		/// </summary>
		private static int GetVertexType (Mesh3D mesh)
		{
			int type = 0;
			if (mesh.Normals != null) {
				type |= 1;
			}
			if (mesh.TextureCoordinates != null) {
				type |= 2;
			}
			return type;
		}
		/// <summary>
		/// Concatenates all meshes' points in mesh order into an array sized by the precomputed
		/// total, so each mesh starts at the slot recorded as its VerticesBase.
		/// </summary>
		private void CreateVertexBuffer0 (Microsoft.WindowsAPICodePack.DirectX.Direct3D11.D3DDevice device, Mesh3D[] meshes, uint verticesCount)
		{
			var vertices = new Vertex0[verticesCount];

			uint verticesIndex = 0;
			foreach (var mesh in meshes) {
				var count = (uint)mesh.Points.Length;
				for (var index = 0U; index < count; index++) {
					vertices [verticesIndex + index] = new Vertex0 (mesh.Points [index]);
				}
				verticesIndex += count;
			}

			VertexBuffer = new VertexBuffer<Vertex0> (device, vertices);
		}
		private void CreateVertexBuffer1 (Microsoft.WindowsAPICodePack.DirectX.Direct3D11.D3DDevice device, Mesh3D[] meshes, uint verticesCount)
		{
			var vertices = new Vertex1[verticesCount];

			uint verticesIndex = 0;
			foreach (var mesh in meshes) {
				var count = (uint)mesh.Points.Length;
				var type  = GetVertexType (mesh);
				// The buffer type is 1 here, so no mesh has bit 2 and a nonzero mesh type can only
				// be 1, meaning Normals is present.
				if ((type) != 0) {
					for (var index = 0U; index < count; index++) {
						vertices [verticesIndex + index] = new Vertex1 (
							mesh.Points  [index],
							mesh.Normals [index]
						);
					}
				} else {
					for (var index = 0U; index < count; index++) {
						vertices [verticesIndex + index] = new Vertex1 (
							mesh.Points [index]
						);
					}
				}
				verticesIndex += count;
			}

			VertexBuffer = new VertexBuffer<Vertex1> (device, vertices);
		}
		private void CreateVertexBuffer2 (Microsoft.WindowsAPICodePack.DirectX.Direct3D11.D3DDevice device, Mesh3D[] meshes, uint verticesCount)
		{
			var vertices = new Vertex2[verticesCount];

			uint verticesIndex = 0;
			foreach (var mesh in meshes) {
				var count = (uint)mesh.Points.Length;
				var type  = GetVertexType (mesh);
				// The buffer type is 2 here, so a nonzero mesh type can only be 2, meaning
				// TextureCoordinates is present.
				if ((type) != 0) {
					for (var index = 0U; index < count; index++) {
						vertices [verticesIndex + index] = new Vertex2 (
							mesh.Points [index],
							mesh.TextureCoordinates [index]
						);
					}
				} else {
					for (var index = 0U; index < count; index++) {
						vertices [verticesIndex + index] = new Vertex2 (
							mesh.Points [index]
						);
					}
				}
				verticesIndex += count;
			}

			VertexBuffer = new VertexBuffer<Vertex2> (device, vertices);
		}
		private void CreateVertexBuffer3 (Microsoft.WindowsAPICodePack.DirectX.Direct3D11.D3DDevice device, Mesh3D[] meshes, uint verticesCount)
		{
			var vertices = new Vertex3[verticesCount];

			uint verticesIndex = 0;
			foreach (var mesh in meshes) {
				var count = (uint)mesh.Points.Length;
				var type  = GetVertexType (mesh);
				// The default branch handles type 3, a mesh with both normals and texture
				// coordinates.
				switch (type) {
				default:
					for (var index = 0U; index < count; index++) {
						vertices [verticesIndex + index] = new Vertex3 (
							mesh.Points  [index],
							mesh.Normals [index],
							mesh.TextureCoordinates [index]
						);
					}
					break;
				case 0:
					for (var index = 0U; index < count; index++) {
						vertices [verticesIndex + index] = new Vertex3 (
							mesh.Points [index]
						);
					}
					break;
				case 1:
					for (var index = 0U; index < count; index++) {
						vertices [verticesIndex + index] = new Vertex3 (
							mesh.Points  [index],
							mesh.Normals [index]
						);
					}
					break;
				case 2:
					for (var index = 0U; index < count; index++) {
						vertices [verticesIndex + index] = new Vertex3 (
							mesh.Points [index],
							mesh.TextureCoordinates [index]
						);
					}
					break;
				}
				verticesIndex += count;
			}

			VertexBuffer = new VertexBuffer<Vertex3> (device, vertices);
		}
		/// <summary>
		/// Runs when the total index count is at most 0xffff; each index is cast to ushort and is
		/// not offset by VerticesBase, so indices stay relative to their own mesh.
		/// </summary>
		private void CreateIndexBuffer0 (Microsoft.WindowsAPICodePack.DirectX.Direct3D11.D3DDevice device, Mesh3D[] meshes, uint indicesCount)
		{
			var indices = new ushort[indicesCount];

			uint indicesIndex = 0;
			foreach (var mesh in meshes) {
				var count = (uint)mesh.Indices.Length;
				for (var index = 0U; index < count; index++) {
					indices [indicesIndex + index] = (ushort)(mesh.Indices [index]);
				}
				indicesIndex += count;
			}

			IndexBuffer = new IndexBuffer<ushort> (device, indices);
		}
		private void CreateIndexBuffer1 (Microsoft.WindowsAPICodePack.DirectX.Direct3D11.D3DDevice device, Mesh3D[] meshes, uint indicesCount)
		{
			var indices = new uint[indicesCount];

			uint indicesIndex = 0;
			foreach (var mesh in meshes) {
				var count = (uint)mesh.Indices.Length;
				// Copies the mesh's indices unchanged into the slot starting at the running
				// offset, which equals that mesh's IndicesIndex.
				System.Array.Copy (mesh.Indices, 0, indices, indicesIndex, count);
				indicesIndex += count;
			}

			IndexBuffer = new IndexBuffer<uint> (device, indices);
		}
		private void CreateResource (ElementDrawContextDirect3D11 context, Mesh3D[] meshes, Material[] materials)
		{
			var device = context.D3d11Device;

			// remove empty meshes
			materials = materials.Where (
				delegate(Material mtl, int idx) {
					return idx >= meshes.Length || !meshes [idx].IsEmpty;
				}
			).ToArray ();
			meshes = meshes.Where (
				delegate(Mesh3D msh) {
					return !msh.IsEmpty;
				}
			).ToArray ();

			// calculate mesh descriptions
			var msheds = new MeshDescription[meshes.Length];
			var vtype  = 0;
			uint vcount = 0, icount = 0;
			for (var i = 0; i < meshes.Length; i++) {
				var mesh = meshes [i];
				// A mesh with no material at its index gets null, which the next test treats like
				// a material without image keys.
				var mtrl = i < materials.Length ? materials [i] : null;
				// Texture coordinates are kept only when the mesh's material has image keys.
				// Otherwise the mesh counts as untextured and adds no texcoord channel.
				// The vertex buffers are filled from meshes, the filtered copy, so the copy
				// drops them too; the caller's meshes keep theirs.
				if ((mtrl == null) || !mtrl.GetImageKeys ().Any ()) {
					mesh.TextureCoordinates = null;
					meshes [i] = mesh;
				}
				var vt   = GetVertexType (mesh);
				var vc   = (uint)mesh.Points.Length;
				var ic   = (uint)mesh.Indices.Length;
				// Example: a first mesh with 4 points and 6 indices gets base 0 and index 0; a
				// second with 3 points and 3 indices gets base 4 and index 6, leaving vcount 7 and
				// icount 9.
				var hed  = new MeshDescription (vt, vc, vcount, icount, ic);
				msheds [i] = hed;
				// The buffer type is the union of all mesh types, so a mesh with only normals (1)
				// and one with only texcoords (2) give type 3, and both are stored as Vertex3.
				vtype  |= hed.VertexType;
				vcount += hed.VerticesCount;
				icount += hed.IndicesCount;
			}

			MeshDescriptions = msheds;
			VertexType = vtype;

			// create vertices
			switch (vtype) {
			case 0: CreateVertexBuffer0 (device, meshes, vcount); break;
			case 1: CreateVertexBuffer1 (device, meshes, vcount); break;
			case 2: CreateVertexBuffer2 (device, meshes, vcount); break;
			case 3: CreateVertexBuffer3 (device, meshes, vcount); break;
			}

			// create indices
			if (icount <= 0xffff) {
				CreateIndexBuffer0 (device, meshes, icount);
			} else {
				CreateIndexBuffer1 (device, meshes, icount);
			}
		}
		private void DestroyResource ()
		{
			// The null checks and the reset to null make a second call do nothing.
			if (VertexBuffer != null) {
				VertexBuffer.Dispose ();
				VertexBuffer = null;
			}
			if (IndexBuffer != null) {
				IndexBuffer.Dispose ();
				IndexBuffer = null;
			}
		}
		/// <summary>
		/// Buffers are released only on explicit disposal, never on the finalizer path.
		/// </summary>
		protected override void Dispose (bool disposing)
		{
			if (disposing) {
				DestroyResource ();
			}
		}
	}
}
