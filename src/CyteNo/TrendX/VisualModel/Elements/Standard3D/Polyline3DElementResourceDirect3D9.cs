/*
 * Builds the Direct3D 9 objects for drawing a polyline. The polyline's points are converted to
 * Direct3D vectors and stored in a write-only vertex buffer in the default pool. The point count
 * and a position-only vertex declaration are kept alongside the buffer. Dispose(true) releases the
 * buffer and the declaration.
 */
using System.Linq;
using CyteNo.TrendX.VisualModel.Devices.Direct3D9;
using CyteNo.TrendX.Math.Geometry3D;
using CyteNo.TrendX.Math.Geometry2D;
using CyteNo.TrendX.Math.Geometry;
using CyteNo.TrendX.Graphics.Direct3D;
using CyteNo.TrendX.Graphics.Direct3D9;

namespace CyteNo.TrendX.VisualModel.Elements.Standard3D {
	public sealed class Polyline3DElementResourceDirect3D9 : ElementResource {
		public Polyline3DElementResourceDirect3D9 (ElementDrawContextDirect3D9 context, Polyline3D polyline)
		{
			CreateResource (context, polyline);
		}
		internal uint PointsCount {get; private set;}
		internal VertexBuffer PointBuffer {get; private set;}
		internal VertexDeclaration VertexDeclaration {get; private set;}
		private void CreateResource (ElementDrawContextDirect3D9 context, Polyline3D polyline)
		{
			var device = context.Device;

			// create point buffer
			PointsCount = (uint)polyline.Points.Length;
			var points = polyline.Points.Select (
				delegate(Math.Geometry.Vector3 point) {
					return GeometryConverter.ToDirect3D (point);
				}
			).ToArray ();
			// One element describes each vertex: a three-float position in stream 0 at offset 0,
			// matching the converted Vector3 points with nothing else per vertex.
			var decl   = new VertexElement[] {
				new VertexElement (0, 0, DeclarationType.Float3, DeclarationUsage.Position, 0)
			};
			PointBuffer = VertexBuffer.Create (device, points, Usage.WriteOnly, Pool.Default);

			// create vertex declaration
			VertexDeclaration = new VertexDeclaration (device, decl);
		}
		private void DestroyResource ()
		{
			// Resetting each object to null after disposal makes a repeated call do nothing.
			if (PointBuffer != null) {
				PointBuffer.Dispose ();
				PointBuffer = null;
			}
			if (VertexDeclaration != null) {
				VertexDeclaration.Dispose ();
				VertexDeclaration = null;
			}
		}
		protected override void Dispose (bool disposing)
		{
			if (disposing) {
				DestroyResource ();
			}
		}
	}
}
