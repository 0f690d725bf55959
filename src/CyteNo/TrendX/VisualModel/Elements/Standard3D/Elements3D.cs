/*
 * Draws rectangles, cuboids and polylines with Direct3D9 effects. The type resources own the
 * device objects, meaning the vertex buffer, the vertex declaration, a compiled effect and the
 * parameter and technique handles looked up in it. They build these in CreateResource and release
 * them in DestroyResource. Each draw fragment keeps one element's brush, rectangle or cuboid, and
 * optional matrix. On Draw it creates a brush from the context, builds a world matrix, calls Setup
 * on its type resource with the context, then calls that resource's Draw, and disposes the brush
 * afterwards. The rectangle resource fills a shared unit square with a triangle fan, while the
 * polyline resource draws a line strip from buffers owned by the resource object passed to it.
 */
using System;
using CyteNo.TrendX.Graphics.Direct3D;
using CyteNo.TrendX.Graphics.Direct3D9;
using CyteNo.TrendX.Math.Geometry;
using CyteNo.TrendX.Math.Geometry2D;
using CyteNo.TrendX.Math.Geometry3D;
using CyteNo.TrendX.VisualModel.Base3D;
using CyteNo.TrendX.VisualModel.Devices.Direct3D9;
using CyteNo.TrendX.VisualModel.Elements.Materials;

namespace CyteNo.TrendX.VisualModel.Elements.Standard3D
{
    using Vector3 = CyteNo.TrendX.Graphics.Direct3D.Vector3;
    using Vector4 = CyteNo.TrendX.Math.Geometry.Vector4;

    //========================================================================================================================
    //　矩形要素基底型リソース Direct3D9 バージョン
    //========================================================================================================================
    /// <summary>
    /// 矩形要素基底型リソースの Direct3D9 バージョンを表します。
    /// </summary>
    public class Rect3DElementTypeResourceDirect3D9 : ElementTypeResourceDirect3D9
    {
        /// <summary>
        /// Corners of a unit square as x,y pairs in fan order: (0,0), (1,0), (1,1), (0,1). Every
        /// rectangle reuses this one square, sized and placed by the world matrix rather than given
        /// vertices of its own.
        /// </summary>
        private static readonly float[] points = {
                                                     0f, 0f,
                                                     1f, 0f,
                                                     1f, 1f,
                                                     0f, 1f,
                                                 };
        /// <summary>
        /// Vertex count from the float count: 8 floats / 2 per vertex = 4 vertices. Draw turns this
        /// into 4 - 2 = 2 triangles.
        /// </summary>
        private static readonly uint pointsCount = (uint)points.Length / 2;
        /// <summary>
        /// Byte size of one vertex, 2 × 4 = 8 bytes, matching the single Float2 element of the
        /// declaration in CreateGeometries.
        /// </summary>
        private const uint pointStride = 2 * sizeof(float);

        #region フィールド
        /// <summary>
        /// Created in CreateGeometries and set back to null by DestroyGeometries; Draw binds both
        /// to the device for every rectangle.
        /// </summary>
        private VertexBuffer pointBuffer;
        private VertexDeclaration vertexDeclaration;

        /// <summary>
        /// The effect and the handles below are filled in CreateEffects. Draw uses them without
        /// null checks, so it depends on CreateResource having run and DestroyResource not yet
        /// having run.
        /// </summary>
        private Effect effect;
        private EffectParameter zWriteEnableEffectParam;
        private EffectParameter lightEffectParam;
        private EffectParameter colorEffectParam;
        private EffectParameter textureEffectParam;
        private EffectParameter texUnitUEffectParam;
        private EffectParameter texUnitVEffectParam;
        private EffectParameter texAddressUEffectParam;
        private EffectParameter texAddressVEffectParam;
        private EffectParameter worldMatrixEffectParam;
        private EffectParameter renderMatrixEffectParam;
        private EffectTechnique solidEffectTechnique;
        private EffectTechnique texturedEffectTechnique;
        #endregion // フィールド

        #region リソース生成/破棄

        /// <summary>
        /// リソースを生成するときの処理を記述します。
        /// </summary>
        protected override void CreateResource()
        {
            // Effects are created before geometries, and DestroyResource releases them in the
            // opposite order.
            this.CreateEffects();
            this.CreateGeometries();
        }

