/*
 * Builds and draws straight line segments on Direct3D 9. The type resource holds a shared
 * two-vertex buffer for the unit segment from (0,0) to (1,0), along with its vertex declaration.
 * Each draw fragment keeps a pen colour, an optional matrix and a line. At draw time it builds a
 * scale, rotate and translate matrix that maps the unit segment onto the line. It then has the
 * common 2D resource draw that segment as an outline only.
 */
using System;

using CyteNo.TrendX.Graphics.Direct3D;
using CyteNo.TrendX.Graphics.Direct3D9;
using CyteNo.TrendX.Math.Geometry2D;
using CyteNo.TrendX.VisualModel.Devices.Direct3D9;

namespace CyteNo.TrendX.VisualModel.Elements.Standard2D
{
	/// <summary>
	/// Empty sealed subclass that only gives the resource a second name; it is flagged obsolete and
	/// hidden from editor completion.
	/// </summary>
	[Obsolete("Line2DElementTypeResourceDirect3D9")]
	[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
	public sealed class Line2DElementDrawFragmentResourceDirect3D9 :
		Line2DElementTypeResourceDirect3D9
	{
	}

	public class Line2DElementTypeResourceDirect3D9 :
		ElementTypeResourceDirect3D9
	{
		/// <summary>
		/// Two Float2 points take 16 bytes, so DrawVertices counts 2 vertices from the 8-byte
		/// stride.
		/// </summary>
		private static readonly float[] linePoints=new float[]
		{
			0, 0,
			1, 0,
		};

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

			// Position-only layout matching the two floats per vertex above.
			VertexElement[] elements = new VertexElement[]
			{
				new VertexElement(0, 0, DeclarationType.Float2, DeclarationUsage.Position, 0)
			};

			pointBuffer = VertexBuffer.Create(device, linePoints, Usage.WriteOnly, Pool.Default);
			vertexDeclaration = new VertexDeclaration(device, elements);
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

	public sealed class Line2DElementDrawFragmentDirect3D9 :
		ElementDrawFragmentDirect3D9
	{
		private readonly Common2DElementTypeResourceDirect3D9 commonResource;

		private readonly Line2DElementTypeResourceDirect3D9 typeResource;

		private readonly uint penColor;

		private readonly CyteNo.TrendX.Math.Geometry.Matrix4? matrix;

		private readonly Line2D line;

		public Line2DElementDrawFragmentDirect3D9
		(
			Common2DElementTypeResourceDirect3D9 commonResource,
			Line2DElementTypeResourceDirect3D9 typeResource,
			System.Windows.Media.Color penColor,
			CyteNo.TrendX.Math.Geometry.Matrix4? matrix,
			Line2D line
		)
		{
			this.commonResource = commonResource;

			this.typeResource = typeResource;

			this.penColor = CyteNo.TrendX.Framework.ColorType.ToArgb(penColor);

			this.matrix = matrix;

			this.line = line;
		}

		public override void Draw(ElementDrawFragmentContextDirect3D9 context)
		{
			var scaling = CyteNo.TrendX.Math.Geometry.Matrix2D.Scaling(line.Vector.Length, 1);

			var rotation = CyteNo.TrendX.Math.Geometry.Matrix2D.Rotation(line.Vector.Angle);

			var translation = CyteNo.TrendX.Math.Geometry.Matrix2D.Translation(line.Origin);

			// With row vectors the unit segment is stretched along x to the line's length, rotated
			// to its angle, then moved to its origin: origin (1,1) with vector (0,2) gives length
			// 2 and a quarter turn, so (1,0) goes to (2,0), then (0,2), then (1,3); the optional
			// matrix follows.
			var matrix4 = (CyteNo.TrendX.Math.Geometry.Matrix4)(scaling * rotation * translation);

			if (matrix != null)
			{
				matrix4 = matrix4 * matrix.Value;
			}

			commonResource.Setup(context);

			typeResource.Setup(context);

			// Brush colour 0 has a zero alpha byte, so DrawVertices skips the triangle fan and
			// draws only the one-segment line strip.
			commonResource.DrawVertices(0, penColor, matrix4, typeResource.PointBuffer, typeResource.VertexDeclaration);
		}
	}
}
