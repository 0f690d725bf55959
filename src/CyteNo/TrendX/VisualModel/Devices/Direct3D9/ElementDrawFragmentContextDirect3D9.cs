using CyteNo.TrendX.Graphics.Direct3D9;
using CyteNo.TrendX.Math.Geometry;
using CyteNo.TrendX.VisualModel.Base3D;
using Direct3DVector4 = CyteNo.TrendX.Graphics.Direct3D.Vector4;

namespace CyteNo.TrendX.VisualModel.Devices.Direct3D9
{
	/// <summary>
	/// Direct3D 9 の描画フラグメントが描画面へ描画するときに使う、デバイス、行列、単位図形と描画の状態を提供します。
	/// </summary>
	public sealed class ElementDrawFragmentContextDirect3D9 : ElementDrawFragmentContext3D
	{
		// Direct3D 9 のデバイスが持つ切断面の数
		const int MaxClipPlanes = 6;

		RenderSurface surface;

		/// <summary>描画している描画面のデバイスを保持する描画コンテキストを取得します。</summary>
		internal Direct3DRenderContext RenderContext
		{
			get { return this.surface.Target; }
		}

		/// <summary>Direct3D 9 のデバイスを取得します。</summary>
		public Device Device
		{
			get { return this.RenderContext.ActiveDevice; }
		}

		/// <summary>断面座標系から描画用の射影座標系への変換行列を取得します。</summary>
		public Matrix4 SectionRenderMatrix
		{
			get { return this.RenderMatrix; }
		}

		/// <summary>単位正方形の四隅を持つ頂点バッファーを取得します。</summary>
		public VertexBuffer UnitVertexBuffer2
		{
			get { return this.RenderContext.Vector2Buffer; }
		}

		/// <summary><see cref="UnitVertexBuffer2"/> の頂点宣言を取得します。</summary>
		public VertexDeclaration UnitVertexDeclaration2
		{
			get { return this.RenderContext.Vector2Declaration; }
		}

		/// <summary>ビューの大きさと行列をビューから写します。</summary>
		/// <param name="view">描画するビュー。</param>
		public void SetView(View3D view)
		{
			var camera = view.Camera;
			var sectionMatrix = view.ViewMatrix;
			var deviceSize = view.DeviceSize;
			var screenToDevice = view.DeviceToScreenMatrix;
			screenToDevice.Invert();
			this.SetViewport(deviceSize,
				Matrix4.Scaling(deviceSize.X / 2, -deviceSize.Y / 2, 1) * Matrix4.Translation(deviceSize.X / 2, deviceSize.Y / 2, 0),
				view.SectionRenderMatrix,
				sectionMatrix.LocalToWorld * camera.WorldToViewMatrix,
				camera.ViewToWorldMatrix * sectionMatrix.WorldToLocal,
				camera.ViewToProjectionMatrix,
				camera.IsPerspective,
				screenToDevice,
				camera.EyeVector,
				null);
		}

		/// <summary>
		/// 描画面へ描画を始めます。<see langword="true"/> を返したときは、同じスレッドで <see cref="EndDraw"/> を呼びます。
		/// </summary>
		/// <param name="surface">描画する描画面。</param>
		/// <returns>描画を始めた場合は <see langword="true"/>。描画面がないか、デバイスが使えない場合は <see langword="false"/>。</returns>
		internal bool BeginDraw(RenderSurface surface)
		{
			if (surface == null)
				return false;
			if (!surface.Target.BeginRegistration(surface, this.DevicePixelWidth, this.DevicePixelHeight))
				return false;
			this.surface = surface;
			return true;
		}

		/// <summary>描画面への描画を終えます。</summary>
		internal void EndDraw()
		{
			var current = this.surface;
			this.surface = null;
			current.Target.EndRegistration(current);
		}

		/// <summary>
		/// 描画条件が透明な部分だけを描く (深度を書き込まない) ものかどうかを返します。
		/// </summary>
		/// <param name="condition">描画フラグメントの描画条件。</param>
		public bool DrawsTransparent(ElementDrawCondition3D condition)
		{
			return condition == ElementDrawCondition3D.Transparency;
		}

		/// <summary>
		/// ビューの切断面で描画を切り取るかどうかを決めます。切り取る場合は切断面をデバイスの切断面に設定します。
		/// </summary>
		/// <param name="enables">切り取る場合は <see langword="true"/>。</param>
		public void ActivateClipArea(bool enables = true)
		{
			var device = this.Device;
			var mask = 0;
			var planes = enables ? this.ClipArea : null;
			for (int i = 0; planes != null && i < planes.Count && i < MaxClipPlanes; i++)
			{
				var plane = planes[i];
				if (!plane.HasValue)
					continue;
				var normal = plane.Value.Normal;
				device.ClipPlanes[i] = new Direct3DVector4((float)normal.X, (float)normal.Y, (float)normal.Z, (float)plane.Value.Offset);
				mask |= 1 << i;
			}
			device.RenderState.ClipPlaneEnable = mask;
		}

		/// <summary>ブラシのフラグメントからデバイスのブラシを作成します。</summary>
		/// <param name="brush">ブラシのフラグメント。</param>
		/// <returns>ブラシ。フラグメントが <see langword="null"/> か、ブラシを作れない場合は <see langword="null"/>。</returns>
		public ElementBrushDirect3D9 CreateBrush(ElementBrushFragmentDirect3D9 brush)
		{
			return brush != null ? brush.CreateBrush(this) : null;
		}
	}
}