        /// <summary>
        /// リソースを破棄するときの処理を記述します。
        /// </summary>
        protected override void DestroyResource()
        {
            // Reverse of the creation order in CreateResource.
            this.DestroyGeometries();
            this.DestroyEffects();
        }
        #endregion // リソース生成/破棄

        #region 図形
        private void CreateGeometries()
        {
            var device = this.Device;

            // One element only, at stream 0 and offset 0: two floats used as position. No normal
            // or texture coordinate is stored per vertex.
            var vertexElements = new VertexElement[] {
                new VertexElement(
                    0, 0,
                    DeclarationType.Float2,
                    DeclarationUsage.Position, 0),
            };

            // The buffer is filled from the static points array and marked write-only in the
            // default pool; the CPU never reads it back.
            this.pointBuffer = VertexBuffer.Create(device, points,
                Usage.WriteOnly, Pool.Default);
            this.vertexDeclaration = new VertexDeclaration(device, vertexElements);
        }

        private void DestroyGeometries()
        {
            // The null checks make a repeated call, or a call after creation stopped partway, skip
            // objects already released.
            if (this.pointBuffer != null)
            {
                this.pointBuffer.Dispose();
                this.pointBuffer = null;
            }
            if (this.vertexDeclaration != null)
            {
                this.vertexDeclaration.Dispose();
                this.vertexDeclaration = null;
            }
        }
        #endregion // 図形

        #region エフェクト
        private void CreateEffects()
        {
            var device = this.Device;

            // 読み込み
            var type = this.GetType();
            // The effect is found through EffectUtility together with this.GetType(). GetType
            // returns the runtime type, so the derived Rect3DElementDrawFragmentResourceDirect3D9
            // passes its own type here, not this base type.
            const string path = "FragmentsDirect3D9.Rect3DElementTypeResourceDirect3D9.fxo";

            this.effect = EffectUtility.CreateEffect(device, type, path);

            // デバイスへの変数を取得
            var parameters = this.effect.Parameters;
            var techniques = this.effect.Techniques;
            // These strings must match the parameter and technique names inside the compiled
            // effect. Draw later writes to every handle fetched here.
            this.zWriteEnableEffectParam = parameters["ZWriteEnable"];
            this.lightEffectParam = parameters["Light"];
            this.colorEffectParam = parameters["Color"];
            this.textureEffectParam = parameters["Texture"];
            this.texUnitUEffectParam = parameters["TexUnitU"];
            this.texUnitVEffectParam = parameters["TexUnitV"];
            this.texAddressUEffectParam = parameters["TexAddressU"];
            this.texAddressVEffectParam = parameters["TexAddressV"];
            this.worldMatrixEffectParam = parameters["WorldMatrix"];
            this.renderMatrixEffectParam = parameters["RenderMatrix"];
            this.solidEffectTechnique = techniques["SolidTechnique"];
            this.texturedEffectTechnique = techniques["TexturedTechnique"];
        }
        private void DestroyEffects()
        {
            // The handles obtained from the effect are dropped first, and only then is the effect
            // itself disposed.
            this.zWriteEnableEffectParam = null;
            this.lightEffectParam = null;
            this.colorEffectParam = null;
            this.textureEffectParam = this.texUnitUEffectParam =
                this.texUnitVEffectParam = this.texAddressUEffectParam =
                this.texAddressVEffectParam = null;
            this.worldMatrixEffectParam = this.renderMatrixEffectParam = null;

            this.solidEffectTechnique = this.texturedEffectTechnique = null;

            if (this.effect != null)
            {
                this.effect.Dispose();
                this.effect = null;
            }
        }
        #endregion // エフェクト

