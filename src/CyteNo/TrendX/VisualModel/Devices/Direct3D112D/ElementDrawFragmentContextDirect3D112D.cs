using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using CyteNo.TrendX.Graphics.Direct3D11;
using CyteNo.TrendX.Math.Geometry;
using CyteNo.TrendX.Math.Geometry2D;
using CyteNo.TrendX.VisualModel.Base2D;
using Microsoft.WindowsAPICodePack.DirectX.Direct2D1;
using Microsoft.WindowsAPICodePack.DirectX.Direct3D11;
using D2DRenderTarget = Microsoft.WindowsAPICodePack.DirectX.Direct2D1.RenderTarget;
using D3DMatrix = CyteNo.TrendX.Graphics.Direct3D.Matrix;
using D3DVector2 = CyteNo.TrendX.Graphics.Direct3D.Vector2;
using Direct2DGeometryConverter = CyteNo.TrendX.Graphics.Direct2D1.GeometryConverter;
using Direct3DGeometryConverter = CyteNo.TrendX.Graphics.Direct3D.GeometryConverter;

namespace CyteNo.TrendX.VisualModel.Devices.Direct3D112D
{
	/// <summary>
	/// 要素の描画断片（<see cref="ElementDrawFragmentDirect3D112D"/>）を、Direct3D 11 と Direct2D を混ぜて描画するときの状態を表します。
	/// 描画先、座標変換の積み重ね、ペンとブラシの作成、図形の描画クラス、共通の定数バッファと頂点バッファを持ちます。
	/// </summary>
	public abstract class ElementDrawFragmentContextDirect3D112D : ElementDrawFragmentContext2D
	{
		/// <summary>デバイスの座標で安全に描ける大きさ（ピクセル）。</summary>
		private const double MaximumSafeSize = 100000d;

		/// <summary>これ以上の大きさ（デバイスのピクセル）の図形は描画しません。</summary>
		private const double MaximumOperationalSize = 1e7;

		/// <summary>平行移動せずに描ける座標の範囲。</summary>
		private const double MaximumCoordinate = 1e6;

		/// <summary>点線の模様がこれより短い（デバイスのピクセル）と、実線で描きます。</summary>
		private const double MinimumDashPeriod = 2d;

		private readonly GeometryDrawers drawers;
		private readonly Dictionary<Type, ElementDrawFragmentTypeResource> typeResources = new Dictionary<Type, ElementDrawFragmentTypeResource>();
		private Stack<Matrix2D> transformStack;
		private Matrix2D transform = Matrix2D.Identity;
		private DeviceRenderTargetContext renderTargetContext;
		private ConstantBuffer<CommonParameter> commonConstantBuffer;

		/// <summary>新しい描画断片コンテキストを初期化します。</summary>
		/// <param name="drawsDumbly">ダムな描画モード（切り抜かず、すべてを Direct2D で描く）かどうか。</param>
		protected ElementDrawFragmentContextDirect3D112D(bool drawsDumbly)
			: base(drawsDumbly)
		{
			this.drawers = new GeometryDrawers(this);
		}

		#region デバイス

		/// <summary>描画している描画先のコンテキストを取得します。描画していないときは <see langword="null"/> です。</summary>
		public DeviceRenderTargetContext RenderTargetContext
		{
			get { return this.renderTargetContext; }
		}

		/// <summary>デバイスのコンテキストを取得します。</summary>
		public DeviceRenderContext RenderContext
		{
			get { return this.renderTargetContext.RenderContext; }
		}

		/// <summary>Direct3D 11 のデバイスを取得します。</summary>
		public D3DDevice D3d11Device
		{
			get { return this.RenderContext.D3d11Device; }
		}

		/// <summary>Direct3D 11 のデバイス コンテキストを取得します。</summary>
		public DeviceContext D3d11Context
		{
			get { return this.renderTargetContext.D3d11Context; }
		}

		/// <summary>描画先の面へ描く Direct2D の描画先を取得します。</summary>
		public D2DRenderTarget D2dRenderTarget
		{
			get { return this.renderTargetContext.RenderTarget.D2dRenderTarget; }
		}

		/// <summary>Direct2D のファクトリを取得します。</summary>
		public D2DFactory D2dFactory
		{
			get { return this.RenderContext.D2dFactory; }
		}

