/*
 * Builds Direct3D 9 vertex data for a closed polygon outline. The constructor converts the
 * polygon's points into a write-only vertex buffer and repeats the first point at the end, so the
 * last vertex returns to the start. It also creates a matching one-element position declaration.
 * PointsCount, PointBuffer and VertexDeclaration expose these, and disposing releases the two
 * device objects.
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
    /// <see cref="Polygon2DElementDirect3D9"/> 要素用のリソースを表します。
    /// </summary>
    public sealed class Polygon2DElementResourceDirect3D9 : ElementResource
    {
        /// <summary>
        /// 指定したジオメトリを基に、<see cref="Polygon2DElementResourceDirect3D9"/> クラスの新しいインスタンスを
        /// 初期化します。
        /// </summary>
        /// <param name="context">
        /// <see cref="Direct3D9Device"/> を操作するデバイスコンテキスト。
        /// </param>
        /// <param name="polygon">
        /// 頂点バッファを作成するために使用される、ジオメトリ。
        /// </param>
        public Polygon2DElementResourceDirect3D9(
            ElementDrawContextDirect3D9 context, Polygon2D polygon)
        {
            Initialize(context, polygon);
        }

        /// <summary>
        /// 多角形の頂点の数を取得します。
        /// </summary>
        internal uint PointsCount { get; private set; }

        /// <summary>
        /// 多角形の各頂点を格納しているバッファを取得します。
        /// </summary>
        internal VertexBuffer PointBuffer { get; private set; }

        /// <summary>
        /// 頂点宣言を取得します。
        /// </summary>
        internal VertexDeclaration VertexDeclaration { get; private set; }

        private void Initialize(ElementDrawContextDirect3D9 context, Polygon2D polygon)
        {
            var device = context.Device;

            // This is one more than the polygon's point count because of the closing vertex: a
            // triangle with 3 points yields 4 vertices, and the fourth equals the first. Points
            // must be non-empty, since Points[0] is read below.
            PointsCount = (uint)(polygon.Points.Length + 1);

            var points = polygon.Points
                .Concat(Enumerable.Repeat(polygon.Points[0], 1)).Select(point => point.ToDirect3D()).ToArray();
            // A single Float2 position element at stream 0, offset 0 describes each converted
            // point.
            var declarations = new[] {
                new VertexElement(0, 0, 
                    DeclarationType.Float2, DeclarationUsage.Position, 0),
            };

            this.PointBuffer = VertexBuffer.Create(
                    device, points, Usage.WriteOnly, Pool.Default);
            this.VertexDeclaration = new VertexDeclaration(device, declarations);
        }
        /// <summary>
        /// Nulling each property after disposing it makes a second call a no-op.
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
            // Only the explicit disposing path releases the buffer and the declaration; the
            // finalizer path leaves them alone.
            if (disposing)
                this.ReleaseResources();
        }
    }
}
