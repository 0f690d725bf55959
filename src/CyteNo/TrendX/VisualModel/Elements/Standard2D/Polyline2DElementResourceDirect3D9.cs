/*
 * Builds Direct3D 9 vertex data for an open polyline. The constructor converts each point, in the
 * given order, into a write-only vertex buffer without the closing vertex that the polygon
 * resource adds. It also creates a one-element position declaration. The three properties expose
 * the count, the buffer and the declaration, and disposing releases the device objects.
 */
using CyteNo.TrendX.Graphics.Direct3D;
using CyteNo.TrendX.Graphics.Direct3D9;
using CyteNo.TrendX.Math.Geometry;
using CyteNo.TrendX.Math.Geometry2D;
using CyteNo.TrendX.VisualModel.Devices.Direct3D11;
using CyteNo.TrendX.VisualModel.Devices.Direct3D9;
using System.Linq;

namespace CyteNo.TrendX.VisualModel.Elements.Standard2D
{
    /// <summary>
    /// <see cref="Polyline2DElementDirect3D9"/> 要素用のリソースを表します。
    /// </summary>
    public sealed class Polyline2DElementResourceDirect3D9 : ElementResource
    {
        /// <summary>
        /// 指定したジオメトリを基に、<see cref="Polyline2DElementResourceDirect3D9"/> クラスの新しいインスタンスを
        /// 初期化します。
        /// </summary>
        /// <param name="context">
        /// <see cref="Direct3D9Device"/> を操作するデバイスコンテキスト。
        /// </param>
        /// <param name="polyline">
        /// 頂点バッファを作成するために使用される、ジオメトリ。
        /// </param>
        public Polyline2DElementResourceDirect3D9(
            ElementDrawContextDirect3D9 context, Polyline2D polyline)
        {
            Initialize(context, polyline);
        }
        /// <summary>
        /// 折れ線の頂点の数を取得します。
        /// </summary>
        internal uint PointsCount { get; private set; }
        /// <summary>
        /// 折れ線の各頂点を格納しているバッファを取得します。
        /// </summary>
        internal VertexBuffer PointBuffer { get; private set; }

        /// <summary>
        /// 頂点宣言を取得します。
        /// </summary>
        internal VertexDeclaration VertexDeclaration { get; private set; }
        
        private void Initialize(ElementDrawContextDirect3D9 context, Polyline2D polyline)
        {
            var device = context.Device;

            // This is exactly the point count, unlike the polygon resource's count plus one: 4
            // points give 4 vertices.
            this.PointsCount = (uint)polyline.Points.Length;

            var points = polyline.Points.Select(point => point.ToDirect3D()).ToArray();
            // Describes each converted point as a Float2 position at stream 0, offset 0.
            var declarations = new[] {
                new VertexElement(0, 0, 
                    DeclarationType.Float2, DeclarationUsage.Position, 0),
            };

            this.PointBuffer = VertexBuffer.Create(
                    device, points, Usage.WriteOnly, Pool.Default);
            this.VertexDeclaration = new VertexDeclaration(device, declarations);
        }
        /// <summary>
        /// Each property is disposed and set to null only when it is non-null, so a repeated
        /// release does nothing.
        /// </summary>
        private void ReleaseResources()
        {
            if (this.PointBuffer != null)
            {
                this.PointBuffer.Dispose();
                this.PointBuffer = null;
            }
            if (this.VertexDeclaration != null)
            {
                this.VertexDeclaration.Dispose();
                this.VertexDeclaration = null;
            }
        }
        protected override void Dispose(bool disposing)
        {
            // Release happens only when disposing is true, not on the finalizer path.
            if (disposing)
                this.ReleaseResources();
        }
    }
}
