/*
 * Draws a polyline through Direct3D 9, using a vertex buffer and declaration held by a per-element
 * resource and the draw routine of a shared common-type resource. KeepResources and
 * UnkeepResources pin and release the per-element resource. Draw sets up the common resource and
 * draws the buffer with brush value 0, the pen color as ARGB, and the optional matrix or the
 * identity.
 */
using System;
using System.Collections.Generic;
using System.Windows.Media;
using CyteNo.TrendX.VisualModel.Devices.Direct3D9;
using CyteNo.TrendX.Math.Geometry;
using CyteNo.TrendX.Math.Geometry2D;
using Device = global::CyteNo.TrendX.Graphics.Direct3D9.Device;
using VertexBuffer = global::CyteNo.TrendX.Graphics.Direct3D9.VertexBuffer;
using VertexDeclaration = global::CyteNo.TrendX.Graphics.Direct3D9.VertexDeclaration;
using VertexElement = global::CyteNo.TrendX.Graphics.Direct3D9.VertexElement;
using CyteNo.TrendX.Framework;

namespace CyteNo.TrendX.VisualModel.Elements.Standard2D
{
	public sealed class Polyline2DElementDrawFragmentDirect3D9
		: ElementDrawFragmentDirect3D9
	{
		private readonly Common2DElementTypeResourceDirect3D9 commonResource;
		private readonly Polyline2DElementResourceDirect3D9 resource;
		private readonly uint penArgb;
		private readonly Matrix4? matrix;

		public Polyline2DElementDrawFragmentDirect3D9(
			Common2DElementTypeResourceDirect3D9 commonResource,
			Polyline2DElementResourceDirect3D9 resource,
			Color penColor,
			Matrix4? matrix
			)
		{
			this.commonResource = commonResource;
			this.resource = resource;
			// The color is converted to ARGB once at construction, so Draw does no conversion.
			this.penArgb = ColorType.ToArgb(penColor);
			this.matrix = matrix;
		}

		/// <summary>
		/// Returns true when there is no per-element resource; otherwise it returns whatever that
		/// resource's Keep reports.
		/// </summary>
		public override bool KeepResources()
		{
			Boolean result = true;
			if (null != this.resource)
			{
				result &= this.resource.Keep();
			}
			return result;
		}

		public override void UnkeepResources()
		{
			if (null != this.resource)
			{
				this.resource.Unkeep();
			}
		}

		public override void Draw(ElementDrawFragmentContextDirect3D9 context)
		{
			Matrix4 transform;
			if (this.matrix.HasValue)
			{
				transform = this.matrix.GetValueOrDefault();
			}
			else
			{
				transform = Matrix4.Identity;
			}
			// Setup must run before DrawVertices so the device state is prepared for the draw
			// call.
			commonResource.Setup(context);
			commonResource.DrawVertices(0, penArgb, transform, 
				resource.PointBuffer, 
				resource.VertexDeclaration);
		}
	}
}
