/*
 * Uploads a Lines3D to Direct3D 11 buffers. The constructor immediately builds a vertex buffer of
 * the points converted to Direct3D vectors and an index buffer of the line indices. It exposes
 * both buffers, with their counts, to the rest of the assembly. Dispose(true) releases both
 * buffers and nothing recreates them, so the owning element drops its reference and builds a new
 * resource on its next draw.
 */
using System.Linq;
using Microsoft.WindowsAPICodePack.DirectX.Direct3D11;
using CyteNo.TrendX.Math.Geometry;
using CyteNo.TrendX.Math.Geometry3D;
using CyteNo.TrendX.Graphics.Direct3D;
using CyteNo.TrendX.Graphics.Direct3D11;
using CyteNo.TrendX.VisualModel.Devices.Direct3D11;
using Vector3 = CyteNo.TrendX.Graphics.Direct3D.Vector3;

namespace CyteNo.TrendX.VisualModel.Elements.Standard3D
{
	public sealed class Lines3DElementResourceDirect3D11 : ElementResource
	{
		public Lines3DElementResourceDirect3D11(ElementDrawContextDirect3D11 context, Lines3D lines)
		{
			this.CreateResource(context, lines);
		}

		internal uint VerticesCount
		{
			get;
			private set;
		}

		internal uint IndicesCount
		{
			get;
			private set;
		}
		
		internal VertexBuffer<Vector3> VertexBuffer
		{
			get;
			private set;
		}
		
		internal RawIndexBuffer IndexBuffer
		{
			get;
			private set;
		}
		
		/// <summary>
		/// One vertex per point, and index counts are taken from the source arrays. Indices are
		/// cast to ushort while every point fits in 16 bits, and kept as 32-bit indices beyond that.
		/// </summary>
		private void CreateResource(ElementDrawContextDirect3D11 context, Lines3D lines)
		{
			var d3d11Device = context.D3d11Device;

			// Counts are taken from the array lengths; IndicesCount is the number of index
			// entries.
			this.VerticesCount = (uint)lines.Points.Length;
			this.IndicesCount = (uint)lines.Indices.Length;
			
			var vertices = lines.Points
				.Select(pnt => pnt.ToDirect3D())
				.ToArray();
			var indices = lines.Indices
				.Select(idx => (ushort)idx)
				.ToArray();
			
			this.VertexBuffer = new VertexBuffer<Vector3>(d3d11Device, vertices);
			// With 0x10000 points the indices run from 0 to 65535, the largest values that survive
			// the ushort cast. With 65537 points the 32-bit Indices array is passed directly
			// instead.
			if (lines.Points.Length <= 0x10000)
			{
				this.IndexBuffer = new IndexBuffer<ushort>(d3d11Device, indices);
			}
			else
			{
				this.IndexBuffer = new IndexBuffer<uint>(d3d11Device, lines.Indices);
			}
		}
		
		private void DestroyResource()
		{
			if (this.VertexBuffer != null)
			{
				this.VertexBuffer.Dispose();
				this.VertexBuffer = null;
			}
			
			if (this.IndexBuffer != null)
			{
				this.IndexBuffer.Dispose();
				this.IndexBuffer = null;
			}
		}
		
		/// <summary>
		/// Buffers are released only when disposing is true; a call with false does nothing here.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				this.DestroyResource();
			}
		}
	}
}
