/*
 * Draws the outline box of a view's home area with Direct3D 11. HomeAreaSource2 reads the area's
 * color and bounds from a View3D, or returns null when nothing should be drawn.
 * FragmentRenderer.Create picks a renderer from the device feature level. Below level 10,
 * BoxFragmentRenderer draws 12 indexed lines over a shared unit-cube vertex buffer. From level 10
 * up, PointFragmentRenderer draws a single point with no input layout. Both renderers create their
 * GPU resources lazily on the first Draw, fill a small constant buffer from the source's bounds
 * and color on each draw, and free everything in Release.
 */
using System.Linq;
using CyteNo.TrendX.Framework;
using CyteNo.TrendX.Graphics.Direct3D;
using CyteNo.TrendX.Graphics.Direct3D11;
using CyteNo.TrendX.Math.Geometry3D;
using CyteNo.TrendX.VisualModel.Base3D;
using CyteNo.TrendX.VisualModel.Devices.Direct3D11;
using Microsoft.WindowsAPICodePack.DirectX.Direct3D11;
using Microsoft.WindowsAPICodePack.DirectX.Direct3D;
using Microsoft.WindowsAPICodePack.DirectX.Graphics;

// ***********************************************************************
/// <summary>
/// 描画に使用するホームエリアの情報を表します。
/// </summary>
// ***********************************************************************
internal sealed class HomeAreaSource2
{
    /// <summary>
    /// ホームエリアの色 (ARGB)。
    /// </summary>
    public readonly uint ColorArgb;

    /// <summary>
    /// ホームエリアの範囲。
    /// </summary>
    public readonly Rect3D Bounds;

    private HomeAreaSource2(uint colorArgb, Rect3D bounds)
    {
        this.ColorArgb = colorArgb;
        this.Bounds = bounds;
    }

    // ***********************************************************************
    /// <summary>
    /// ビューからホームエリアの情報を作成します。
    /// </summary>
    /// <param name="view">ビュー。</param>
    /// <returns>ホームエリアの情報。描画しない場合は null。</returns>
    // ***********************************************************************
    public static HomeAreaSource2 Create(View3D view)
    {
        var homeArea = view.EnabledHomeArea;

        // Null means "do not draw": it is returned when the home area is hidden and, below, when
        // its color is fully transparent. An area with alpha 0 produces no object even if
        // IsVisible is true.
        if (!homeArea.IsVisible)
        {
            return null;
        }

        var color = homeArea.Color;

        // 完全に透明な場合は描画しない
        if (color.A == 0)
        {
            return null;
        }

        // The color is packed into one ARGB uint here, and both renderers unpack it with
        // ColorConverter.ToDirect3DColor when they fill their constants.
        return new HomeAreaSource2(
            ColorType.ToArgb(homeArea.Color),
            homeArea.Rect);
    }
}

/// <summary>
/// バウンディング枠の描画フラグメントを表します。
/// </summary>
internal abstract class FragmentRenderer
{
    // ***********************************************************************
    /// <summary>
    /// 開放処理を実行します。
    /// </summary>
    // ***********************************************************************
    public virtual void Release()
    {
    }

    // ***********************************************************************
    /// <summary>
    /// バウンディング枠を描画します。
    /// </summary>
    /// <param name="context">描画フラグメントの描画コンテキスト。</param>
    // ***********************************************************************
    public void Render(ElementDrawFragmentContextDirect3D11 context)
    {
        // Render only forwards to Draw. Each subclass builds its own resources inside Draw, so a
        // new renderer needs no separate initialization call.
        this.Draw(context);
    }

    /// <summary>
    /// バウンディング枠を描画します。
    /// </summary>
    /// <param name="context">描画フラグメントの描画コンテキスト。</param>
    // ***********************************************************************
    protected abstract void Draw(ElementDrawFragmentContextDirect3D11 context);

