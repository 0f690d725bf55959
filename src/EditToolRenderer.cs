using System;
using CyteNo.TrendX.Framework;
using CyteNo.TrendX.Graphics.Direct3D;
using CyteNo.TrendX.Graphics.Direct3D9;
using CyteNo.TrendX.Math.Geometry;
using Color = System.Windows.Media.Color;
using Direct3DVector2 = CyteNo.TrendX.Graphics.Direct3D.Vector2;
using Vector3 = CyteNo.TrendX.Math.Geometry.Vector3;

/// <summary>
/// Direct3D 9 のビューに、カメラが回転するときの中心の印 (システムカーソルの色の四角形) を描きます。
/// </summary>
internal sealed class EditToolRenderer : IDisposable
{
	// 印の一辺の半分 (ピクセル)
	private const float MarkerPixels = 15f;

	private Effect effect;
	private EffectParameter colorParameter;
	private EffectParameter positionParameter;
	private EffectParameter offsetParameter;
	private EffectParameter worldParameter;
	private EffectTechnique technique;
	private bool isDisposed;

	~EditToolRenderer()
	{
		Dispose(false);
	}

	private void EnsureEffect(Direct3DRenderContext context)
	{
		if (this.effect != null)
			return;

		this.effect = EffectUtility.CreateEffect(context.ActiveDevice, GetType(), "Shaders/Marker3D.fx", FxFlags.NotCloneable | FxFlags.LargeAddressAware);
		var parameters = this.effect.Parameters;
		this.colorParameter = parameters["Color"];
		this.positionParameter = parameters["Position"];
		this.offsetParameter = parameters["Offset"];
		this.worldParameter = parameters["World"];
		this.technique = this.effect.Techniques["Default"];
	}

	/// <summary>印を描きます。</summary>
	/// <param name="context">描画に使う描画コンテキスト。</param>
	/// <param name="data">印の色と位置。</param>
	/// <param name="world">ワールド座標系から描画用の射影座標系への変換行列。</param>
	public void Draw(Direct3DRenderContext context, EditToolData data, Matrix4 world)
	{
		if (context == null)
			throw new ArgumentNullException("context");
		if (data == null)
			throw new ArgumentNullException("data");

		EnsureEffect(context);
		var device = context.ActiveDevice;
		var viewport = device.Viewport;

		this.colorParameter.SetValue(ColorConverter.ToDirect3D(data.CursorColor));
		this.positionParameter.SetValue(GeometryConverter.ToDirect3D(data.ReferencePoint));
		this.offsetParameter.SetValue(new Direct3DVector2(MarkerPixels / (viewport.Width / 2f), MarkerPixels / (viewport.Height / 2f)));
		this.worldParameter.SetValue(GeometryConverter.ToDirect3D(world));

		device.SetStreamSource(0, context.Vector2Buffer, 8);
		device.SetVertexDeclaration(context.Vector2Declaration);

		this.effect.Technique = this.technique;
		this.effect.Begin();
		try
		{
			foreach (var pass in this.technique.Passes)
			{
				pass.Begin();
				device.DrawPrimitives(PrimitiveType.TriangleStrip, 0, 2);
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
		this.colorParameter = this.positionParameter = this.offsetParameter = this.worldParameter = null;
		this.technique = null;
	}

	public void Dispose()
	{
		if (this.isDisposed)
			return;
		this.isDisposed = true;
		Dispose(true);
		GC.SuppressFinalize(this);
	}

	/// <summary>描画する印の色と位置を表します。</summary>
	public sealed class EditToolData
	{
		// 印の色
		public Color CursorColor;
		// カメラの回転の中心
		public Vector3 ReferencePoint;

		public EditToolData Clone()
		{
			return new EditToolData
			{
				CursorColor = CursorColor,
				ReferencePoint = ReferencePoint,
			};
		}
	}
}
