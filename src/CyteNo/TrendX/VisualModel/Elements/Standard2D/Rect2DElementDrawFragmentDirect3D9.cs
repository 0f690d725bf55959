/*
 * Draws rectangles with Direct3D 9 by transforming one shared unit-square vertex buffer. The draw
 * fragment builds a matrix that scales the square to the rectangle's size, rotates it when the
 * angle is nonzero, moves it to the origin, and then applies the optional extra matrix. It passes
 * this matrix, the fill and pen colors, and the type resource's buffer and declaration to the
 * common resource's draw routine. The type resource creates and disposes the device buffer and
 * declaration. An obsolete empty subclass keeps the older resource name usable.
 */
using System;
using System.Windows.Media;
using CyteNo.TrendX.VisualModel.Devices.Direct3D9;
using CyteNo.TrendX.Math.Geometry;
using CyteNo.TrendX.Math.Geometry2D;
using Device = global::CyteNo.TrendX.Graphics.Direct3D9.Device;
using VertexBuffer = global::CyteNo.TrendX.Graphics.Direct3D9.VertexBuffer;
using VertexDeclaration = global::CyteNo.TrendX.Graphics.Direct3D9.VertexDeclaration;
using VertexElement = global::CyteNo.TrendX.Graphics.Direct3D9.VertexElement;
using DeclarationType = global::CyteNo.TrendX.Graphics.Direct3D9.DeclarationType;
using DeclarationUsage = global::CyteNo.TrendX.Graphics.Direct3D9.DeclarationUsage;
using Usage = global::CyteNo.TrendX.Graphics.Direct3D9.Usage;
using Pool = global::CyteNo.TrendX.Graphics.Direct3D9.Pool;
using CyteNo.TrendX.Framework;

namespace CyteNo.TrendX.VisualModel.Elements.Standard2D
{
	public sealed class Rect2DElementDrawFragmentDirect3D9
		: ElementDrawFragmentDirect3D9
	{
		private readonly Common2DElementTypeResourceDirect3D9 commonResource;
		private readonly Rect2DElementTypeResourceDirect3D9 typeResource;
		private readonly uint brushArgb;
		private readonly uint penArgb;
		private Matrix4? matrix;
		private Rect2D rect;
		private Double angle;

		public Rect2DElementDrawFragmentDirect3D9(
			Common2DElementTypeResourceDirect3D9 commonResource,
			Rect2DElementTypeResourceDirect3D9 typeResource,
			Color brushColor,
			Color penColor,
			Matrix4? matrix,
			Rect2D rect,
			Double angle
			)
		{
			this.commonResource = commonResource;
			this.typeResource = typeResource;
			this.brushArgb = ColorType.ToArgb(brushColor);
			this.penArgb = ColorType.ToArgb(penColor);
			this.matrix = matrix;
			this.rect = rect;
			this.angle = angle;
		}

		public override void Draw(ElementDrawFragmentContextDirect3D9 context)
		{
			// Regulate is applied to the stored field before Size and Origin are read, so its
			// effect persists across later draws.
			this.rect.Regulate();
			Matrix2D matRect
				= Matrix2D.Scaling(rect.Size);
			// A zero angle skips the rotation product, leaving only scaling and translation.
			if (0 != this.angle)
			{
				matRect *= Matrix2D.Rotation(angle);
			}
			matRect *= Matrix2D.Translation(rect.Origin);
			Matrix4 matAll = (Matrix4)matRect;
			if (this.matrix.HasValue)
			{
				// The caller's matrix is multiplied in last, after the rectangle's own placement.
				matAll *= this.matrix.Value;
			}
			this.commonResource.Setup(context);
			// Both resources are set up before drawing, because the buffer and declaration come
			// from the type resource.
			this.typeResource.Setup(context);
			this.commonResource.DrawVertices(brushArgb, this.penArgb, matAll,
				typeResource.PointBuffer,
				typeResource.VertexDeclaration);
		}
	}


	public class Rect2DElementTypeResourceDirect3D9
		: ElementTypeResourceDirect3D9
	{
		/// <summary>
		/// Corners of the unit square, two floats per vertex: (0,0), (1,0), (1,1), (0,1), then
		/// (0,0) again so the outline returns to its start. That gives five points and ten floats.
		/// </summary>
		private static readonly float[] rectVertices = new float[]
		{
			0, 0,
			1, 0,
			1, 1,
			0, 1,
			0, 0,
		};

		private VertexBuffer pointBuffer;

		private VertexDeclaration vertexDeclaration;

		internal VertexBuffer PointBuffer
		{
			get
			{
				return this.pointBuffer;
			}
		}
		
		internal VertexDeclaration VertexDeclaration
		{
			get
			{
				return this.vertexDeclaration;
			}
		}


		protected override void CreateResource()
		{
			Device device = this.Device;

			// One element only: a Float2 position at stream 0, offset 0, which matches the two
			// floats per vertex in rectVertices.
			VertexElement[] elements = new VertexElement[1];
			elements[0] = new VertexElement(
				0,
				0,
				DeclarationType.Float2,
				DeclarationUsage.Position,
				0);
			VertexElement[] array = elements;

			// The buffer is created write-only in the default pool.
			this.pointBuffer = VertexBuffer.Create(device, rectVertices, Usage.WriteOnly, Pool.Default);
			this.vertexDeclaration = new VertexDeclaration(device, array);
		}

		protected override void DestroyResource()
		{
			// The null checks let DestroyResource run even when creation never happened. Setting
			// each field to null afterwards stops a second call from disposing it again.
			if (null!=this.pointBuffer)
			{
				this.pointBuffer.Dispose();
				this.pointBuffer = null;
			}
			if (null != this.vertexDeclaration)
			{
				this.vertexDeclaration.Dispose();
				this.vertexDeclaration = null;
			}
		}
	}

	/// <summary>
	/// Adds nothing; it inherits all behavior from Rect2DElementTypeResourceDirect3D9 and is hidden
	/// from editor browsing.
	/// </summary>
	[Obsolete("Rect2DElementTypeResourceDirect3D9")]
	[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
	public sealed class Rect2DElementDrawFragmentResourceDirect3D9
		: Rect2DElementTypeResourceDirect3D9
	{
	}
}