        #region 描画
        /// <summary>
        /// 必要な情報を設定し図形を描画します。
        /// </summary>
        /// <param name="condition">描画状況の情報。</param>
        /// <param name="brush">ブラシのフラグメントリソース。</param>
        /// <param name="worldMatrix">ローカル座標からワールド座標に変換する行列。</param>
        internal void Draw(
            ElementDrawCondition3D condition,
            ElementBrushDirect3D9 brush, Matrix4 worldMatrix)
        {
            // The context and device come from the base class. Each fragment calls Setup with its
            // context just before calling this method.
            var context = this.Context;
            var device = context.Device;

            // The clip area is activated before any effect value is written, so it is in force for
            // the draw call below.
            context.ActivateClipArea();

            // 透明な描画なら zWriteEnable を無効
            var zWriteEnable = !context.DrawsTransparent(condition);
            // Whether depth writes are on depends only on whether the context treats this
            // condition as a transparent draw.
            this.zWriteEnableEffectParam.SetValue(zWriteEnable);

            // ブラシによって色とテクスチャを設定
            var feel = brush.Feel;
            // The light vector is scaled by the brush's diffuse ratio, and the ambient ratio goes
            // into the fourth component. For example, light (0,0,1) with DiffuseRatio 0.8 and
            // AmbientRatio 0.2 becomes (0, 0, 0.8, 0.2).
            var diffuse = context.LightVector * (double)feel.DiffuseRatio;
            var ambient = feel.AmbientRatio;
            var light = new Vector4(diffuse, ambient);
            var directLight = GeometryConverter.ToDirect3D(light);
            this.lightEffectParam.SetValue(directLight);

            bool textured;
            // Only solid and texture brushes are drawn. Any other brush type returns here with
            // nothing drawn, though the clip area, depth-write flag and light have already been
            // set.
            if (brush is SolidElementBrushDirect3D9)
            {
                textured = false;

                var solidBrush = (SolidElementBrushDirect3D9)brush;
                var color = ColorConverter.ToDirect3DColor(solidBrush.Color);
                this.colorEffectParam.SetValue(color);
            }
            else if (brush is TextureElementBrushDirect3D9)
            {
                // Textured brushes also set Color. The technique picked below therefore receives
                // both the colour and the texture with its tiling and address settings.
                textured = true;
                
                var textureBrush = (TextureElementBrushDirect3D9)brush;
                var color = ColorConverter.ToDirect3DColor(textureBrush.Color);
                this.colorEffectParam.SetValue(color);
                this.textureEffectParam.SetValue(textureBrush.Texture);
                this.texUnitUEffectParam.SetValue(textureBrush.UnitU);
                this.texUnitVEffectParam.SetValue(textureBrush.UnitV);
                // The address modes are cast to int because the effect parameter takes an integer
                // value.
                this.texAddressUEffectParam.SetValue((int)textureBrush.AddressU);
                this.texAddressVEffectParam.SetValue((int)textureBrush.AddressV);
            }
            else
            {
                return;
            }

            // 図形を設定
            device.SetStreamSource(0, this.pointBuffer, pointStride);
            // Stream 0 uses the 8-byte stride of the point buffer, and the declaration tells the
            // device to read one Float2 position from each vertex.
            device.SetVertexDeclaration(this.vertexDeclaration);

            // ワールド行列と内部ワールド行列を設定
            var directWorldMatrix = GeometryConverter.ToDirect3D(worldMatrix);
            // The world matrix and the context's render matrix go to the effect as two separate
            // values. The polyline resource instead multiplies them together before sending them.
            var directRenderMatrix = GeometryConverter.ToDirect3D(context.RenderMatrix);
            this.worldMatrixEffectParam.SetValue(directWorldMatrix);
            this.renderMatrixEffectParam.SetValue(directRenderMatrix);

            // パスを選択
            EffectTechnique technique = textured ?
                this.texturedEffectTechnique : this.solidEffectTechnique;
            // The technique follows the brush kind found above: textured for texture brushes,
            // solid for solid brushes.
            this.effect.Technique = technique;

            // 描画
            this.effect.Begin();
            // Every pass of the chosen technique draws the same fan between its own Begin and End.
            foreach (EffectPass pass in technique.Passes)
            {
                pass.Begin();
                // A triangle fan of n vertices gives n - 2 triangles. Here 4 - 2 = 2, covering the
                // square as (0,1,2) and (0,2,3).
                uint primitiveCount = pointsCount - 2;
                device.DrawPrimitives(
                    PrimitiveType.TriangleFan, 0, primitiveCount);
                pass.End();
            }
            this.effect.End();
        }
        #endregion // 描画
    }


    //========================================================================================================================
    //　矩形要素描画フラグメント Direct3D9 バージョン
    //========================================================================================================================
    /// <summary>
    /// 矩形要素描画フラグメントの Direct3D9 バージョンを表します。
    /// </summary>
    public sealed class Rect3DElementDrawFragmentDirect3D9 : ElementDrawFragmentDirect3D9
    {
        /// <summary>
        /// 矩形要素基底型リソースを表します。
        /// </summary>
        private readonly Rect3DElementTypeResourceDirect3D9 typeResource;

        /// <summary>
        /// ブラシのフラグメントを表します。
        /// </summary>
        private readonly ElementBrushFragmentDirect3D9 brush;