    // ***********************************************************************
    /// <summary>
    /// Direct3D の機能レベルから描画フラグメントを取得します。
    /// </summary>
    /// <param name="featureLevel">ファイチャレベル。</param>
    /// <returns>描画フラグメント。</returns>
    // ***********************************************************************
    public static FragmentRenderer Create(FeatureLevel featureLevel)
    {
        // DirectX 10 未満の機能レベルの場合は線のみ
        if (featureLevel < FeatureLevel.Ten)
        {
            // The line renderer is chosen for levels 9.x. It reads real vertices through an input
            // layout and index buffer instead of generating geometry from a single point.
            return new BoxFragmentRenderer();
        }
        else
        {
            // FeatureLevel.Ten and above get the point renderer.
            return new PointFragmentRenderer();
        }
    }
}

// ***********************************************************************
/// <summary>
/// 頂点 1 つからバウンディング枠を描画する描画フラグメントを表します。
/// </summary>
// ***********************************************************************
internal sealed class PointFragmentRenderer
    : FragmentRenderer
{
    // ***********************************************************************
    /// <summary>
    /// 描画用の頂点シェーダー定数。
    /// </summary>
    // ***********************************************************************
    [global::System.Runtime.InteropServices.StructLayout(
        global::System.Runtime.InteropServices.LayoutKind.Sequential)]
    private struct PointConstants
    {
        /// <summary>
        /// The padding floats after each Vector3 start Size and Color on 16-byte boundaries, which
        /// HLSL constant buffer packing expects. Removing them would shift Size and Color relative
        /// to the shader's layout.
        /// </summary>
        public Vector3 Origin;

        private float __padding1;

        public Vector3 Size;

        private float __padding2;

        public Color Color;
    }

    private ConstantBuffer<PointConstants> vsConstantBuffer;

    private Effect effect;

    private EffectPass pass;

    private void EnsureResources(
        ElementDrawFragmentContextDirect3D11 context)
    {
        // A null effect marks the whole resource set as missing. Release nulls it, so the next
        // Draw rebuilds the constant buffer, effect and pass together.
        if (this.effect == null)
        {
            var device = context.D3d11Device;

            this.vsConstantBuffer =
                new ConstantBuffer<PointConstants>(device, true);

            // The effect is loaded through ShaderUtility using this renderer's type and the name
            // from ModelViewControlDirect3D11.s. Technique 0, pass 0 is the only pass this class
            // applies.
            this.effect = ShaderUtility.CreateEffect(
                device,
                this.GetType(),
                ModelViewControlDirect3D11.s(Sizes.sizes, 11),
                0);
            this.pass = this.effect.Techniques[0].Passes[0];

            var commonVsBuffer =
                this.effect.ConstantBuffers[
                    ModelViewControlDirect3D11.s(Sizes.sizes, 11)];
            var vsBuffer =
                this.effect.ConstantBuffers[
                    ModelViewControlDirect3D11.s(Sizes.sizes, 11)];

            // The buffers are attached to the effect's constant buffer variables only once, here.
            // Later draws only rewrite the contents of vsConstantBuffer and never rebind it.
            commonVsBuffer.ConstantBuffer = context.CommonConstantBuffer;
            vsBuffer.ConstantBuffer = this.vsConstantBuffer.Buffer;

            this.effect.Optimize();
        }
    }

    // ***********************************************************************
    /// <summary>
    /// 開放処理を実行します。
    /// </summary>
    // ***********************************************************************
    public override void Release()
    {
        // Resources are disposed and nulled one by one, so calling Release twice, or before any
        // Draw, does nothing harmful. A later Draw creates them again.
        if (this.effect != null)
        {
            this.effect.Dispose();
            this.effect = null;
        }

        if (this.vsConstantBuffer != null)
        {
            this.vsConstantBuffer.Dispose();
            this.vsConstantBuffer = null;
        }

        base.Release();
    }

    // ***********************************************************************
    /// <summary>
    /// バウンディング枠を描画します。
    /// </summary>
    /// <param name="context">描画フラグメントの描画コンテキスト。</param>
    // ***********************************************************************
    protected override void Draw(
        ElementDrawFragmentContextDirect3D11 context)
    {
        this.EnsureResources(context);

        var graphics = context.D3d11Context;
        // HomeAreaSource is read without a null check, so this renderer must only run when
        // HomeAreaSource2.Create returned an object.
        var source = context.HomeAreaSource;

        // nullにすると、頂点ID利用状態になる。
        graphics.IA.InputLayout = null;
        // Exactly one point is drawn, and all box data comes from the constant buffer rather than
        // from vertex data.
        graphics.IA.PrimitiveTopology = PrimitiveTopology.PointList;

        this.pass.Apply(0, graphics);

        var source_dot_impl_rect = source.Bounds;
        // The constants are rebuilt on every draw from the current Bounds origin and size plus the
        // unpacked color. No state is carried between frames.
        var globalvar_vsconstant =
            new PointConstants
            {
                Origin = GeometryConverter.ToDirect3D(source_dot_impl_rect.Origin),
                Size = GeometryConverter.ToDirect3D(source_dot_impl_rect.Size),
                Color = 
                    ColorConverter.ToDirect3DColor(source.ColorArgb),
            };
        // The buffer is filled before Draw is issued, so the shader reads this frame's bounds and
        // color.
        this.vsConstantBuffer.SetData(graphics, globalvar_vsconstant);

        graphics.Draw(1, 0);
    }
}