		/// <summary>WIC のファクトリを取得します。</summary>
		public Microsoft.WindowsAPICodePack.DirectX.WindowsImagingComponent.ImagingFactory ImagingFactory
		{
			get { return this.RenderContext.ImagingFactory; }
		}

		/// <summary>
		/// エフェクトに結び付ける共通の定数バッファを取得します。セグメントの座標からクリップ空間への変換行列、デバイスの大きさ、
		/// デバイスの 1 ピクセルのセグメント上の長さを、この順に持ちます。
		/// </summary>
		public D3DBuffer CommonConstantBuffer
		{
			get { return this.CommonConstantBufferCore.Buffer; }
		}

		/// <summary>図形を Direct3D 11 で描くかどうかを取得します。<see langword="false"/> なら Direct2D で描きます。</summary>
		public bool DrawsNatively
		{
			get { return this.drawers.DrawsNatively; }
		}

		/// <summary>図形の描画クラスの集合を取得します。</summary>
		internal GeometryDrawers Drawers
		{
			get { return this.drawers; }
		}

		#endregion

		#region 描画の開始と終了

		/// <summary>描画先への描画を始めます。座標変換と描画状態を初めに戻します。</summary>
		/// <param name="renderTarget">描画先。</param>
		/// <param name="clears">描画先を透明に消してから描くかどうか。</param>
		protected void PrepareForRenderTarget(DeviceRenderTarget renderTarget, bool clears)
		{
			this.renderTargetContext = renderTarget.Context;
			this.renderTargetContext.BeginDraw(renderTarget, clears);
			this.ResetTransforms();
			this.drawers.ResetGeometryMode(renderTarget);
			this.drawers.ResetBlendMode(renderTarget);
		}

		/// <summary>描画先への描画を終えます。Direct2D の描画を閉じ、命令を送り出します。</summary>
		/// <param name="renderTarget">描画先。</param>
		/// <param name="flushes">命令をデバイスへ送り出すかどうか。</param>
		/// <param name="waits">送り出した命令が終わるまで待つかどうか。</param>
		protected void CompleteRenderTarget(DeviceRenderTarget renderTarget, bool flushes, bool waits)
		{
			try
			{
				this.drawers.ResetGeometryMode(renderTarget);
				this.drawers.ResetBlendMode(renderTarget);
				this.drawers.Flush(renderTarget, flushes, waits);
			}
			finally
			{
				renderTarget.Context.EndDraw();
				this.renderTargetContext = null;
			}
		}

		/// <summary>ここまでに描いた図形の命令をデバイスへ送り出します。</summary>
		public void Flush()
		{
			this.drawers.Flush(this.renderTargetContext.RenderTarget, true, false);
		}

		/// <summary>Direct2D で描く前に、現在の座標変換と描画品質を Direct2D の描画先へ設定します。</summary>
		/// <param name="renderTargetContext">描画先のコンテキスト。</param>
		internal void ApplyDirect2DState(DeviceRenderTargetContext renderTargetContext)
		{
			D2DRenderTarget renderTarget = renderTargetContext.RenderTarget.D2dRenderTarget;
			renderTarget.Transform = Direct2DGeometryConverter.ToDirect2D(this.transform);
			renderTarget.AntiAliasMode = AntiAliasMode.PerPrimitive;
		}

		/// <summary>Direct3D 11 で描く前に、現在の座標変換を共通の定数バッファへ書き込み、ビューポートを設定します。</summary>
		/// <param name="renderTargetContext">描画先のコンテキスト。</param>
		internal void ApplyDirect3DState(DeviceRenderTargetContext renderTargetContext)
		{
			this.SetRasterizerState(renderTargetContext);
			this.WriteCommonConstants(renderTargetContext.D3d11Context);
		}

		/// <summary>描画先の全体を描くビューポートを設定します。独自の描画がビューポートを変えた後に戻します。</summary>
		/// <param name="renderTargetContext">描画先のコンテキスト。</param>
		public void SetRasterizerState(DeviceRenderTargetContext renderTargetContext)
		{
			var viewport = new Viewport { Width = renderTargetContext.SurfaceWidth, Height = renderTargetContext.SurfaceHeight, MaxDepth = 1f };
			renderTargetContext.D3d11Context.RS.Viewports = new[] { viewport };
		}

		#endregion

		#region 座標変換

