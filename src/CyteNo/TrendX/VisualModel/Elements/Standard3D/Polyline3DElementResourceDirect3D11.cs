using System.Linq;
using CyteNo.TrendX.Math.Geometry3D;
using CyteNo.TrendX.VisualModel.Devices.Direct3D9;
using CyteNo.TrendX.VisualModel.Devices.Direct3D11;
using CyteNo.TrendX.Graphics.Direct3D;
using CyteNo.TrendX.Graphics.Direct3D11;
using CyteNo.TrendX.Graphics.Direct3D9;
using Microsoft.WindowsAPICodePack.DirectX.Direct3D11;
using D3D11 = Microsoft.WindowsAPICodePack.DirectX.Direct3D11;

namespace CyteNo.TrendX.VisualModel.Elements.Standard3D
{
    public sealed class Polyline3DElementResourceDirect3D11 : ElementResource
    {
        /// <summary>
        /// Инициализирует новый экземпляр класса, объявленного в пространстве имен VisualModel.Elements.Standard3D для заданного контекста устройства и линии.
        /// </summary>
        /// <param name="context">Контекст устройства для отрисовки элемента.</param>
        /// <param name="polyline">Полилиния.</param>
        public Polyline3DElementResourceDirect3D11(ElementDrawContextDirect3D11 context, Polyline3D polyline)
        {
            // The buffer is built once here, so later changes to the polyline are not reflected in
            // it.
            CreateResource(context, polyline);
        }

        /// <summary>
        /// Получает количество вершин.
        /// </summary>
        internal uint VerticesCount { get; private set; }

        /// <summary>
        /// Получает буфер вершин.
        /// </summary>
        internal VertexBuffer<CyteNo.TrendX.Graphics.Direct3D.Vector3> VertexBuffer { get; private set; }

        private void CreateResource(ElementDrawContextDirect3D11 context, Polyline3D polyline)
        {
            D3DDevice device = context.D3d11Device;

            // The count is read from the same Points array that fills the buffer, so it always
            // equals the number of vertices stored.
            this.VerticesCount = (uint)polyline.Points.Length;
            // Points are converted one by one in their original order, so the buffer keeps the
            // polyline's sequence.
            var pointsDirectX = polyline.Points.Select(point => GeometryConverter.ToDirect3D(point)).ToArray();
            this.VertexBuffer = new VertexBuffer<CyteNo.TrendX.Graphics.Direct3D.Vector3>(device, pointsDirectX);
        }

        private void DestroyResource()
        {
            if (this.VertexBuffer != null)
            {
                // Clearing the reference after disposal makes repeated calls do nothing, so the
                // buffer is released only once.
                this.VertexBuffer.Dispose();
                this.VertexBuffer = null;
            }
        }

        /// <summary>
        /// Освобождает неуправляемые ресурсы, занимаемые текущим экземпляром класса, VisualModel.Elements.Standard3D.Polyline3DElementResourceDirect3D11, и может дополнительно освободить управляемые ресурсы, занятые этим классом.
        /// </summary>
        /// <param name="disposing">true чтобы освободить управляемые и неуправляемые ресурсы; false для освобождения только неуправляемых ресурсов.</param>
        protected override void Dispose(bool disposing)
        {
            // The buffer is released only on an explicit Dispose; the finalizer path leaves it
            // untouched.
            if (disposing)
            {
                DestroyResource();
            }
        }
    }
}
