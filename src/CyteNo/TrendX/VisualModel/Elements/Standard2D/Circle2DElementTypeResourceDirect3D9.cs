/*
 * Builds and draws circles on a Direct3D 9 device. The type resource creates one vertex buffer
 * holding a unit circle centred at the origin, plus its position-only vertex declaration, and
 * every circle drawn through it shares that buffer. Each draw fragment stores its colours,
 * optional matrix and circle. At draw time it turns the circle into a scale-and-translate matrix
 * so the shared unit shape lands at the right size and place. It then hands the result to the
 * common 2D resource, which fills and outlines it.
 */
using System;
using System.Linq;

using CyteNo.TrendX.Graphics.Direct3D;
using CyteNo.TrendX.Graphics.Direct3D9;
using CyteNo.TrendX.VisualModel.Devices.Direct3D9;

namespace CyteNo.TrendX.VisualModel.Elements.Standard2D
{
	/// <summary>
	/// Empty sealed subclass that only gives the resource a second name; it is flagged obsolete and
	/// hidden from editor completion.
	/// </summary>
	[Obsolete("Circle2DElementTypeResourceDirect3D9")]
	[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
	public sealed class Circle2DElementDrawFragmentResourceDirect3D9 :
		Circle2DElementTypeResourceDirect3D9
	{
	}

	public class Circle2DElementTypeResourceDirect3D9 :
		ElementTypeResourceDirect3D9
	{
		/// <summary>
		/// Segment count requested from the circle approximation; it is fixed, so every circle uses
		/// the same buffer whatever its radius.
		/// </summary>
		private const uint defaultPointCount = 32;

		private VertexBuffer pointBuffer;

		private VertexDeclaration vertexDeclaration;

		internal VertexBuffer PointBuffer
		{
			get { return pointBuffer; }
		}

		internal VertexDeclaration VertexDeclaration
		{
			get { return vertexDeclaration; }
		}


		protected override void CreateResource()
		{
			var device = Device;

			// Unit radius at the origin, so each circle's size and position come only from the
			// transform built in Draw.
			var circle=new CyteNo.TrendX.Math.Geometry2D.Circle2D(0,0,1);

			var points = circle.GetApproximation(defaultPointCount, true);

			var points2 = points.Select((point) =>
			{
				return GeometryConverter.ToDirect3D(point);
			})
			.ToArray<Vector2>();

			// One Float2 position at offset 0 makes each vertex 8 bytes, the stride DrawVertices
			// assumes.
			VertexElement[] vertexElements = new VertexElement[]
			{
				new VertexElement(0, 0, DeclarationType.Float2, DeclarationUsage.Position, 0)
			};

			pointBuffer = VertexBuffer.Create(device, points2, Usage.WriteOnly, Pool.Default);
			vertexDeclaration = new VertexDeclaration(device, vertexElements);
		}

		protected override void DestroyResource()
		{
			if (pointBuffer != null)
			{
				pointBuffer.Dispose();
				pointBuffer = null;
			}

			if (vertexDeclaration != null)
			{
				vertexDeclaration.Dispose();
				vertexDeclaration = null;
			}
		}
	}

	public sealed class Circle2DElementDrawFragmentDirect3D9 :
		ElementDrawFragmentDirect3D9
	{
		private readonly Common2DElementTypeResourceDirect3D9 commonResource;

		private readonly Circle2DElementTypeResourceDirect3D9 typeResource;

		private readonly uint brushColor;

		private readonly uint penColor;

		private readonly CyteNo.TrendX.Math.Geometry.Matrix4? matrix;

		private readonly CyteNo.TrendX.Math.Geometry2D.Circle2D circle;

		public Circle2DElementDrawFragmentDirect3D9
		(
			Common2DElementTypeResourceDirect3D9 commonResource,
			Circle2DElementTypeResourceDirect3D9 typeResource,
			System.Windows.Media.Color brushColor,
			System.Windows.Media.Color penColor,
			CyteNo.TrendX.Math.Geometry.Matrix4? matrix,
			CyteNo.TrendX.Math.Geometry2D.Circle2D circle
		)
		{
			this.commonResource = commonResource;

			this.typeResource = typeResource;

			// Colours are stored as packed ARGB so DrawVertices can test the alpha byte to decide
			// whether to fill or outline.
			this.brushColor = CyteNo.TrendX.Framework.ColorType.ToArgb(brushColor);

			this.penColor = CyteNo.TrendX.Framework.ColorType.ToArgb(penColor);

			this.matrix = matrix;

			this.circle = circle;
		}

		public override void Draw(ElementDrawFragmentContextDirect3D9 context)
		{
			var radius = CyteNo.TrendX.Math.Geometry.Matrix2D.Scaling(circle.Radius);

			var translation = CyteNo.TrendX.Math.Geometry.Matrix2D.Translation(circle.Center);

			// With row vectors, as Direct3D uses, the unit circle is scaled by the radius and then
			// moved to the centre: for centre (5,3) and radius 2, unit point (1,0) goes to (2,0)
			// and then to (7,3); the optional matrix is applied after that.
			var matrix4 = (CyteNo.TrendX.Math.Geometry.Matrix4)(radius * translation);

			if (matrix != null)
			{
				matrix4 = matrix4 * matrix.Value;
			}

			// Both resources are set up with the current context before DrawVertices reads the
			// common resource's Context and the type resource's buffer.
			commonResource.Setup(context);

			typeResource.Setup(context);

			commonResource.DrawVertices(brushColor, penColor, matrix4, typeResource.PointBuffer, typeResource.VertexDeclaration);
		}
	}
}