		/// <summary>セグメントの座標をデバイスの座標（ピクセル）へ変換する、現在の行列を取得します。</summary>
		public Matrix2D Transform
		{
			get { return this.transform; }
		}

		/// <summary>座標変換の積み重ねを捨て、セグメントからデバイスへの行列に戻します。</summary>
		private void ResetTransforms()
		{
			if (this.transformStack != null)
				this.transformStack.Clear();

			this.transform = this.SectionToDeviceMatrix;
		}

		/// <summary>
		/// 座標変換を積み重ねます。指定した行列は現在の行列より先にかかります。<see cref="PopTransform"/> で戻します。
		/// </summary>
		/// <param name="matrix">行列。</param>
		public void PushTransform(Matrix2D matrix)
		{
			if (this.transformStack == null)
				this.transformStack = new Stack<Matrix2D>();

			this.transformStack.Push(this.transform);
			this.transform = matrix * this.transform;
			this.ActivateTransform();
		}

		/// <summary>平行移動を積み重ねます。</summary>
		/// <param name="translation">平行移動の量。</param>
		public void PushTransform(Vector2 translation)
		{
			this.PushTransform(Matrix2D.Translation(translation));
		}

		/// <summary>最後に積み重ねた座標変換を戻します。</summary>
		public void PopTransform()
		{
			this.transform = this.transformStack.Pop();
			this.ActivateTransform();
		}

		/// <summary>現在の座標変換を、描画中のデバイス（定数バッファと Direct2D の描画先）へ反映します。</summary>
		public void ActivateTransform()
		{
			if (this.renderTargetContext == null || this.renderTargetContext.RenderTarget == null)
				return;

			this.ApplyDirect2DState(this.renderTargetContext);
			if (this.renderTargetContext.UsesDirect3D)
				this.WriteCommonConstants(this.renderTargetContext.D3d11Context);
		}

		private void WriteCommonConstants(DeviceContext context)
		{
			DeviceRenderTargetContext target = this.renderTargetContext;
			double width = target.SurfaceWidth;
			double height = target.SurfaceHeight;
			// Device pixels (y down) map to clip space (y up): (0, 0) goes to (-1, 1) and (width,
			// height) to (1, -1).
			var deviceToClip = new Matrix2D(2d / width, 0d, 0d, -2d / height, -1d, 1d);
			var constants = new CommonParameter
			{
				SectionToClip = Direct3DGeometryConverter.ToDirect3D(this.transform * deviceToClip),
				DeviceSize = new D3DVector2((float)width, (float)height),
				PixelLength = (float)this.DeviceToSectionScaling,
			};
			this.CommonConstantBufferCore.SetData(context, constants);
		}

		private ConstantBuffer<CommonParameter> CommonConstantBufferCore
		{
			get
			{
				if (this.commonConstantBuffer == null)
					this.commonConstantBuffer = new ConstantBuffer<CommonParameter>(this.D3d11Device, true);

				return this.commonConstantBuffer;
			}
		}

		#endregion

		#region 描画状態と頂点バッファ

		/// <summary>描画断片が独自に組み立てる描画状態へ切り替えます。型と識別子が同じ間は組み立て直しません。</summary>
		/// <param name="type">描画状態を組み立てる型。</param>
		/// <param name="tag">型の中で描画状態を区別する識別子。</param>
		/// <param name="setsCommonVertex0">スロット 0 に共通の頂点バッファを結び付けるかどうか。</param>
		/// <param name="setsCommonVertex1">スロット 1 に共通の頂点バッファを結び付けるかどうか。</param>
		/// <returns>描画状態を組み立て直す必要がある場合は <see langword="true"/>。</returns>
		public bool SetGeometryMode(Type type, uint tag, bool? setsCommonVertex0 = null, bool? setsCommonVertex1 = null)
		{
			return this.drawers.SetCustomGeometryMode(type, tag, setsCommonVertex0, setsCommonVertex1);
		}

		/// <summary>Direct2D で描く状態へ切り替えます。</summary>
		public void SetDirect2DGeometryMode()
		{
			this.drawers.SetDirect2DGeometryMode();
		}

		/// <summary>色の合成方法を設定します。</summary>
		public void SetBlendMode(BlendMode blendMode)
		{
			this.drawers.SetBlendMode(blendMode);
		}

