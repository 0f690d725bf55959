/*
 * Draws a filled, outlined rectangle on Direct3D 11 by scaling a fixed unit square: the four
 * corner vertices never change, while the rectangle's origin, size, opacity and two colours are
 * written to a constant buffer on each draw. The effect's first pass fills two triangles and its
 * second draws four edges, sharing one vertex buffer but using separate index buffers.
 * CreateEffect builds the buffers, loads the effect, binds the shared and own constant buffers,
 * and creates the input layout from the fill pass's signature, all guarded by the effect field.
 * Refresh releases everything so the next DrawRect recreates it.
 */
using System;
using System.Linq;
using Microsoft.WindowsAPICodePack.DirectX.Direct3D11;
using Microsoft.WindowsAPICodePack.DirectX.Graphics;
using CyteNo.TrendX.Graphics.Direct3D;
using CyteNo.TrendX.Graphics.Direct3D11;
using CyteNo.TrendX.Math.Geometry2D;
using CyteNo.TrendX.VisualModel.Devices.Direct3D11;

/// <summary>
/// 四角形を描画するための機能を提供します。
/// </summary>
///
sealed class RectDrawFragment :
	RotatedRectDrawer
{

// インデックス：三角形番号
// 0: v0, v1, v2
// 1: v2, v1, v3
static readonly byte[] FillIndices = new byte[] { 0, 1, 2, 2, 1, 3 };

// 四角形の線
static readonly byte[] OutlineIndices = new byte[] { 0, 1, 1, 3, 3, 2, 2, 0 };

VertexBuffer<Vector2> vertexBuffer;
IndexBuffer<ushort> fillIndexBuffer;
IndexBuffer<ushort> outlineIndexBuffer;
ConstantBuffer<RectConstants> constantBuffer;
/// <summary>
/// Built from the fill pass's input signature and then used for both passes.
/// </summary>
InputLayout inputLayout;
Effect effect;
EffectPass fillPass;
EffectPass outlinePass;



// ----------------------------------------------------------------
// 作成と破棄
// ----------------------------------------------------------------

public RectDrawFragment(
	ElementDrawFragmentContextDirect3D11 context )
	: base( context )
{
}


// 頂点バッファを作成します。
void CreateVertexBuffer()
{
	var device = Context.D3d11Device;

	// 頂点配列
	var vertices = new Vector2[ 4 ];
	for ( var i = 0; i < vertices.Length; ++i ) {
		// Bit 0 of the index sets X and bit 1 sets Y, giving vertex 0 = (0,0), 1 = (1,0), 2 =
		// (0,1), 3 = (1,1); with these, FillIndices covers the square with two triangles and
		// OutlineIndices walks (0,0)→(1,0)→(1,1)→(0,1)→(0,0).
		if ( ( i & 1 ) >= 1 ) {
			vertices[i].X = 1;
		}
		if ( ( i & 3 ) >= 2 ) {
			vertices[i].Y = 1;
		}
	}

	var vertexBuffer = new VertexBuffer<Vector2>( device, vertices );

	// The index tables are stored as bytes and widened to ushort here because the index buffers
	// hold ushort values.
	var fillIndexBuffer = new IndexBuffer<ushort>( device,
		FillIndices.Select<byte, ushort>( ( byte idx ) => { return idx; } ).ToArray() );
	var outlineIndexBuffer = new IndexBuffer<ushort>( device,
		OutlineIndices.Select<byte, ushort>( ( byte idx ) => { return idx; } ).ToArray() );

	this.vertexBuffer = vertexBuffer;
	this.fillIndexBuffer = fillIndexBuffer;
	this.outlineIndexBuffer = outlineIndexBuffer;
}
// 頂点バッファを破棄します。
void DestroyVertexBuffer()
{
	if ( vertexBuffer != null ) {
		vertexBuffer.Dispose();
		vertexBuffer = null;
	}
	if ( fillIndexBuffer != null ) {
		fillIndexBuffer.Dispose();
		fillIndexBuffer = null;
	}
	if ( outlineIndexBuffer != null ) {
		outlineIndexBuffer.Dispose();
		outlineIndexBuffer = null;
	}
}


// 定数バッファ
void CreateConstantBuffer()
{
	var device = Context.D3d11Device;

	// 定数バッファ
	constantBuffer = new ConstantBuffer<RectConstants>( device, true );
}
void DestroyConstantBuffer()
{
	if ( constantBuffer != null ) {
		constantBuffer.Dispose();
		constantBuffer = null;
	}
}


void CreateEffect()
{
	// As in the line fragment, a non-null effect stands for the whole set of resources; Refresh
	// nulls it to force a rebuild.
	if ( effect != null ) return;

	CreateVertexBuffer();
	CreateConstantBuffer();

	var device = Context.D3d11Device;

	effect = ShaderUtility.CreateEffect( device, GetType(), "ᜊ", default( EffectFlags ) );
	fillPass = effect.Techniques[0].Passes[0];
	outlinePass = effect.Techniques[0].Passes[1];
	var commonBuffer = effect.ConstantBuffers["ᜋ"];
	var rectBuffer = effect.ConstantBuffers["ᜌ"];
	commonBuffer.ConstantBuffer = Context.CommonConstantBuffer;
	rectBuffer.ConstantBuffer = constantBuffer.Buffer;
	effect.Optimize();

	// One two-float element per vertex matches the Vector2 corners in the vertex buffer.
	var description = new InputElementDescription[] {
		new InputElementDescription {
			SemanticName = "ᜈ",
			Format = Format.R32G32Float,
			AlignedByteOffset = Direct3DConstants.AppendAlignedElement,
		}
	};
	var passDescription = fillPass.Description;
	// 頂点シェーダーから頂点レイアウトを取得する
	inputLayout = device.CreateInputLayout( description,
		passDescription.IAInputSignature, passDescription.IAInputSignatureSize );
}

public override void Refresh()
{
	if ( effect != null ) {
		effect.Dispose();
		effect = null;
	}
	// The input layout belongs to the device like the effect, so it is released with it and
	// recreated by the next CreateEffect.
	if ( inputLayout != null ) {
		inputLayout.Dispose();
		inputLayout = null;
	}
	DestroyConstantBuffer();
	DestroyVertexBuffer();
}


// ----------------------------------------------------------------
// 内部処理
// ----------------------------------------------------------------

/// <summary>
/// 四角形を描画を行います。
/// </summary>
/// <param name="fillColor">四角形の内部の色</param>
/// <param name="outlineColor">角枠の色</param>
/// <param name="rectangle">四角形</param>
/// <param name="opacity">不透明度</param>
///
protected override void DrawRect( uint fillColor, uint outlineColor, Rect2D rectangle, double opacity )
{
	CreateEffect();

	var context = Context.D3d11Context;

	#region 定数バッファ
	{
		var g = default( RectConstants );
		g.Origin = GeometryConverter.ToDirect3D( rectangle.Origin );
		g.Size = GeometryConverter.ToDirect3D( rectangle.Size );
		g.Opacity = (float) opacity;
		g.FillColor = ColorConverter.ToDirect3DColor( fillColor );
		g.OutlineColor = ColorConverter.ToDirect3DColor( outlineColor );
		constantBuffer.SetData( context, g );
	}
	#endregion

	// 入力アセンブラー
	context.IA.SetVertexBuffers( 0, new[] { vertexBuffer.Buffer } );
	context.IA.InputLayout = inputLayout;

	// 描画
	fillPass.Apply( 0, context );
	context.IA.IndexBuffer = fillIndexBuffer.Buffer;
	context.IA.PrimitiveTopology = PrimitiveTopology.TriangleList;
	// Six indices give two triangles, the whole square.
	context.DrawIndexed( (uint) FillIndices.Length, 0, 0 );

	outlinePass.Apply( 0, context );
	context.IA.IndexBuffer = outlineIndexBuffer.Buffer;
	context.IA.PrimitiveTopology = PrimitiveTopology.LineList;
	// Eight indices give four line segments, one per side.
	context.DrawIndexed( (uint) OutlineIndices.Length, 0, 0 );
}


struct RectConstants
{
	public Vector2 Origin;
	public Vector2 Size;
	public float Opacity;
	/// <summary>
	/// With Origin and Size taking 16 bytes and Opacity 4, these three floats bring the offset to
	/// 32 so FillColor starts on a 16-byte register boundary, as HLSL constant buffer packing lays
	/// it out.
	/// </summary>
	float padding0;
	float padding1;
	float padding2;
	public Color FillColor;
	public Color OutlineColor;
}

}
