/*
 * Packs a set of 3D meshes into shared Direct3D 9 resources: one position buffer, optional normal
 * and texture-coordinate buffers, one index buffer, and a vertex declaration that binds these
 * buffers as separate streams. Both constructors call CreateResource. It drops empty meshes
 * together with their materials and records each remaining mesh's vertex and index ranges in a
 * MeshDescription. It then concatenates the mesh data into the buffers. Disposing the object
 * releases every buffer and the declaration through DestroyResource.
 */
using System.Linq;
using CyteNo.TrendX.Framework;
using CyteNo.TrendX.Math.Geometry;
using CyteNo.TrendX.Math.Geometry3D;
using CyteNo.TrendX.Graphics.Direct3D;
using CyteNo.TrendX.Graphics.Direct3D9;
using CyteNo.TrendX.VisualModel.Devices.Direct3D9;
using CyteNo.TrendX.VisualModel.UI;
using CyteNo.TrendX.VisualModel.UI3D;
using Vector2 = CyteNo.TrendX.Graphics.Direct3D.Vector2;
using Vector3 = CyteNo.TrendX.Graphics.Direct3D.Vector3;

namespace CyteNo.TrendX.VisualModel.Elements.Standard3D
{
	public sealed class Mesh3DElementResourceDirect3D9 : ElementResource
	{
		/// <summary>
		/// Locates one mesh inside the shared buffers: VertexType holds its GetVertexType bits, and
		/// the Index/Count pairs give the start and length of its slice in the vertex and index
		/// data.
		/// </summary>
		internal struct MeshDescription
		{
			public readonly int VertexType;
			public readonly uint VerticesIndex;
			public readonly uint VerticesCount;
			public readonly uint IndicesIndex;
			public readonly uint IndicesCount;

			public MeshDescription( int vertexType, uint verticesIndex, uint verticesCount, uint indicesIndex, uint indicesCount )
			{
				this.VertexType = vertexType;
				this.VerticesIndex = verticesIndex;
				this.VerticesCount = verticesCount;
				this.IndicesIndex = indicesIndex;
				this.IndicesCount = indicesCount;
			}
		}
		#region メソッド

		public Mesh3DElementResourceDirect3D9( ElementDrawContextDirect3D9 context, Mesh3D[] meshes, Material[] materials )
		{
			this.CreateResource( context, meshes, materials );
		}

		public Mesh3DElementResourceDirect3D9( ElementDrawContextDirect3D9 context, Mesh3D mesh, Material material )
		{
			this.CreateResource( context, new[] { mesh }, new[] { material } );
		}

		#endregion

		#region プロパティ

		internal MeshDescription[] MeshDescriptions { get; private set; }

		internal VertexBuffer PointBuffer { get; private set; }

		internal VertexBuffer NormalBuffer { get; private set; }

		internal VertexBuffer TextureCoordinateBuffer { get; private set; }

		internal IndexBuffer IndexBuffer { get; private set; }

		internal VertexDeclaration VertexDeclaration { get; private set; }

		#endregion

		/// <summary>
		/// Builds a bit set from the optional data the mesh carries: bit 1 for normals and bit 2
		/// for texture coordinates. A mesh with both yields 3, and one with only points yields 0.
		/// </summary>
		private static int GetVertexType( Mesh3D mesh )
		{
			var vertexType = 0;

			if( mesh.Normals != null )
			{
				vertexType |= 1;
			}

			if( mesh.TextureCoordinates != null )
			{
				vertexType |= 2;
			}

			return vertexType;
		}