		/// <summary>アルファで合成するかどうかを設定します。</summary>
		public void SetBlendMode(bool blends)
		{
			this.drawers.SetBlendMode(blends);
		}

		/// <summary>ペンの色と点線に合う合成方法を設定します。</summary>
		public void SetBlendMode(ElementPenDirect3D112D pen)
		{
			this.drawers.SetBlendMode(pen);
		}

		/// <summary>合成方法の設定を忘れ、次の設定を必ずデバイスへ送ります。</summary>
		public void ResetBlendMode()
		{
			this.drawers.ResetBlendMode();
		}

		/// <summary>共通の頂点バッファが一度に持てる頂点の数を取得します。一回の書き込みはこれを超えられません。</summary>
		public uint CommonVertexMaxCount
		{
			get { return GeometryDrawers.CommonVertexMaxCount; }
		}

		/// <summary>共通の頂点バッファの空いた領域へ頂点を書き込むためのポインタを取得します。</summary>
		/// <typeparam name="T">頂点の型。</typeparam>
		/// <param name="count">書き込む頂点の数。</param>
		public IntPtr MapCommonVertexBuffer<T>(uint count)
			where T : struct
		{
			return this.drawers.MapCommonVertexBuffer<T>(count);
		}

		/// <summary>頂点の書き込みを終えます。</summary>
		/// <returns>書き込んだ最初の頂点の位置。</returns>
		public uint UnmapCommonVertexBuffer()
		{
			return this.drawers.UnmapCommonVertexBuffer();
		}

		/// <summary>形を描画する処理で切り抜きを重ねます。<see cref="PopClip"/> で取り除きます。</summary>
		/// <param name="drawClip">切り抜く形を描画する処理。</param>
		/// <param name="excludes">形の内側を除くなら <see langword="true"/>、内側だけを描くなら <see langword="false"/>。</param>
		public void PushClip(Action drawClip, bool excludes)
		{
			this.drawers.PushClip(drawClip, excludes);
		}

		/// <summary>最後に重ねた切り抜きを取り除きます。</summary>
		public void PopClip()
		{
			this.drawers.PopClip();
		}

		/// <summary>型ごとに一つ作る描画の資源を取得します。初めて求められたときに作成し、<see cref="DisposeResources"/> まで使い回します。</summary>
		/// <typeparam name="T">資源の型。</typeparam>
		public T GetElementTypeResource<T>()
			where T : ElementDrawFragmentTypeResource, new()
		{
			ElementDrawFragmentTypeResource resource;
			if (!this.typeResources.TryGetValue(typeof(T), out resource))
			{
				resource = new T();
				resource.Attach(this);
				this.typeResources.Add(typeof(T), resource);
			}

			return (T)resource;
		}

		/// <summary>描画クラス、型ごとの資源、共通のバッファを解放します。次の描画で作り直されます。</summary>
		public void DisposeResources()
		{
			foreach (ElementDrawFragmentTypeResource resource in this.typeResources.Values)
				resource.Destroy();
			this.typeResources.Clear();

			this.drawers.DisposeResources();

			if (this.commonConstantBuffer != null)
			{
				this.commonConstantBuffer.Dispose();
				this.commonConstantBuffer = null;
			}
		}

		/// <summary>描画状態が持つ資源を解放します。</summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
				this.DisposeResources();

			base.Dispose(disposing);
		}

		#endregion

		#region ブラシとペン

		/// <summary>単色のブラシを作成します。色が透明なら <see langword="null"/> を返します。</summary>
		/// <param name="color">色（ARGB）。</param>
		public ElementBrushDirect3D112D CreateSolidBrush(uint color)
		{
			// Only the alpha byte decides: 0x00FF0000 makes no brush.
			if ((color & 0xFF000000u) == 0u)
				return null;

			var fragment = new SolidElementBrushFragmentDirect3D112D(0u, color);
			return fragment.CreateBrush(this, Vector2.Zero, null);
		}

		/// <summary>ブラシの情報から、要素の位置に合わせたブラシを作成します。</summary>
		/// <param name="brushFragment">ブラシの情報。<see langword="null"/> なら <see langword="null"/> を返します。</param>
		/// <param name="elementPosition">要素の位置。</param>
		/// <param name="translation">座標の平行移動。</param>
		public ElementBrushDirect3D112D CreateBrush(ElementBrushFragmentDirect3D112D brushFragment, Vector2 elementPosition, Vector2? translation)
		{
			if (brushFragment == null)
				return null;

			// A solid brush does not depend on where the element is.
			if (brushFragment is SolidElementBrushFragmentDirect3D112D)
				return brushFragment.CreateBrush(this, Vector2.Zero, null);

			return brushFragment.CreateBrush(this, elementPosition, translation);
		}

