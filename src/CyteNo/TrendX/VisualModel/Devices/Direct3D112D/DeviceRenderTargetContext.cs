using System;
using System.Collections.Generic;
using CyteNo.TrendX.Graphics.Direct2D1;
using Microsoft.WindowsAPICodePack.DirectX.Direct3D11;
using Microsoft.WindowsAPICodePack.DirectX.Graphics;

namespace CyteNo.TrendX.VisualModel.Devices.Direct3D112D
{
	/// <summary>
	/// 一つの大きさの描画先（<see cref="DeviceRenderTarget"/>）に共通する、描画の状態と資源を保持します。
	/// 描画中はデバイス コンテキストを占有し、Direct3D 11 と Direct2D の切り替え、ステンシルによる切り抜きを受け持ちます。
	/// </summary>
	public abstract class DeviceRenderTargetContext : IDisposable
	{
		/// <summary>入れ子にできる切り抜きの数（ステンシルのビット数）。</summary>
		private const int MaximumClipDepth = 8;

		private readonly DeviceRenderContext renderContext;
		private readonly int surfaceWidth;
		private readonly int surfaceHeight;
		private readonly bool usesDirect3D;
		private readonly Stack<Clip> clips = new Stack<Clip>();

		private DeviceRenderTarget renderTarget;
		private DeviceContextLock contextLock;
		private bool isDrawing;
		private bool drawsDirect2D;
		private Texture2D depthStencilTexture;
		private DepthStencilView depthStencilView;
		private BlendState maskBlendState;
		private readonly Dictionary<long, DepthStencilState> depthStencilStates = new Dictionary<long, DepthStencilState>();
		private bool isDisposed;

		/// <summary>描画先のコンテキストを初期化します。</summary>
		/// <param name="renderContext">デバイスのコンテキスト。</param>
		/// <param name="surfaceWidth">描画先の面の幅（ピクセル）。</param>
		/// <param name="surfaceHeight">描画先の面の高さ（ピクセル）。</param>
		/// <param name="scale">面のピクセルと、論理的なデバイスのピクセルの比。</param>
		/// <param name="usesDirect3D">Direct3D 11 で描画する（テクスチャとステンシルを持つ）描画先かどうか。</param>
		protected DeviceRenderTargetContext(DeviceRenderContext renderContext, int surfaceWidth, int surfaceHeight, double scale, bool usesDirect3D)
		{
			this.renderContext = renderContext;
			this.surfaceWidth = surfaceWidth;
			this.surfaceHeight = surfaceHeight;
			this.usesDirect3D = usesDirect3D;
		}

		/// <summary>デバイスのコンテキストを取得します。</summary>
		public DeviceRenderContext RenderContext
		{
			get { return this.renderContext; }
		}

		/// <summary>Direct3D 11 のデバイスを取得します。</summary>
		public D3DDevice D3d11Device
		{
			get { return this.renderContext.D3d11Device; }
		}

		/// <summary>Direct3D 11 のデバイス コンテキストを取得します。</summary>
		public DeviceContext D3d11Context
		{
			get
			{
				if (this.isDrawing)
					return this.contextLock.Context;

				using (var immediate = this.renderContext.ImmediateContext)
					return immediate.Context;
			}
		}

		/// <summary>描画先の面の幅（ピクセル）を取得します。</summary>
		public int SurfaceWidth
		{
			get { return this.surfaceWidth; }
		}

		/// <summary>描画先の面の高さ（ピクセル）を取得します。</summary>
		public int SurfaceHeight
		{
			get { return this.surfaceHeight; }
		}

		/// <summary>描画するデバイスの幅（ピクセル）を取得します。面の幅を超えません。</summary>
		public int DeviceWidth
		{
			get { return this.surfaceWidth; }
		}

		/// <summary>描画するデバイスの高さ（ピクセル）を取得します。面の高さを超えません。</summary>
		public int DeviceHeight
		{
			get { return this.surfaceHeight; }
		}

		/// <summary>Direct3D 11 で描画する描画先かどうかを取得します。</summary>
		public bool UsesDirect3D
		{
			get { return this.usesDirect3D; }
		}

		/// <summary>描画している描画先を取得します。描画していないときは <see langword="null"/> です。</summary>
		public DeviceRenderTarget RenderTarget
		{
			get { return this.renderTarget; }
		}

		#region 描画の開始と終了

