/*
 * Draws a filled and outlined polygon whose vertex buffer and declaration come from a per-element
 * resource rather than a shared unit shape. The fragment forwards KeepResources and
 * UnkeepResources to that resource. It draws through the common 2D resource, using only the stored
 * matrix as the element transform.
 */
using System.Collections.Generic;

using CyteNo.TrendX.Math.Geometry;
using CyteNo.TrendX.VisualModel.Devices.Direct3D9;

namespace CyteNo.TrendX.VisualModel.Elements.Standard2D
{
	public sealed class Polygon2DElementDrawFragmentDirect3D9 :
		ElementDrawFragmentDirect3D9
	{
		private readonly Common2DElementTypeResourceDirect3D9 commonResource;

		private readonly Polygon2DElementResourceDirect3D9 resource;

		private readonly uint brushColor;

		private readonly uint penColor;

		private readonly Matrix4? matrix;

		public Polygon2DElementDrawFragmentDirect3D9
		(
			Common2DElementTypeResourceDirect3D9 commonResource,
			Polygon2DElementResourceDirect3D9 resource,
			System.Windows.Media.Color brushColor,
			System.Windows.Media.Color penColor,
			Matrix4? matrix
		)
		{
			this.commonResource = commonResource;

			this.resource = resource;

			this.brushColor = CyteNo.TrendX.Framework.ColorType.ToArgb(brushColor);

			this.penColor = CyteNo.TrendX.Framework.ColorType.ToArgb(penColor);

			this.matrix = matrix;
		}

		/// <summary>
		/// Returns true when there is no resource to hold; otherwise the result is whatever the
		/// resource's Keep returns.
		/// </summary>
		public override bool KeepResources()
		{
			var keep = true;

			if (resource != null)
			{
				keep &= resource.Keep();
			}

			return keep;
		}

		public override void UnkeepResources()
		{
			if (resource != null)
			{
				resource.Unkeep();
			}
		}

		public override void Draw(ElementDrawFragmentContextDirect3D9 context)
		{
			// A missing matrix means the vertices are drawn as stored, with identity as the
			// element transform.
			var matrix = this.matrix != null ? this.matrix.GetValueOrDefault() : Matrix4.Identity;

			// Only the common resource is set up here, because the vertex buffer and declaration
			// come straight from the polygon resource.
			commonResource.Setup(context);

			commonResource.DrawVertices(brushColor, penColor, matrix, resource.PointBuffer, resource.VertexDeclaration);
		}
	}
}