		/// <summary>ペンの情報から、描画の制限に合わせたペンを作成します。</summary>
		/// <param name="penFragment">ペンの情報。<see langword="null"/> なら <see langword="null"/> を返します。</param>
		/// <param name="drawRestriction">描画の制限。</param>
		public ElementPenDirect3D112D CreatePen(ElementPenFragmentDirect3D112D penFragment, DrawRestrictionDirect3D112D drawRestriction)
		{
			if (penFragment == null)
				return null;

			if ((drawRestriction & DrawRestrictionDirect3D112D.Invisible) != 0)
				return null;

			// A dash pattern shorter than the device can show is drawn as a solid line.
			if ((drawRestriction & DrawRestrictionDirect3D112D.TooSmall) != 0 && !penFragment.IsEraser)
				return new ElementPenDirect3D112D(null, penFragment.BackgroundColor, penFragment.ForegroundColor);

			return penFragment.CreatePen();
		}

		/// <summary>単色の実線のペンを作成します。色が透明なら <see langword="null"/> を返します。</summary>
		/// <param name="color">色（ARGB）。</param>
		public ElementPenDirect3D112D CreatePen(uint color)
		{
			if ((color & 0xFF000000u) == 0u)
				return null;

			return new ElementPenDirect3D112D(color);
		}

		/// <summary>ペンの情報から、制限なしでペンを作成します。</summary>
		public ElementPenDirect3D112D CreatePen(ElementPenFragmentDirect3D112D penFragment)
		{
			return this.CreatePen(penFragment, DrawRestrictionDirect3D112D.None);
		}

		/// <summary>ブラシとペンを作成します。どちらも作成できなければ <see langword="null"/> を返します。</summary>
		public ElementBrushAndPenDirect3D112D CreateBrushAndPen(ElementBrushFragmentDirect3D112D brushFragment, ElementPenFragmentDirect3D112D penFragment, Vector2 elementPosition, DrawRestrictionDirect3D112D drawRestriction, Vector2? translation)
		{
			ElementBrushDirect3D112D brush = this.CreateBrush(brushFragment, elementPosition, translation);
			ElementPenDirect3D112D pen = this.CreatePen(penFragment, drawRestriction);
			if (brush == null && pen == null)
				return null;

			return new ElementBrushAndPenDirect3D112D(brush, pen);
		}

		/// <summary>制限なしでブラシとペンを作成します。</summary>
		public ElementBrushAndPenDirect3D112D CreateBrushAndPen(ElementBrushFragmentDirect3D112D brushFragment, ElementPenFragmentDirect3D112D penFragment, Vector2 elementPosition, Vector2? translation)
		{
			return this.CreateBrushAndPen(brushFragment, penFragment, elementPosition, DrawRestrictionDirect3D112D.None, translation);
		}

		#endregion

		#region 安全な描画

		/// <summary>大きさがデバイスの座標でどれだけになるかから、描画の制限を求めます。</summary>
		/// <param name="size">セグメントの座標での大きさ。</param>
		public DrawRestrictionDirect3D112D GetDrawRestriction(Vector2 size)
		{
			Rect2D bounds = new Rect2D(Vector2.Zero, size).GetTransformedRoughBounds(this.SectionToDeviceMatrix);
			double longer = System.Math.Max(bounds.Size.X, bounds.Size.Y);
			// Written as negated comparisons so that a NaN size is not drawn.
			if (!(longer < MaximumOperationalSize))
				return DrawRestrictionDirect3D112D.Invisible;

			if (longer < 1d)
				return DrawRestrictionDirect3D112D.TooSmall;

			return DrawRestrictionDirect3D112D.None;
		}