        /// <summary>
        /// アフィン変換行列を表します。
        /// </summary>
        private Nullable<Matrix4> matrix;

        /// <summary>
        /// 矩形の下底となる Z 座標を表します。
        /// </summary>
        private double height;

        /// <summary>
        /// 矩形を表します。
        /// </summary>
        private Rect2D rect;

        //====================================================================================================================
        //　構築／消滅
        //====================================================================================================================
        /// <summary>
        /// <see cref="Rect3DElementDrawFragmentDirect3D9"/> クラスの新しいインスタンスを生成します。
        /// </summary>
        /// <param name="typeResource">矩形要素型リソース。</param>
        /// <param name="brush">ブラシのフラグメントリソース。</param>
        /// <param name="matrix">変換を行うアフィン変換行列、又は null。</param>
        /// <param name="height">矩形の下底となる Z 座標。</param>
        /// <param name="rect">矩形を表す矩形領域情報。</param>
        public Rect3DElementDrawFragmentDirect3D9(Rect3DElementTypeResourceDirect3D9 typeResource,
            ElementBrushFragmentDirect3D9 brush, Nullable<Matrix4> matrix,
            double height, Rect2D rect) {
            // The arguments are stored without checks. Fragments that share one type resource
            // share its device objects.
            this.typeResource = typeResource;
            this.brush = brush;
            this.matrix = matrix;
            this.height = height;
            this.rect = rect;
        }

        #region 描画
        /// <summary>
        /// 矩形要素を描画します。
        /// </summary>
        /// <param name="context">描画フラグメントの描画に必要であるデバイスコンテキスト。</param>
        public override void Draw(ElementDrawFragmentContextDirect3D9 context) {
            // A fresh brush is made from the stored brush fragment on every draw. If it is null,
            // nothing is drawn, but the finally block still runs.
            var brush = context.CreateBrush(this.brush);
            try {
                if (brush == null)
                    return;

                var rect = this.rect;
                // Regulate is applied to the local rect before its size and origin are read into
                // the matrix.
                rect.Regulate();
                // The unit square is scaled to the rect's size, then moved to its origin. The
                // height becomes the Z coordinate, since the vertices carry only x and y. For
                // example, corner (1,1) of a rect with origin (10,20), size (30,40) and height 5
                // maps to (40,60,5) once scaling is applied before translation.
                var worldMatrix = Matrix4.Scaling(rect.Size.X, rect.Size.Y, 1) *
                              Matrix4.Translation(rect.Origin.X, rect.Origin.Y, this.height);
                // The optional matrix is multiplied in after the placement matrix. With null, the
                // placed rectangle is used as it is.
                if (this.matrix != null)
                    worldMatrix *= this.matrix.Value;

                // Setup gives the shared resource this context before Draw reads its Context and
                // Device.
                this.typeResource.Setup(context);
                this.typeResource.Draw(this.Condition, brush, worldMatrix);
            }
            finally {
                // The brush is disposed whether the draw completes or throws. Draw does not keep a
                // reference to it.
                if (brush != null)
                    brush.Dispose();
            }
        }
        #endregion // 描画
    }


    //========================================================================================================================
    //　直方体要素描画フラグメント Direct3D9 バージョン
    //========================================================================================================================
    /// <summary>
    /// 直方体要素描画フラグメントの Direct3D9 バージョンを表します。
    /// </summary>
    public class Cuboid3DElementDrawFragmentDirect3D9 : ElementDrawFragmentDirect3D9 {
        /// <summary>
        /// 直方体要素基底型リソースを表します。
        /// </summary>
        private readonly Cuboid3DElementTypeResourceDirect3D9 typeResource;

        /// <summary>
        /// ブラシのフラグメントを表します。
        /// </summary>
        private readonly ElementBrushFragmentDirect3D9 brush;

        /// <summary>
        /// アフィン変換行列を表します。
        /// </summary>
        private Nullable<Matrix4> matrix;

        /// <summary>
        /// 直方体を表します。
        /// </summary>
        private Rect3D rect;

