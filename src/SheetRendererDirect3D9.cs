using System;
using CyteNo.TrendX.Graphics.Direct3D;
using CyteNo.TrendX.Graphics.Direct3D9;
using CyteNo.TrendX.Math.Geometry;
using CyteNo.TrendX.Math.Geometry2D;
using Direct3DVector2 = CyteNo.TrendX.Graphics.Direct3D.Vector2;

/// <summary>
/// Direct3D 9 のビューに用紙 (白い用紙と、表示するときはその枠) を描きます。
/// </summary>
internal sealed class SheetRendererDirect3D9 : IDisposable
{
	private Effect effect;
	private EffectParameter colorParameter;
	private EffectParameter worldParameter;
	private EffectTechnique fillTechnique;
	private EffectTechnique outlineTechnique;
	private VertexBuffer outlineBuffer;
	private bool isDisposed;

	~SheetRendererDirect3D9()
	{
		Dispose(false);
	}

	private void EnsureEffect(Direct3DRenderContext context)
	{
		if (this.effect != null)
			return;

		this.effect = EffectUtility.CreateEffect(context.ActiveDevice, GetType(), "Shaders/Sheet3D.fx", FxFlags.NotCloneable | FxFlags.LargeAddressAware);
		var parameters = this.effect.Parameters;
		this.colorParameter = parameters["Color"];
		this.worldParameter = parameters["World"];
		this.fillTechnique = this.effect.Techniques["Fill"];
		this.outlineTechnique = this.effect.Techniques["Outline"];

		// 単位正方形の枠を一周する点
		var loop = new[]
		{
			new Direct3DVector2(0, 0), new Direct3DVector2(1, 0), new Direct3DVector2(1, 1),
			new Direct3DVector2(0, 1), new Direct3DVector2(0, 0),
		};
		this.outlineBuffer = VertexBuffer.Create(context.ActiveDevice, loop, Usage.WriteOnly, Pool.Default);
	}

	/// <summary>用紙を描きます。</summary>
	/// <param name="context">描画に使う描画コンテキスト。</param>
	/// <param name="parameters">用紙の範囲と変換行列。</param>
	/// <param name="world">ワールド座標系から描画用の射影座標系への変換行列。</param>
	public void Render(Direct3DRenderContext context, RenderParams parameters, Matrix4 world)
	{
		if (context == null)
			throw new ArgumentNullException("context");
		if (parameters == null)
			throw new ArgumentNullException("parameters");

		EnsureEffect(context);
		var device = context.ActiveDevice;
		device.SetVertexDeclaration(context.Vector2Declaration);

		// 用紙を白く塗り、表示するときは印刷範囲の枠を薄い灰色で描く
		device.SetStreamSource(0, context.Vector2Buffer, 8);
		Draw(device, this.fillTechnique, parameters.FillRect, parameters.Transform * world, 0xffffffff, PrimitiveType.TriangleStrip, 2);
		if (parameters.IsEnabled)
		{
			device.SetStreamSource(0, this.outlineBuffer, 8);
			Draw(device, this.outlineTechnique, parameters.OutlineRect, parameters.Transform * world, 0xffd3d3d3, PrimitiveType.LineStrip, 4);
		}
	}

	private void Draw(Device device, EffectTechnique technique, Rect2D rect, Matrix4 world, uint color, PrimitiveType type, uint count)
	{
		var rectMatrix = Matrix4.Scaling(rect.Size.X, rect.Size.Y, 1) * Matrix4.Translation(rect.Origin.X, rect.Origin.Y, 0);
		this.colorParameter.SetValue(ColorConverter.ToDirect3DColor(color));
		this.worldParameter.SetValue(GeometryConverter.ToDirect3D(rectMatrix * world));
		this.effect.Technique = technique;
		this.effect.Begin();
		try
		{
			foreach (var pass in technique.Passes)
			{
				pass.Begin();
				device.DrawPrimitives(type, 0, count);
				pass.End();
			}
		}
		finally
		{
			this.effect.End();
		}
	}

	private void Dispose(bool disposing)
	{
		if (!disposing)
			return;
		if (this.effect != null)
		{
			this.effect.Dispose();
			this.effect = null;
		}
		if (this.outlineBuffer != null)
		{
			this.outlineBuffer.Dispose();
			this.outlineBuffer = null;
		}
		this.colorParameter = this.worldParameter = null;
		this.fillTechnique = this.outlineTechnique = null;
	}

	public void Dispose()
	{
		if (this.isDisposed)
			return;
		this.isDisposed = true;
		Dispose(true);
		GC.SuppressFinalize(this);
	}

	/// <summary>描画する用紙の範囲と変換行列を表します。</summary>
	public sealed class RenderParams
	{
		// 用紙の枠を表示するかどうか
		public bool IsEnabled;
		// 中心を原点に移した用紙の範囲
		public Rect2D FillRect;
		// 中心を原点に移した印刷範囲
		public Rect2D OutlineRect;
		// 画面のローカル座標からワールド座標への変換行列
		public Matrix4 Transform;

		public RenderParams Clone()
		{
			return new RenderParams
			{
				IsEnabled = IsEnabled,
				FillRect = FillRect,
				OutlineRect = OutlineRect,
				Transform = Transform,
			};
		}
	}
}