		private void CreateResource( ElementDrawContextDirect3D9 context, Mesh3D[] meshes, Material[] materials )
		{
			var device = context.Device;

			// Every buffer created below uses these same usage and pool flags.
			var usage = Usage.WriteOnly;
			var pool = Pool.Default;

			var buffMeshes = meshes.Where( msh => !msh.IsEmpty ).ToArray();
			// Each material is filtered by the mesh at the same position, so the kept materials
			// stay paired with buffMeshes; materials past the end of meshes are all kept.
			var buffMaterials = materials.Where( ( mtl, idx ) => idx >= meshes.Length || !meshes[idx].IsEmpty ).ToArray();
			var buffMeshDescriptions = new MeshDescription[buffMeshes.Length];

			var vertexType = 0;
			uint verticesCount = 0;
			uint indicesCount = 0;
			// Gives each mesh running offsets. For meshes of 4 and 6 points with 6 and 12 indices,
			// the descriptions start at vertices 0 and 4 and at indices 0 and 6, for totals of 10
			// and 18.
			for ( var index = 0; index < buffMeshes.Length; index++ )
			{
				var mesh = buffMeshes[index];
				// Each mesh keeps its own material, the empty meshes' materials being dropped beside
				// them. A missing or null material counts as untextured.
				var material = index < buffMaterials.Length ? buffMaterials[index] : null;

				if( ( material == null ) || ( !material.GetImageKeys().Any() ) )
				{
					// Mesh3D is a struct, so this clears only the local copy: the mesh's description
					// gets no texture coordinates, while the caller's meshes and buffMeshes keep theirs.
					mesh.TextureCoordinates = null;
				}

				int vt = GetVertexType( mesh );
				uint vc = (uint) mesh.Points.Length;
				uint ic = (uint) mesh.Indices.Length;
				var description = new MeshDescription( vt, verticesCount, vc, indicesCount, ic );
				buffMeshDescriptions[index] = description;
				// The union of all meshes' bits decides which streams the whole resource gets.
				vertexType |= description.VertexType;
				verticesCount += description.VerticesCount;
				indicesCount += description.IndicesCount;
			}

			this.MeshDescriptions = buffMeshDescriptions;

			var points = new Vector3[verticesCount];
			var normals = ( ( vertexType & 1 ) != 0 ) ? new Vector3[verticesCount] : null;
			var textureCoordinates = ( ( vertexType & 2 ) != 0 ) ? new Vector2[verticesCount] : null;

			uint offsetVertices = 0;
			foreach ( var mesh in buffMeshes )
			{
				var m = (uint) mesh.Points.Length;
				for( uint k = 0; k < m; k++ )
				{
					points[offsetVertices + k] = GeometryConverter.ToDirect3D( mesh.Points[k] );
				}

				// Once any mesh has normals, the normal array spans all vertices. Meshes without
				// normals leave their slots at the element type's default value, and the
				// texture-coordinate array below works the same way.
				if( normals != null )
				{
					if( mesh.Normals != null )
					{
						for( uint k = 0; k < m; k++ )
						{
							normals[offsetVertices + k] = GeometryConverter.ToDirect3D( mesh.Normals[k] );
						}
					}
				}

				if( textureCoordinates != null )
				{
					if( mesh.TextureCoordinates != null )
					{
						for( uint k = 0; k < m; k++ )
						{
							textureCoordinates[offsetVertices + k] = GeometryConverter.ToDirect3D( mesh.TextureCoordinates[k] );
						}
					}
				}

				// Advancing by this mesh's point count keeps the write position equal to the
				// VerticesIndex recorded for the next mesh.
				offsetVertices += m;
			}

			this.PointBuffer = VertexBuffer.Create( device, points, usage, pool );

			if( normals != null )
			{
				this.NormalBuffer = VertexBuffer.Create( device, normals, usage, pool );
			}

			if( textureCoordinates != null )
			{
				this.TextureCoordinateBuffer = VertexBuffer.Create( device, textureCoordinates, usage, pool );
			}

			var indices = new uint[indicesCount];
			uint offsetIndices = 0;
			// Indices are copied unchanged and are not shifted by the mesh's vertex offset; the
			// VerticesIndex in each mesh's description records that offset.
			foreach ( var mesh in buffMeshes )
			{
				var n = (uint) mesh.Indices.Length;
				for( uint k = 0; k < n; k++ )
				{
					indices[offsetIndices + k] = mesh.Indices[k];
				}

				offsetIndices += n;
			}

			this.IndexBuffer = IndexBuffer.Create( device, indices, usage, pool );

			// Position is always present, and one more element is counted for each optional stream
			// bit that is set.
			int vertexDescriptionCount = 1;
			if( ( vertexType & 1 ) != 0 ) { vertexDescriptionCount++; }
			if( ( vertexType & 2 ) != 0 ) { vertexDescriptionCount++; }

			var vertexDescriptions = new VertexElement[vertexDescriptionCount];
			{
				int k = 0;
				// Each element reads from its own stream at offset 0: position on stream 0, normal
				// on stream 1 and texture coordinates on stream 2. The stream numbers stay fixed,
				// so a resource with only texture coordinates declares streams 0 and 2.
				vertexDescriptions[k++] = new VertexElement( 0, 0, DeclarationType.Float3, DeclarationUsage.Position, 0 );
				if( ( vertexType & 1 ) != 0 ) { vertexDescriptions[k++] = new VertexElement( 1, 0, DeclarationType.Float3, DeclarationUsage.Normal, 0 ); }
				if( ( vertexType & 2 ) != 0 ) { vertexDescriptions[k++] = new VertexElement( 2, 0, DeclarationType.Float2, DeclarationUsage.TextureCoordinate, 0 ); }
			}

			this.VertexDeclaration = new VertexDeclaration( device, vertexDescriptions );
		}

		/// <summary>
		/// Releases each GPU object that exists and sets its property to null, so a second call
		/// does nothing.
		/// </summary>
		private void DestroyResource()
		{
			if( this.PointBuffer != null )
			{
				this.PointBuffer.Dispose();
				this.PointBuffer = null;
			}

			if( this.NormalBuffer != null )
			{
				this.NormalBuffer.Dispose();
				this.NormalBuffer = null;
			}

			if( this.TextureCoordinateBuffer != null )
			{
				this.TextureCoordinateBuffer.Dispose();
				this.TextureCoordinateBuffer = null;
			}

			if( this.IndexBuffer != null )
			{
				this.IndexBuffer.Dispose();
				this.IndexBuffer = null;
			}

			if( this.VertexDeclaration != null )
			{
				this.VertexDeclaration.Dispose();
				this.VertexDeclaration = null;
			}
		}

		/// <summary>
		/// GPU objects are released only when disposing is true; a call with false leaves them
		/// untouched.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				this.DestroyResource();
			}
		}
	}

}
