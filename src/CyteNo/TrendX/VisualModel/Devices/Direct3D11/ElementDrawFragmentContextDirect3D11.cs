using System;
using System.Collections.Generic;
using CyteNo.TrendX.Graphics.Direct3D;
using CyteNo.TrendX.Graphics.Direct3D11;
using CyteNo.TrendX.Math.Geometry;
using CyteNo.TrendX.VisualModel.Base3D;
using Microsoft.WindowsAPICodePack.DirectX.Direct3D;
using Microsoft.WindowsAPICodePack.DirectX.Direct3D11;
using Direct3DMatrix = CyteNo.TrendX.Graphics.Direct3D.Matrix;
using Direct3DVector2 = CyteNo.TrendX.Graphics.Direct3D.Vector2;
using Direct3DVector4 = CyteNo.TrendX.Graphics.Direct3D.Vector4;
using Matrix2D = CyteNo.TrendX.Math.Geometry.Matrix2D;
using Vector2 = CyteNo.TrendX.Math.Geometry.Vector2;
using Vector3 = CyteNo.TrendX.Math.Geometry.Vector3;
using Vector4 = CyteNo.TrendX.Math.Geometry.Vector4;

namespace CyteNo.TrendX.VisualModel.Devices.Direct3D11
{
	/// <summary>
	/// Direct3D 11 の描画フラグメントが描画に使う、デバイス、変換行列、共通の定数バッファー、型リソースと、
	/// ビューから写したシート、ホームエリア、グリッド、カーソルの情報を提供します。
	/// </summary>
	public class ElementDrawFragmentContextDirect3D11 : ElementDrawFragmentContext3D
	{
		/// <summary>すべてのシェーダーが "Common" として読む定数です。</summary>
		struct CommonConstants
		{
			public Direct3DMatrix Transform;
			public Direct3DMatrix View;
			public Direct3DVector4 Light;
			public Direct3DVector2 ViewportSize;
			float padding0;
			float padding1;
		}

		readonly Dictionary<Type, ElementDrawFragmentTypeResourceDirect3D11> typeResources = new Dictionary<Type, ElementDrawFragmentTypeResourceDirect3D11>();
		Stack<Matrix4> transformStack;
		Matrix4 currentTransform = Matrix4.Identity;
		bool transformActivated;
		ConstantBuffer<CommonConstants> commonConstantBuffer;
		DeviceRenderTargetContext renderTargetContext;

		/// <summary>描画している描画先のコンテキストを取得します。描画していない間は <see langword="null"/> です。</summary>
		public DeviceRenderTargetContext RenderTargetContext
		{
			get { return this.renderTargetContext; }
		}

		/// <summary>デバイスを保持する描画コンテキストを取得します。</summary>
		public DeviceRenderContext RenderContext
		{
			get { return this.renderTargetContext.RenderContext; }
		}

		/// <summary>Direct3D 11 のデバイスを取得します。</summary>
		public D3DDevice D3d11Device
		{
			get { return this.renderTargetContext.D3d11Device; }
		}

		/// <summary>描画に使うデバイスコンテキストを取得します。</summary>
		public DeviceContext D3d11Context
		{
			get { return this.renderTargetContext.D3d11Context; }
		}

		/// <summary>デバイスの機能レベルを取得します。</summary>
		public FeatureLevel FeatureLevel
		{
			get { return this.RenderContext.FeatureLevel; }
		}

		/// <summary>すべてのシェーダーが共有する定数バッファー (変換行列、ビュー行列、光源、ビューポート) を取得します。</summary>
		public D3DBuffer CommonConstantBuffer
		{
			get { return this.commonConstantBuffer.Buffer; }
		}

		/// <summary>描画するシートの情報を取得します。シートを描画しない場合は <see langword="null"/> です。</summary>
		internal SheetSnapshot SheetSource { get; private set; }

		/// <summary>描画するホームエリアの情報を取得します。描画しない場合は <see langword="null"/> です。</summary>
		internal HomeAreaSource2 HomeAreaSource { get; private set; }

		/// <summary>描画するグリッドの情報を取得します。描画しない場合は <see langword="null"/> です。</summary>
		internal GridSnapshot GridSource { get; private set; }

		/// <summary>
		/// 描画する三次元の背景の情報を取得または設定します。背景を描く描画が設定し、描画しない場合は <see langword="null"/> です。
		/// </summary>
		internal BackgroundSource2 BackgroundSource { get; set; }

		/// <summary>描画するスナップのカーソルの情報を取得します。描画しない場合は <see langword="null"/> です。</summary>
		internal SnapOverlay SystemCursorSource { get; private set; }

		/// <summary>描画するカメラの回転中心の印の情報を取得します。描画しない場合は <see langword="null"/> です。</summary>
		internal SnapMarkerInfo CameraSource { get; private set; }