        //====================================================================================================================
        //　構築／消滅
        //====================================================================================================================
        /// <summary>
        /// <see cref="Cuboid3DElementDrawFragmentDirect3D9"/> クラスの新しいインスタンスを生成します。
        /// </summary>
        /// <param name="typeResource">直方体要素型リソース。</param>
        /// <param name="brush">ブラシのフラグメントリソース。</param>
        /// <param name="matrix">変換を行うアフィン変換行列、又は null。</param>
        /// <param name="rect">直方体を表す矩形領域情報。</param>
        public Cuboid3DElementDrawFragmentDirect3D9(Cuboid3DElementTypeResourceDirect3D9 typeResource,
            ElementBrushFragmentDirect3D9 brush, Nullable<Matrix4> matrix, Rect3D rect) {
            // The values are stored as given. The cuboid is only regulated and turned into a
            // matrix when Draw runs.
            this.typeResource = typeResource;
            this.brush = brush;
            this.matrix = matrix;
            this.rect = rect;
        }

        #region 描画
        /// <summary>
        /// 直方体要素を描画します。
        /// </summary>
        /// <param name="context">描画フラグメントの描画に必要であるデバイスコンテキスト。</param>
        public override void Draw(ElementDrawFragmentContextDirect3D9 context) {
            // The brush handling matches the rectangle fragment: it is created per draw, a null
            // brush draws nothing, and it is disposed in finally.
            var brush = context.CreateBrush(this.brush);
            try {
                if (brush == null)
                    return;

                var rect = this.rect;
                rect.Regulate();
                // The unit shape of the cuboid resource is scaled by all three sizes, then moved
                // to the cuboid's 3D origin. Unlike the rectangle, there is no separate height
                // value.
                var worldMatrix = Matrix4.Scaling(
                    rect.Size.X, rect.Size.Y, rect.Size.Z) *
					Matrix4.Translation(rect.Origin);
                // The optional matrix is appended after the placement, as in the rectangle
                // fragment.
                if (this.matrix != null)
                    worldMatrix *= this.matrix.Value;

                // Setup must come before Draw on the cuboid resource, the same ordering the
                // rectangle fragment uses.
                this.typeResource.Setup(context);
                this.typeResource.Draw(this.Condition, brush, worldMatrix);
            }
            finally {
                if (brush != null)
                    brush.Dispose();
            }
        }
        #endregion // 描画
    }

    //========================================================================================================================
    //　直方体要素基底クラス
    //　（この定義は互換性のためのものです。今後のバージョンで警告なく削除される場合があります。）
    //========================================================================================================================