		/// <summary>ペンの点線の模様がデバイスの座標でどれだけになるかから、描画の制限を求めます。</summary>
		/// <param name="pen">ペンの情報。<see langword="null"/> なら制限はありません。</param>
		public DrawRestrictionDirect3D112D GetDrawRestriction(ElementPenFragmentDirect3D112D pen)
		{
			if (pen == null || pen.DashStyle == null || pen.DashStyle.Length == 0)
				return DrawRestrictionDirect3D112D.None;

			double period = 0d;
			foreach (double dash in pen.DashStyle)
				period += dash;

			// For example, a pattern of { 2, 2 } at a scale of 0.25 pixels per unit is one pixel
			// long and cannot show its gaps.
			if (period * this.SectionToDeviceScaling < MinimumDashPeriod)
				return DrawRestrictionDirect3D112D.TooSmall;

			return DrawRestrictionDirect3D112D.None;
		}

		/// <summary>
		/// 点がデバイスの精度で扱える範囲の外にあるとき、点を原点へ移す平行移動を返します。範囲の中なら <see langword="null"/> です。
		/// </summary>
		/// <param name="point">点。</param>
		public Vector2? GetSuitableTranslation(Vector2 point)
		{
			// Negated so that a NaN coordinate also yields a translation.
			if (!(point.X >= -MaximumCoordinate) || !(point.X <= MaximumCoordinate) || !(point.Y >= -MaximumCoordinate) || !(point.Y <= MaximumCoordinate))
				return -point;

			return null;
		}

		/// <summary>大きさを安全に描画できるかどうかを取得します。</summary>
		public bool IsSafeSize(Vector2 size)
		{
			return this.IsSafeSize(size, MaximumSafeSize);
		}

		/// <summary>縦横が同じ大きさを安全に描画できるかどうかを取得します。</summary>
		public bool IsSafeSize(double size)
		{
			return this.IsSafeSize(size, MaximumSafeSize);
		}

		/// <summary>線分を、安全に描ける部分に切り詰めます。描ける部分がなければ <see langword="null"/> です。</summary>
		public Line2D? GetSafeLine(Line2D line, ElementPenFragmentDirect3D112D pen)
		{
			return this.GetSafeLine(line, pen, MaximumSafeSize);
		}

		/// <summary>折れ線を、安全に描ける辺に切り詰めます。</summary>
		public ElementDrawFragmentContext2D.SafePolyline GetSafePolyline(Polyline2D polyline, ElementPenFragmentDirect3D112D pen)
		{
			return this.GetSafePolyline(polyline, pen, MaximumSafeSize);
		}

		/// <summary>多角形を、安全に描ける辺に切り詰めます。</summary>
		public ElementDrawFragmentContext2D.SafePolyline GetSafePolyline(Polygon2D polygon, ElementPenFragmentDirect3D112D pen)
		{
			return this.GetSafePolyline(polygon, pen, MaximumSafeSize);
		}

		#endregion

		#region 図形の描画

		/// <summary>線分を描画します。</summary>
		public void DrawLine(ElementPenDirect3D112D pen, Line2D line)
		{
			this.drawers.DrawLine(pen, line);
		}

		/// <summary>線分の列を描画します。</summary>
		public void DrawLines(ElementPenDirect3D112D pen, Line2D[] lines)
		{
			this.drawers.DrawLines(pen, lines);
		}

		/// <summary>長方形をペンで描画します。</summary>
		public void DrawRect(ElementPenDirect3D112D pen, Rect2D rect)
		{
			this.drawers.DrawRect(pen, rect);
		}

		/// <summary>長方形をブラシで塗り、ペンで縁取ります。</summary>
		public void DrawRect(ElementBrushAndPenDirect3D112D brushAndPen, Rect2D rect)
		{
			this.drawers.DrawRect(brushAndPen, rect);
		}

		/// <summary>回転した長方形をブラシで塗り、ペンで縁取ります。</summary>
		public void DrawRotatedRect(ElementBrushAndPenDirect3D112D brushAndPen, RotatedRect2D rotatedRect)
		{
			this.drawers.DrawRotatedRect(brushAndPen, rotatedRect);
		}

		/// <summary>長方形をブラシで塗ります。</summary>
		public void FillRect(ElementBrushDirect3D112D brush, Rect2D rect)
		{
			this.drawers.FillRect(brush, rect);
		}

		/// <summary>回転した長方形をブラシで塗ります。</summary>
		public void FillRotatedRect(ElementBrushDirect3D112D brush, RotatedRect2D rotatedRect)
		{
			this.drawers.FillRotatedRect(brush, rotatedRect);
		}