		/// <summary>
		/// ビューの大きさ、行列と、シート、ホームエリア、カメラの印の情報をビューから写します。
		/// スナップの結果があればグリッドとカーソルの情報も写します。
		/// </summary>
		/// <param name="view">描画するビュー。</param>
		/// <param name="snapResult">スナップの結果。ない場合は <see langword="null"/>。</param>
		public void SetView(View3D view, SnapResult snapResult)
		{
			var camera = view.Camera;
			var sectionMatrix = view.ViewMatrix;
			var deviceSize = view.DeviceSize;
			var projectionToDevice = Matrix4.Scaling(deviceSize.X / 2, -deviceSize.Y / 2, 1) * Matrix4.Translation(deviceSize.X / 2, deviceSize.Y / 2, 0);
			var screenToDevice = view.DeviceToScreenMatrix;
			screenToDevice.Invert();
			var eye = camera.EyeVector;
			this.SetViewport(deviceSize,
				projectionToDevice,
				view.SectionRenderMatrix,
				sectionMatrix.LocalToWorld * camera.WorldToViewMatrix,
				camera.ViewToWorldMatrix * sectionMatrix.WorldToLocal,
				camera.ViewToProjectionMatrix,
				camera.IsPerspective,
				screenToDevice,
				eye,
				null);

			this.SheetSource = SheetSnapshot.Create(view);
			this.HomeAreaSource = HomeAreaSource2.Create(view);
			this.CameraSource = SnapMarkerInfo.Create(view);
			this.GridSource = snapResult != null ? GridSnapshot.Create(view, snapResult, true) : null;
			this.SystemCursorSource = snapResult != null ? SnapOverlay.Create(view, snapResult) : null;
		}

		/// <summary>描画先へ描画を始めます。変換行列は断面座標系に戻ります。</summary>
		/// <param name="renderTargetContext">描画先のコンテキスト。</param>
		public void BeginDraw(DeviceRenderTargetContext renderTargetContext)
		{
			this.renderTargetContext = renderTargetContext;
			renderTargetContext.Resize(this.DevicePixelWidth, this.DevicePixelHeight);
			if (this.commonConstantBuffer == null)
				this.commonConstantBuffer = new ConstantBuffer<CommonConstants>(renderTargetContext.D3d11Device, true);

			if (this.transformStack != null)
				this.transformStack.Clear();
			this.currentTransform = Matrix4.Identity;
			this.transformActivated = false;
		}

		/// <summary>描画を終えます。</summary>
		public void EndDraw()
		{
			this.D3d11Context.Flush();
			this.renderTargetContext = null;
		}

		/// <summary>
		/// 要素の座標系から現在の座標系への変換行列を重ねます。<see cref="PopTransform"/> で元に戻します。
		/// </summary>
		/// <param name="matrix">重ねる変換行列。</param>
		public void PushTransform(Matrix4 matrix)
		{
			if (this.transformStack == null)
				this.transformStack = new Stack<Matrix4>();
			this.transformStack.Push(this.currentTransform);
			this.currentTransform = matrix * this.currentTransform;
			this.transformActivated = false;
		}

		/// <summary>最後に重ねた変換行列を取り除きます。</summary>
		public void PopTransform()
		{
			this.currentTransform = this.transformStack.Pop();
			this.transformActivated = false;
		}

		/// <summary>現在の変換行列を共通の定数バッファーへ書き込みます。変わっていなければ何もしません。</summary>
		public void ActivateTransform()
		{
			if (this.transformActivated)
				return;

			var constants = new CommonConstants
			{
				Transform = GeometryConverter.ToDirect3D(this.currentTransform * this.RenderMatrix),
				View = GeometryConverter.ToDirect3D(this.ViewMatrix),
				Light = GeometryConverter.ToDirect3D(new Vector4(this.LightVector, 0)),
				ViewportSize = new Direct3DVector2(this.renderTargetContext.ViewportWidth, this.renderTargetContext.ViewportHeight),
			};
			this.commonConstantBuffer.SetData(this.D3d11Context, constants);
			this.transformActivated = true;
		}

		/// <summary>型リソースを取得します。初めて求められた型はここで作成し、このコンテキストが破棄されるまで保持します。</summary>
		/// <typeparam name="T">型リソースの型。</typeparam>
		public T GetElementTypeResource<T>() where T : ElementDrawFragmentTypeResourceDirect3D11, new()
		{
			ElementDrawFragmentTypeResourceDirect3D11 resource;
			if (!this.typeResources.TryGetValue(typeof(T), out resource))
			{
				resource = new T();
				resource.Attach(this);
				resource.Keep();
				this.typeResources.Add(typeof(T), resource);
			}
			return (T)resource;
		}

		/// <summary>ブラシのフラグメントからデバイスのブラシを作成します。</summary>
		/// <param name="brush">ブラシのフラグメント。</param>
		/// <returns>ブラシ。フラグメントが <see langword="null"/> か、ブラシを作れない場合は <see langword="null"/>。</returns>
		public ElementBrushDirect3D11 CreateBrush(ElementBrushFragmentDirect3D11 brush)
		{
			return brush != null ? brush.CreateBrush(this) : null;
		}

		/// <summary>型リソースと共通の定数バッファーを破棄します。</summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				foreach (var resource in this.typeResources.Values)
					resource.Unkeep();
				this.typeResources.Clear();
				if (this.commonConstantBuffer != null)
				{
					this.commonConstantBuffer.Dispose();
					this.commonConstantBuffer = null;
				}
			}
			base.Dispose(disposing);
		}
	}
}
