/*
 * Represents a mesh stored as a single triangle strip, with per-vertex points, optional normals
 * and texture coordinates, and indices into those arrays. TriangleIndices reads triangles from the
 * strip, alternating their winding and dropping any with a repeated index, and Triangles maps them
 * to positions. Bounds unites every point in parallel, and Optimize rebuilds the arrays through
 * MeshData. Unite joins two strips with bridging indices so that the second strip keeps its
 * winding.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.Threading;
using System.Threading.Tasks;
using CyteNo.TrendX.Math.Geometry;
using CyteNo.TrendX.Math.Geometry2D;
using CyteNo.TrendX.Framework;

namespace CyteNo.TrendX.Math.Geometry3D
{
	[System.Serializable()]
	public struct StrippedMesh3D
	{
		public Vector3[]	Points;
		public Vector3[]	Normals;
		public Vector2[]	TextureCoordinates;
		public uint[]		Indices;

		public StrippedMesh3D( Vector3[] points, Vector3[] normals, Vector2[] textureCoordinates, uint[] indices )
		{
			Points				= points;
			Normals				= normals;
			TextureCoordinates	= textureCoordinates;
			Indices				= indices;
		}

		/// <summary>
		/// Normals and texture coordinates are not checked here, so a mesh with points and indices
		/// but no normals is not empty.
		/// </summary>
		public bool IsEmpty
		{
			get
			{
				return	Points==null ||
						Points.Length==0 ||
						Indices==null ||
						Indices.Length==0;
			}
		}

		public Rect3D Bounds
		{
			get
			{
				if ( this.IsEmpty )	return Rect3D.Empty;

				Rect3D			bounds	= Rect3D.Empty;
				// The array is copied to a local because lambdas inside a struct cannot capture
				// this.
				Vector3[]		points	= Points;
				// Each partition of up to 100 vertices grows its own local box, and the lock is
				// taken only to merge each finished box into the shared result.
				SpinLock		gate	= new SpinLock( false );
				OrderablePartitioner<Tuple<int,int>>	partitioner	= Partitioner.Create( 0, Points.Length, 100 );
				Parallel.ForEach(	partitioner,
									() => Rect3D.Empty,
									(range,state,local) =>
									{
										for ( int vertexIndex=range.Item1; vertexIndex<range.Item2; ++vertexIndex )
											local.Unite( points[vertexIndex] );
										return local;
									},
									local =>
									{
										LockUtility.Lock( ref gate, () => bounds.Unite( local ) );
									}	);
				return bounds;
			}
		}

		/// <summary>
		/// On rejection the mesh is left unchanged; otherwise all four arrays of this instance are
		/// replaced.
		/// </summary>
		public bool Optimize( Rect3D bounds )
		{
			MeshData	result	= MeshData.CreateOpen( this.Points, this.Normals, this.TextureCoordinates, this.Indices, bounds );
			if ( !result.IsValid() )
			{
				return false;
			}

			this.Points				= result.Vertices;
			this.Normals			= result.Normals;
			this.TextureCoordinates	= result.TexCoords;
			this.Indices			= result.Indices;

			return true;
		}

		public bool Optimize()
		{
			return Optimize( this.Bounds );
		}

		/// <summary>
		/// インデックス付き三角形列挙子を取得する。
		/// </summary>
		public IEnumerable<IndexedTriangle>	TriangleIndices
		{
			get
			{
				if ( this.IsEmpty )	yield break;

				// Starting at true, the flag is false at even cursors, so triangles at positions 0
				// and 2 keep their order and odd ones swap two indices.
				bool	reversed	= true;
				for ( uint cursor=0; cursor<Indices.Length-2; ++cursor )
				{
					uint	index0	= Indices[cursor];
					uint	index1	= Indices[cursor+1];
					uint	index2	= Indices[cursor+2];
					reversed	= !reversed;

					// Skipped triangles still flip the flag, so the triangles after them keep the
					// same winding.
					if ( index0==index1 || index1==index2 || index2==index0 )	continue;

					yield return	reversed ? new IndexedTriangle(index0,index2,index1) : new IndexedTriangle(index0,index1,index2);
				}
			}
		}

		/// <summary>
		/// 三角形列挙子を取得する。
		/// </summary>
		public IEnumerable<Triangle3D>			Triangles
		{
			get
			{
				StrippedMesh3D	mesh	= this;
				return	this.TriangleIndices
								.Select( triangle => new Triangle3D(mesh.Points[triangle.Index0],mesh.Points[triangle.Index1],mesh.Points[triangle.Index2]) );
			}
		}

		/// <summary>
		/// 二つのメッシュを結合したメッシュを返す。ストリップはつながらないため、不正な面が生成される。
		/// </summary>
		public static StrippedMesh3D	Unite( StrippedMesh3D mesh0, StrippedMesh3D mesh1 )
		{
			if ( mesh0.IsEmpty )	return	mesh1;
			if ( mesh1.IsEmpty )	return	mesh0;

			// Both meshes must agree on which optional arrays exist, so that the joined arrays
			// stay aligned with the points.
			if ( (mesh0.Normals==null)!=(mesh1.Normals==null) )		throw new InvalidOperationException();
			if ( (mesh0.TextureCoordinates==null)!=(mesh1.TextureCoordinates==null) )	throw new InvalidOperationException();

			Vector3[]	points				= mesh0.Points.Concat( mesh1.Points ).ToArray();
			Vector3[]	normals				= mesh0.Normals;
			Vector2[]	textureCoordinates	= mesh0.TextureCoordinates;
			if ( normals!=null )				normals				= normals.Concat( mesh1.Normals ).ToArray();
			if ( textureCoordinates!=null )	textureCoordinates	= textureCoordinates.Concat( mesh1.TextureCoordinates ).ToArray();

			uint	offset	= (uint)mesh0.Points.Length;
			uint[]	indices	= mesh0.Indices;
			var		indices1	= mesh1.Indices.Select( index => offset+index );
			uint	index0	= indices[indices.Length-1];
			uint	index1	= indices1.First();
			// The bridge keeps the second strip at an even position, which preserves its winding.
			// For example, with four indices ending in 3 and five points in the first mesh, a
			// second strip starting at 0 becomes 3, 5 followed by the shifted indices.
			uint[]	newIndices	= indices.Length%2==0 ? new uint[]{ index0, index1 } : new uint[]{ index0, index0, index1 };

			return new StrippedMesh3D( points, normals, textureCoordinates, indices.Concat( newIndices ).Concat( indices1 ).ToArray() );
		}
	}
}