    /// <summary>
    /// 矩形要素基底型リソースの Direct3D9 バージョンを表します。
    /// </summary>
    [Obsolete("Rect3DElementTypeResourceDirect3D9")]
    [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
    public sealed class Rect3DElementDrawFragmentResourceDirect3D9 : Rect3DElementTypeResourceDirect3D9 { }

    /// <summary>
    /// 直方体要素描画フラグメントの Direct3D9 バージョンを表します。
    /// </summary>
    [Obsolete("Cuboid3DElementDrawFragmentDirect3D9")]
    [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
    public class RectPrism3DElementDrawFragmentDirect3D9 : Cuboid3DElementDrawFragmentDirect3D9 {
        /// <summary>
        /// 直方体要素描画フラグメントの Direct3D9 バージョンを表します。
        /// </summary>
        /// <param name="typeResource">直方体要素型リソース。</param>
        /// <param name="brush">ブラシのフラグメントリソース。</param>
        /// <param name="matrix">変換を行うアフィン変換行列、又は null。</param>
        /// <param name="rect">直方体を表す矩形領域情報。</param>
        public RectPrism3DElementDrawFragmentDirect3D9(
                Cuboid3DElementTypeResourceDirect3D9 typeResource,
                ElementBrushFragmentDirect3D9 brush, Nullable<Matrix4> matrix,
                Rect3D rect)
            : base(typeResource, brush, matrix, rect) { }
    }


    //========================================================================================================================
    //　折れ線要素型リソース Direct3D9 バージョン
    //========================================================================================================================
    /// <summary>
    /// 折れ線要素基底型リソースの Direct3D9 バージョンを表します。
    /// </summary>
    public class Polyline3DElementTypeResourceDirect3D9 : ElementTypeResourceDirect3D9 {
        #region フィールド
        /// <summary>
        /// This type resource creates no geometry of its own. The point buffer and vertex
        /// declaration come from the Polyline3DElementResourceDirect3D9 passed to Draw.
        /// </summary>
        private Effect effect;
        private EffectParameter zWriteEnableEffectParam;
        private EffectParameter colorEffectParam;
        private EffectParameter renderMatrixEffectParam;
        private EffectTechnique normalEffectTechnique;
        #endregion // フィールド

        #region リソース生成/破棄
        /// <summary>
        /// リソースを生成するときの処理を記述します。
        /// </summary>
        protected override void CreateResource() {
            // Only the effect is created here; geometry comes in with each Draw call.
            this.CreateEffects();
        }

        /// <summary>
        /// リソースを破棄するときの処理を記述します。
        /// </summary>
        protected override void DestroyResource() {
            this.DestroyEffects();
        }
        #endregion // リソース生成/破棄

        #region 描画
        /// <summary>
        /// 必要な情報を設定し図形を描画します。
        /// </summary>
        /// <param name="condition">描画状況の情報。</param>
        /// <param name="resource">折れ線要素リソースの Direct3D9 バージョン。</param>
        /// <param name="color">線の色。</param>
        /// <param name="worldMatrix">ローカル座標からワールド座標に変換する行列。</param>
        internal void Draw(ElementDrawCondition3D condition,
                 Polyline3DElementResourceDirect3D9 resource,
                 uint color, Matrix4 worldMatrix) {
            // Draw uses the effect handles without null checks, so it depends on CreateResource
            // having run.
            var context = this.Context;
            var device = context.Device;

            context.ActivateClipArea();

            // 透明な描画なら zWriteEnable を無効
            var zWriteEnable = !context.DrawsTransparent(condition);
            // Depth writes are turned off for transparent draws, by the same rule the rectangle
            // resource follows.
            this.zWriteEnableEffectParam.SetValue(zWriteEnable);

            // 色
            var directColor = ColorConverter.ToDirect3DColor(color);
            // The colour arrives as a packed uint and goes through the same converter the brushes
            // use, so there is no lighting or texture path.
            this.colorEffectParam.SetValue(directColor);

            // 図形を設定
            var pointStride = Vector3.Size;
            // The stride is Vector3.Size, so the resource's buffer holds 3D positions, unlike the
            // 2D points of the rectangle.
            device.SetStreamSource(0,resource.PointBuffer, pointStride);
            device.SetVertexDeclaration(resource.VertexDeclaration);

            // ワールド行列を設定
            var renderMatrix = worldMatrix * context.RenderMatrix;
            // The world and render matrices are multiplied on the CPU, and only their product
            // reaches the effect. The effect has no separate world-matrix or light parameter.
            var directRenderMatrix = GeometryConverter.ToDirect3D(renderMatrix);
            this.renderMatrixEffectParam.SetValue(directRenderMatrix);

            // パスを選択
            EffectTechnique technique = this.normalEffectTechnique;
            // There is a single technique, so no choice is made here.
            this.effect.Technique = technique;

            // 描画
            this.effect.Begin();
            foreach (EffectPass pass in technique.Passes) {
                pass.Begin();
                // A line strip of n points has n - 1 segments. For example, 5 points give 4
                // segments.
                uint primitiveCount = resource.PointsCount - 1;
                device.DrawPrimitives(PrimitiveType.LineStrip, 0, primitiveCount);
                pass.End();
            }
            this.effect.End();
        }
        #endregion // 描画

        #region エフェクト
        private void CreateEffects() {
            var device = this.Device;

            // 読み込み
            var type = this.GetType();
            // The file is found relative to this.GetType(), the same way the rectangle resource
            // finds its effect file.
            const string path = "FragmentsDirect3D9.Polyline3DElementTypeResourceDirect3D9.fxo";

            this.effect = EffectUtility.CreateEffect(device, type, path);

            // デバイスへの変数を取得
            var parameters = this.effect.Parameters;
            var techniques = this.effect.Techniques;
            // The names must match the compiled effect. Draw writes all three parameters and uses
            // the technique.
            this.zWriteEnableEffectParam = parameters["ZWriteEnable"];
            this.colorEffectParam = parameters["Color"];
            this.renderMatrixEffectParam = parameters["RenderMatrix"];
            this.normalEffectTechnique = techniques["NormalTechnique"];
        }

        private void DestroyEffects() {
            // The handles are cleared before the effect they came from is disposed.
            this.zWriteEnableEffectParam = this.colorEffectParam = null;
            this.renderMatrixEffectParam = null;

            this.normalEffectTechnique = null;

            // The null check makes a repeated call skip disposal once the effect has been
            // released.
            if (this.effect != null) {
                this.effect.Dispose();
                this.effect = null;
            }
        }
        #endregion // エフェクト
    }
}