/// <summary>
/// 線のみのバウンディング枠の描画フラグメントを表します。
/// </summary>
// ***********************************************************************
internal sealed class BoxFragmentRenderer
    : FragmentRenderer
{
    // ***********************************************************************
    /// <summary>
    /// 立方体のインデックス。
    /// </summary>
    // ***********************************************************************
    private static readonly byte[] cubeIndices =
    {
        0, 1, 
        1, 3, 
        3, 2, 
        2, 0, 
        0, 4,
        1, 5,
        3, 7,
        2, 6,
        4, 5, 
        5, 7, 
        7, 6, 
        6, 4,
    }; 

    // ***********************************************************************
    /// <summary>
    /// 描画用の頂点シェーダー定数。
    /// </summary>
    // ***********************************************************************
    [global::System.Runtime.InteropServices.StructLayout(
        global::System.Runtime.InteropServices.LayoutKind.Sequential)]
    private struct BoxConstants
    {
        /// <summary>
        /// The layout is the same as in PointConstants: padding after each Vector3 keeps Size at
        /// the next 16-byte register and Color after it.
        /// </summary>
        public Vector3 Origin;

        private float __padding1;

        public Vector3 Size;

        private float __padding2;

        public Color Color;
    }

    /// <summary>
    /// These five fields are created together in EnsureResources and released together in Release.
    /// </summary>
    private IndexBuffer<ushort> indexBuffer;

    private ConstantBuffer<BoxConstants> vsConstantBuffer;

    private Effect effect;

    private EffectPass pass;

    private InputLayout inputLayout;

    private void EnsureResources(
        ElementDrawFragmentContextDirect3D11 context)
    {
        // The effect being null is the signal to build every resource below, including the index
        // buffer and the input layout.
        if (this.effect == null)
        {
            // 使用する頂点、インデックス、定数バッファ、
            // シェーダーエフェクト、プログラムを作成する。

            var device = context.D3d11Device;

            // cubeIndices holds 12 index pairs, one pair per cube edge over corners 0 to 7.
            // Corners 0, 1, 3 and 2 form one face, corners 4 to 7 form the opposite face, and each
            // corner n is joined to n + 4. The bytes are widened to ushort to match
            // IndexBuffer<ushort>.
            var indices = 
                cubeIndices.Select(idx => (ushort)idx).ToArray();

            this.indexBuffer = new IndexBuffer<ushort>(device, indices);
            this.vsConstantBuffer =
                new ConstantBuffer<BoxConstants>(device, true);
            
            this.effect = ShaderUtility.CreateEffect(
                device,
                this.GetType(),
                ModelViewControlDirect3D11.s(Sizes.sizes, 17),
                0);
            this.pass = this.effect.Techniques[0].Passes[0];

            var commonVsBuffer =
                this.effect.ConstantBuffers[
                    ModelViewControlDirect3D11.s(Sizes.sizes, 17)];
            var vsBuffer =
                this.effect.ConstantBuffers[
                    ModelViewControlDirect3D11.s(Sizes.sizes, 17)];

            commonVsBuffer.ConstantBuffer = context.CommonConstantBuffer;
            vsBuffer.ConstantBuffer = this.vsConstantBuffer.Buffer;

            this.effect.Optimize();

            // There is one input element, a three-float position per vertex, read from slot 0 with
            // an automatically aligned offset.
            var elements = new[] 
            { 
                new InputElementDescription
                {
                    SemanticName = 
                        ModelViewControlDirect3D11.s(Sizes.sizes, 17),
                    Format = Format.R32G32B32Float,
                    AlignedByteOffset = 
                        Direct3DConstants.AppendAlignedElement,
                },
            };
            var desc = this.pass.Description;

            // The layout is checked against the pass's input signature, so it can only be created
            // after pass has been fetched from the effect.
            this.inputLayout = 
                device.CreateInputLayout(
                    elements,
                    desc.IAInputSignature,
                    desc.IAInputSignatureSize);
        }
    }

    // ***********************************************************************
    /// <summary>
    /// 開放処理を実行します。
    /// </summary>
    // ***********************************************************************
    public override void Release()
    {
        // Only resources this class created are disposed. The vertex buffer comes from the render
        // context and is not released here.
        if (this.inputLayout != null)
        {
            this.inputLayout.Dispose();
            this.inputLayout = null;
        }

        if (this.effect != null)
        {
            this.effect.Dispose();
            this.effect = null;
        }

        if (this.vsConstantBuffer != null)
        {
            this.vsConstantBuffer.Dispose();
            this.vsConstantBuffer = null;
        }

        if (this.indexBuffer != null)
        {
            this.indexBuffer.Dispose();
            this.indexBuffer = null;
        }

        base.Release();
    }

    // ***********************************************************************
    /// <summary>
    /// 線のみのバウンディング枠を描画します。
    /// </summary>
    /// <param name="context">描画フラグメントの描画コンテキスト。</param>
    // ***********************************************************************
    protected override void Draw(
        ElementDrawFragmentContextDirect3D11 context)
    {
        this.EnsureResources(context);

        var graphics = context.D3d11Context;
        var renderContext = context.RenderContext;
        // As in the point renderer, HomeAreaSource must be non-null when Draw runs.
        var source = context.HomeAreaSource;

        // The cube corners come from the shared UnitVertexBuffer3. The constants position and size
        // the box from Bounds.
        var vertexBuffers = new[] 
        { 
            renderContext.UnitVertexBuffer3.Buffer, 
        };
        var indexBuffer = this.indexBuffer.Buffer;
        
        graphics.IA.SetVertexBuffers(0, vertexBuffers);
        graphics.IA.IndexBuffer = indexBuffer;
        graphics.IA.InputLayout = this.inputLayout;
        // LineList joins each consecutive pair of indices into one segment, which matches the
        // pairs in cubeIndices.
        graphics.IA.PrimitiveTopology = PrimitiveTopology.LineList;

        this.pass.Apply(0, graphics);

        var source_dot_impl_rect = source.Bounds;
        var globalvar_vsconstant =
            new BoxConstants
            {
                Origin = GeometryConverter.ToDirect3D(source_dot_impl_rect.Origin),
                Size = GeometryConverter.ToDirect3D(source_dot_impl_rect.Size),
                Color = 
                    ColorConverter.ToDirect3DColor(source.ColorArgb),
            };
        this.vsConstantBuffer.SetData(graphics, globalvar_vsconstant);

        // The 24 indices make 12 line segments, one for each cube edge.
        graphics.DrawIndexed((uint)cubeIndices.Length, 0, 0);
    }
}
