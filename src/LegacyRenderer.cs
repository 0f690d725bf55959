using System;
using CyteNo.TrendX.Graphics.Direct3D;
using CyteNo.TrendX.Graphics.Direct3D11;
using CyteNo.TrendX.Math.Geometry;
using CyteNo.TrendX.Math.Geometry2D;
using CyteNo.TrendX.VisualModel.Devices.Direct3D11;
using Microsoft.WindowsAPICodePack.DirectX.Direct3D11;
using Microsoft.WindowsAPICodePack.DirectX.Graphics;
using Colors = System.Windows.Media.Colors;
using Direct3DColor = CyteNo.TrendX.Graphics.Direct3D.Color;
using Direct3DMatrix = CyteNo.TrendX.Graphics.Direct3D.Matrix;

/// <summary>
/// 機能レベル 10 未満のデバイスで用紙を描きます。ジオメトリシェーダーを使わず、単位正方形の頂点バッファーを
/// 用紙の範囲へ広げて塗り、表示するときは印刷範囲の枠を描きます。
/// </summary>
internal sealed class LegacyRenderer : RendererBase
{
	private ConstantBuffer<SheetConstants> constantBuffer;
	private Effect effect;
	private EffectPass fillPass;
	private EffectPass borderPass;
	private InputLayout inputLayout;

	private void CreateResources(ElementDrawFragmentContextDirect3D11 cxt)
	{
		if (effect != null)
			return;
		var device = cxt.D3d11Device;

		constantBuffer = new ConstantBuffer<SheetConstants>(device, true);
		effect = ShaderUtility.CreateEffect(device, GetType(), "SystemCursorsLegacy.fx");
		fillPass = effect.Techniques[0].Passes[0];
		borderPass = effect.Techniques[0].Passes[1];
		effect.ConstantBuffers["Common"].ConstantBuffer = cxt.CommonConstantBuffer;
		effect.ConstantBuffers["cbPerModel"].ConstantBuffer = constantBuffer.Buffer;
		effect.Optimize();

		var elements = new[]
		{
			new InputElementDescription { SemanticName = "POSITION", Format = Format.R32G32Float, AlignedByteOffset = Direct3DConstants.AppendAlignedElement },
		};
		var description = fillPass.Description;
		inputLayout = device.CreateInputLayout(elements, description.IAInputSignature, description.IAInputSignatureSize);
	}

	protected override void Draw(ElementDrawFragmentContextDirect3D11 cxt)
	{
		var device = cxt.D3d11Context;
		var source = cxt.SheetSource;

		CreateResources(cxt);

		device.IA.SetVertexBuffers(0, new[] { cxt.RenderContext.UnitVertexBuffer2.Buffer });
		device.IA.InputLayout = inputLayout;
		device.IA.PrimitiveTopology = PrimitiveTopology.TriangleStrip;

		// 印刷範囲を白く塗る
		constantBuffer.SetData(device, new SheetConstants
		{
			Transform = GetRectMatrix(source.ContentPrintRect, source.LocalToWorld),
			Color = Colors.White.ToDirect3D(),
		});
		fillPass.Apply(0, device);
		device.Draw(4, 0);

		// 表示状態であるなら用紙の枠を描く
		if (source.IsVisible)
		{
			constantBuffer.SetData(device, new SheetConstants
			{
				Transform = GetRectMatrix(source.ContentSheetRect, source.LocalToWorld),
				Color = Colors.LightGray.ToDirect3D(),
			});
			borderPass.Apply(0, device);
			device.Draw(4, 0);
		}
	}

	// 単位正方形を範囲へ広げてワールド座標へ移す行列
	private static Direct3DMatrix GetRectMatrix(Rect2D rect, Matrix4 localToWorld)
	{
		var matrix = Matrix4.Scaling(rect.Size.X, rect.Size.Y, 1) * Matrix4.Translation(rect.Origin.X, rect.Origin.Y, 0) * localToWorld;
		return matrix.ToDirect3D();
	}

	public override void Release()
	{
		if (inputLayout != null) inputLayout.Dispose();
		inputLayout = null;
		if (effect != null) effect.Dispose();
		effect = null;
		if (constantBuffer != null) constantBuffer.Dispose();
		constantBuffer = null;
		base.Release();
	}

	private struct SheetConstants
	{
		public Direct3DMatrix Transform;
		public Direct3DColor Color;
	}
}