		/// <summary>円弧を描画します。</summary>
		public void DrawArc(ElementPenDirect3D112D pen, Arc2D arc)
		{
			this.drawers.DrawArc(pen, arc);
		}

		/// <summary>楕円弧を描画します。</summary>
		public void DrawEllipticalArc(ElementPenDirect3D112D pen, EllipticalArc2D ellipticalArc)
		{
			this.drawers.DrawEllipticalArc(pen, ellipticalArc);
		}

		/// <summary>円をブラシで塗り、ペンで縁取ります。</summary>
		public void DrawCircle(ElementBrushAndPenDirect3D112D brushAndPen, Circle2D circle)
		{
			this.drawers.DrawCircle(brushAndPen, circle);
		}

		/// <summary>楕円をブラシで塗り、ペンで縁取ります。</summary>
		public void DrawEllipse(ElementBrushAndPenDirect3D112D brushAndPen, Ellipse2D ellipse)
		{
			this.drawers.DrawEllipse(brushAndPen, ellipse);
		}

		/// <summary>ベジエ曲線を描画します。</summary>
		public void DrawBezier(ElementPenDirect3D112D pen, Bezier2D bezier)
		{
			this.drawers.DrawBezier(pen, bezier);
		}

		/// <summary>折れ線を描画します。</summary>
		public void DrawPolyline(ElementPenDirect3D112D pen, Vector2[] points, bool closes)
		{
			this.drawers.DrawPolyline(pen, points, closes);
		}

		/// <summary>連続したベジエ曲線を描画します。</summary>
		public void DrawPolyBezier(ElementPenDirect3D112D pen, Vector2[] points, bool closes)
		{
			this.drawers.DrawPolyBezier(pen, points, closes);
		}

		/// <summary>複合曲線を描画します。</summary>
		public void DrawPolyCurve(ElementPenDirect3D112D pen, PolyCurvePoint2D[] points, bool closes)
		{
			this.drawers.DrawPolyCurve(pen, points, closes);
		}

		/// <summary>多角形をブラシで塗り、ペンで縁取ります。</summary>
		public void DrawPolygon(ElementBrushAndPenDirect3D112D brushAndPen, Polygon2D polygon)
		{
			this.drawers.DrawPolygon(brushAndPen, polygon);
		}

		/// <summary>連続したベジエ曲線の領域をブラシで塗り、ペンで縁取ります。</summary>
		public void DrawPolyBezierArea(ElementBrushAndPenDirect3D112D brushAndPen, PolyBezierArea2D polyBezierArea)
		{
			this.drawers.DrawPolyBezierArea(brushAndPen, polyBezierArea);
		}

		/// <summary>複合曲線の領域をブラシで塗り、ペンで縁取ります。</summary>
		public void DrawPolyCurveArea(ElementBrushAndPenDirect3D112D brushAndPen, PolyCurveArea2D polyCurveArea)
		{
			this.drawers.DrawPolyCurveArea(brushAndPen, polyCurveArea);
		}

		/// <summary>穴の空いた複合曲線の領域をブラシで塗り、ペンで縁取ります。</summary>
		public void DrawHoledPolyCurveArea(ElementBrushAndPenDirect3D112D brushAndPen, HoledPolyCurveArea2D holedPolyCurveArea)
		{
			this.drawers.DrawHoledPolyCurveArea(brushAndPen, holedPolyCurveArea);
		}

		/// <summary>文字の並びを描画します。</summary>
		public void DrawGlyphRun(uint color, Font font, Font.Typefaces typefaces, Font.Typefaces fallbackTypefaces, TextAlignment alignment, IEnumerable<TextUtility.Glyph> glyphs, TextUtility.GlyphRange? glyphRange, RotatedRect2D alignmentRect, RotatedRect2D textRect)
		{
			this.drawers.DrawGlyphRun(color, font, typefaces, fallbackTypefaces, alignment, glyphs, glyphRange, alignmentRect, textRect);
		}

		#endregion

		/// <summary>共通の定数バッファの内容です。エフェクトの定数バッファは、この型の名前で結び付けます。</summary>
		[StructLayout(LayoutKind.Sequential)]
		internal struct CommonParameter
		{
			public D3DMatrix SectionToClip;
			public D3DVector2 DeviceSize;
			public float PixelLength;
			private float padding;
		}
	}
}
