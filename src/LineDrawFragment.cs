/*
 * Draws one line on Direct3D 11 by issuing a single point, with the line's origin, vector and
 * colour supplied through a per-fragment constant buffer rather than vertex data. All device
 * resources are built lazily: the first DrawLineCore calls CreateEffect, which makes the constant
 * buffer, loads the effect, and binds both the context's shared constant buffer and this
 * fragment's buffer to the effect's named slots. Refresh disposes the effect and the buffer, so
 * the next draw rebuilds them for the current device.
 */
using System;
using Microsoft.WindowsAPICodePack.DirectX.Direct3D11;
using CyteNo.TrendX.Graphics.Direct3D;
using CyteNo.TrendX.Graphics.Direct3D11;
using CyteNo.TrendX.Math.Geometry2D;
using CyteNo.TrendX.VisualModel.Devices.Direct3D11;

/// <summary>
/// 線を描画するための機能を提供します。
/// </summary>
///
sealed class LineDrawFragment :
	LineDrawFragmentBase
{

ConstantBuffer<LineConstants> constantBuffer;
Effect effect;
EffectPass pass;



// ----------------------------------------------------------------
// 作成と破棄
// ----------------------------------------------------------------

public LineDrawFragment(
	ElementDrawFragmentContextDirect3D11 context )
	: base( context )
{
}

// 定数バッファ
void CreateConstantBuffer()
{
	var device = Context.D3d11Device;

	// 定数バッファ
	constantBuffer = new ConstantBuffer<LineConstants>( device, true );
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
	// A non-null effect means the buffer and pass already exist too; Refresh clears effect, so
	// this check is what triggers a rebuild after it.
	if ( effect != null ) return;

	CreateConstantBuffer();

	var device = Context.D3d11Device;

	effect = ShaderUtility.CreateEffect( device, GetType(), "ᜏ", default( EffectFlags ) );
	pass = effect.Techniques[0].Passes[0];
	var commonBuffer = effect.ConstantBuffers["ᜋ"];
	var lineBuffer = effect.ConstantBuffers["ᜓ"];
	// Both slots are bound before Optimize so the optimised effect keeps the buffers it will read
	// each draw.
	commonBuffer.ConstantBuffer = Context.CommonConstantBuffer;
	lineBuffer.ConstantBuffer = constantBuffer.Buffer;
	effect.Optimize();
}

public override void Refresh()
{
	if ( effect != null ) {
		effect.Dispose();
		effect = null;
	}
	DestroyConstantBuffer();
}


// ----------------------------------------------------------------
// 内部処理
// ----------------------------------------------------------------

/// <summary>
/// 線を描画を行います。
/// </summary>
/// <param name="manner">既定の線の表示様式</param>
/// <param name="line">線</param>
///
protected override void DrawLineCore( uint manner, Line2D line )
{
	CreateEffect();

	var context = Context.D3d11Context;

	#region 定数バッファ
	{
		var g = default( LineConstants );
		g.Origin = GeometryConverter.ToDirect3D( line.Origin );
		g.Vector = GeometryConverter.ToDirect3D( line.Vector );
		g.LineColor = ColorConverter.ToDirect3DColor( manner );
		// The buffer is rewritten on every call, so each line's values replace the previous line's
		// before the draw.
		constantBuffer.SetData( context, g );
	}
	#endregion

	// 入力アセンブラー
	context.IA.InputLayout = null;
	// No vertex buffer or input layout is bound, so the one point carries no vertex data and
	// everything the effect needs comes from the constant buffers.
	context.IA.PrimitiveTopology = PrimitiveTopology.PointList;

	// 有効化
	pass.Apply( 0, context );

	// 描画
	context.Draw( 1, 0 );
}


/// <summary>
/// Field order and sizes must match the effect's constant buffer named above, since SetData copies
/// this struct as its contents.
/// </summary>
struct LineConstants
{
	public Vector2 Origin;
	public Vector2 Vector;
	public Color LineColor;
}

}