		/// <summary>描画先への描画を始めます。デバイス コンテキストを占有し、描画先と切り抜きを結び付けます。</summary>
		/// <param name="renderTarget">描画先。</param>
		/// <param name="clears">描画先を透明に消してから描くかどうか。</param>
		internal void BeginDraw(DeviceRenderTarget renderTarget, bool clears)
		{
			this.contextLock = this.renderContext.ImmediateContext;
			this.isDrawing = true;
			this.renderTarget = renderTarget;
			this.drawsDirect2D = false;

			if (!this.usesDirect3D || renderTarget.D3d11RenderTarget == null)
			{
				if (clears)
				{
					renderTarget.D2dRenderTarget.BeginDraw();
					renderTarget.D2dRenderTarget.Clear();
					renderTarget.D2dRenderTarget.EndDraw();
				}
				return;
			}

			this.CreateDepthStencil();
			DeviceContext context = this.contextLock.Context;
			context.OM.RenderTargets = new OutputMergerRenderTargets(new[] { renderTarget.D3d11RenderTarget }, this.depthStencilView);
			context.RS.Viewports = new[] { new Viewport { Width = this.surfaceWidth, Height = this.surfaceHeight, MaxDepth = 1f } };
			context.ClearDepthStencilView(this.depthStencilView, ClearOptions.Stencil, 1f, 0);
			if (clears)
				context.ClearRenderTargetView(renderTarget.D3d11RenderTarget, new ColorRgba(0f, 0f, 0f, 0f));
			this.ApplyClipTest(context);
		}

		/// <summary>描画先への描画を終え、デバイス コンテキストを手放します。</summary>
		internal void EndDraw()
		{
			if (!this.isDrawing)
				return;

			if (this.drawsDirect2D)
				this.EndDirect2D(this.renderTarget);

			this.clips.Clear();
			this.renderTarget = null;
			this.isDrawing = false;
			IDisposable held = this.contextLock;
			this.contextLock = default(DeviceContextLock);
			held.Dispose();
		}

		/// <summary>Direct2D での描画を始めます。Direct3D 11 の命令は先に送り出しておきます。</summary>
		/// <param name="renderTarget">描画先。</param>
		public void BeginDirect2D(DeviceRenderTarget renderTarget)
		{
			if (this.drawsDirect2D)
				return;

			renderTarget.AcquireDirect2D();
			renderTarget.D2dRenderTarget.BeginDraw();
			this.drawsDirect2D = true;
		}

		/// <summary>Direct2D での描画を終え、描画先を Direct3D 11 へ戻します。</summary>
		/// <param name="renderTarget">描画先。</param>
		public void EndDirect2D(DeviceRenderTarget renderTarget)
		{
			if (!this.drawsDirect2D)
				return;

			this.drawsDirect2D = false;
			renderTarget.D2dRenderTarget.EndDraw();
			renderTarget.ReleaseDirect2D();
		}

		/// <summary>描画の命令を送り出します。</summary>
		/// <param name="flushes">Direct3D 11 の命令をデバイスへ送り出すかどうか。</param>
		/// <param name="waits">送り出した命令をデバイスが終えるまで待つかどうか。</param>
		public void Flush(bool flushes, bool waits)
		{
			if (this.drawsDirect2D && this.renderTarget != null)
				this.renderTarget.D2dRenderTarget.Flush();

			if (!flushes)
				return;

			this.D3d11Context.Flush();
			if (waits && this.usesDirect3D)
				this.renderContext.FlushAndWaitForQuery();
		}

		#endregion

		#region 切り抜き

		/// <summary>
		/// 形を描画する処理で、ステンシルの切り抜きを重ねます。切り抜きごとにステンシルの 1 ビットを使い、
		/// 形の描く面が覆うたびにそのビットを反転させます。奇数回覆われた内側に印が残るので、凹んだ形や重なった形も偶奇の規則で切り抜けます。
		/// 内側だけを描くか、内側を除いて描くかは、以降の判定で区別します。
		/// </summary>
		/// <param name="drawClip">切り抜く形を Direct3D 11 で描画する処理。</param>
		/// <param name="excludes">形の内側を除くなら <see langword="true"/>、内側だけを描くなら <see langword="false"/>。</param>
		public void PushClip(Action drawClip, bool excludes)
		{
			if (this.clips.Count >= MaximumClipDepth)
				throw new InvalidOperationException("Clips are nested too deeply.");

			int bit = 1 << this.clips.Count;
			this.DrawClipShape(drawClip, bit);
			this.clips.Push(new Clip(drawClip, bit, excludes));
			this.ApplyClipTest(this.D3d11Context);
		}

		/// <summary>最後に重ねた切り抜きを取り除きます。形をもう一度描いてそのビットを反転させ、消します。</summary>
		public void PopClip()
		{
			Clip clip = this.clips.Pop();
			this.DrawClipShape(clip.DrawShape, clip.Bit);
			this.ApplyClipTest(this.D3d11Context);
		}

		private void DrawClipShape(Action drawShape, int bit)
		{
			DeviceContext context = this.D3d11Context;
			int mask, value;
			this.GetClipTest(out mask, out value);

			OutputMergerBlendState savedBlend = context.OM.BlendState;
			context.OM.BlendState = new OutputMergerBlendState(this.GetMaskBlendState());
			// Only pixels that pass the clips below this one have the new bit toggled, so a nested
			// clip never marks what an outer clip hides.
			context.OM.DepthStencilState = new OutputMergerDepthStencilState(this.GetDepthStencilState(mask, bit, StencilOperation.Invert), (uint)value);
			try
			{
				drawShape();
			}
			finally
			{
				context.OM.BlendState = savedBlend;
			}
		}

