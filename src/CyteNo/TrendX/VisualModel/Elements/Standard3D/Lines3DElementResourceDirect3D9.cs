/*
 * Uploads Lines3D geometry to a Direct3D 9 device. The constructor converts the points into a
 * write-only vertex buffer, copies the indices into an index buffer and builds a position-only
 * vertex declaration. It also records the counts needed for drawing. Dispose with disposing true
 * releases all three objects.
 */
using System;
using System.Linq;
using CyteNo.TrendX.Graphics.Direct3D9;
using CyteNo.TrendX.Graphics.Direct3D;
using CyteNo.TrendX.Math.Geometry3D;
using CyteNo.TrendX.VisualModel.Devices.Direct3D9;

namespace CyteNo.TrendX.VisualModel.Elements.Standard3D
{
    public sealed class Lines3DElementResourceDirect3D9 : ElementResource
    {

        public Lines3DElementResourceDirect3D9(ElementDrawContextDirect3D9 context, global::CyteNo.TrendX.Math.Geometry3D.Lines3D lines)
        {
            CreateResource(context, lines);
        }

        internal uint VerticesCount { get; private set; }
        internal uint IndicesCount { get; private set; }
        internal VertexBuffer PointBuffer { get; private set; }
        internal IndexBuffer IndexBuffer { get; private set; }
        internal VertexDeclaration VertexDeclaration { get; private set; }

        private void CreateResource(ElementDrawContextDirect3D9 context, global::CyteNo.TrendX.Math.Geometry3D.Lines3D lines)
        {
            Device device = context.Device;
            // Counts come straight from the source arrays: 4 points and 6 indices give
            // VerticesCount 4 and IndicesCount 6.
            VerticesCount = (uint)lines.Points.Length;
            IndicesCount = (uint)lines.Indices.Length;
            var points = lines.Points.Select(item => GeometryConverter.ToDirect3D(item)).ToArray();
            PointBuffer = VertexBuffer.Create(device, points, Usage.WriteOnly, Pool.Default);
            uint[] indices = lines.Indices;
            IndexBuffer = IndexBuffer.Create(device, indices, Usage.WriteOnly, Pool.Default);
            var elements = new VertexElement[]
            {
                new VertexElement(0, 0, DeclarationType.Float3, DeclarationUsage.Position, 0),
            };
            VertexDeclaration = new VertexDeclaration(device, elements);
        }

        private void DestroyResource()
        {
            // The null checks plus clearing each property let this run twice without disposing an
            // object again.
            if (PointBuffer != null)
            {
                PointBuffer.Dispose();
                PointBuffer = null;
            }
            if (IndexBuffer != null)
            {
                IndexBuffer.Dispose();
                IndexBuffer = null;
            }
            if (VertexDeclaration != null)
            {
                VertexDeclaration.Dispose();
                VertexDeclaration = null;
            }
        }

        protected override void Dispose(bool disposing)
        {
            // With disposing false, as on a finalizer path, nothing is released here.
            if (disposing)
            {
                DestroyResource();
            }
        }
    }
}