		/// <summary>重なった切り抜きについて、描いてよいピクセルのステンシルのマスクと値を求めます。</summary>
		private void GetClipTest(out int mask, out int value)
		{
			mask = 0;
			value = 0;
			foreach (Clip clip in this.clips)
			{
				mask |= clip.Bit;
				if (!clip.Excludes)
					value |= clip.Bit;
			}
		}

		private void ApplyClipTest(DeviceContext context)
		{
			if (!this.usesDirect3D)
				return;

			int mask, value;
			this.GetClipTest(out mask, out value);
			context.OM.DepthStencilState = new OutputMergerDepthStencilState(this.GetDepthStencilState(mask, 0, StencilOperation.Keep), (uint)value);
		}

		private DepthStencilState GetDepthStencilState(int readMask, int writeMask, StencilOperation passOperation)
		{
			long key = ((long)readMask << 16) | ((long)writeMask << 8) | (long)passOperation;
			DepthStencilState state;
			if (this.depthStencilStates.TryGetValue(key, out state))
				return state;

			var face = new DepthStencilOperationDescription
			{
				StencilFailOperation = StencilOperation.Keep,
				StencilDepthFailOperation = StencilOperation.Keep,
				StencilPassOperation = passOperation,
				StencilFunction = ComparisonFunction.Equal,
			};
			var description = new DepthStencilDescription
			{
				DepthEnable = false,
				DepthWriteMask = DepthWriteMask.Zero,
				DepthFunction = ComparisonFunction.Always,
				StencilEnable = readMask != 0 || writeMask != 0,
				StencilReadMask = (byte)readMask,
				StencilWriteMask = (byte)writeMask,
				FrontFace = face,
				BackFace = face,
			};
			state = this.D3d11Device.CreateDepthStencilState(description);
			this.depthStencilStates.Add(key, state);
			return state;
		}

		private BlendState GetMaskBlendState()
		{
			if (this.maskBlendState != null)
				return this.maskBlendState;

			var description = new BlendDescription();
			description.RenderTarget[0] = new RenderTargetBlendDescription { BlendEnable = false, RenderTargetWriteMask = ColorWriteEnableComponents.None };
			this.maskBlendState = this.D3d11Device.CreateBlendState(description);
			return this.maskBlendState;
		}

		private void CreateDepthStencil()
		{
			if (this.depthStencilView != null)
				return;

			var description = new Texture2DDescription
			{
				Width = (uint)this.surfaceWidth,
				Height = (uint)this.surfaceHeight,
				MipLevels = 1,
				ArraySize = 1,
				Format = Format.D24UNormS8UInt,
				SampleDescription = new SampleDescription(1, 0),
				BindingOptions = BindingOptions.DepthStencil,
			};
			this.depthStencilTexture = this.D3d11Device.CreateTexture2D(description);
			this.depthStencilView = this.D3d11Device.CreateDepthStencilView(this.depthStencilTexture);
		}

		#endregion

		/// <summary>描画先へ Direct2D で塗るための単色のブラシを作成します。</summary>
		/// <param name="color">色（ARGB）。</param>
		public SolidColorBrushValue CreateSolidColorBrush(uint color)
		{
			var brush = this.renderTarget.D2dRenderTarget.CreateSolidColorBrush(ColorConverter.ToDirect2DColor(color));
			return new SolidColorBrushValue(brush);
		}

		/// <summary>描画先のコンテキストが作成した資源を解放します。</summary>
		internal virtual void DestroyResources()
		{
			this.EndDraw();
			foreach (DepthStencilState state in this.depthStencilStates.Values)
				state.Dispose();
			this.depthStencilStates.Clear();

			if (this.maskBlendState != null)
			{
				this.maskBlendState.Dispose();
				this.maskBlendState = null;
			}

			if (this.depthStencilView != null)
			{
				this.depthStencilView.Dispose();
				this.depthStencilView = null;
			}

			if (this.depthStencilTexture != null)
			{
				this.depthStencilTexture.Dispose();
				this.depthStencilTexture = null;
			}
		}

		/// <summary>描画先のコンテキストが作成した資源を解放します。</summary>
		public void Dispose()
		{
			if (this.isDisposed)
				return;

			this.isDisposed = true;
			this.DestroyResources();
			GC.SuppressFinalize(this);
		}

		/// <summary>重ねた切り抜きの一つを表します。</summary>
		private sealed class Clip
		{
			public readonly Action DrawShape;
			public readonly int Bit;
			public readonly bool Excludes;

			public Clip(Action drawShape, int bit, bool excludes)
			{
				this.DrawShape = drawShape;
				this.Bit = bit;
				this.Excludes = excludes;
			}
		}
	}
}
