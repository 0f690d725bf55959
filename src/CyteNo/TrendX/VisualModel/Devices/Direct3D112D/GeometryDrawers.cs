/*
 * Sends each 2D drawing call either to a Direct3D 11 drawer or to a Direct2D renderer, and tracks
 * the device state those calls depend on. Native drawers are created on first use and chosen by
 * feature level; draws fall back to Direct2D when DrawsNatively is false or a brush is not
 * IsDrawableSolid. SetGeometryModeCore records the current render stage, ends or begins Direct2D
 * on transitions, and starts a countdown that keeps later draws on Direct2D until UpdateDraws runs
 * it down. Callers fill two alternating shared vertex buffers through paired MapCommonVertexBuffer
 * and UnmapCommonVertexBuffer calls. Blend states are built once and cached, and DisposeResources
 * releases everything so later use recreates it.
 */
using System;
using System.Collections.Generic;
using Microsoft.WindowsAPICodePack.DirectX.Direct3D11;
using CyteNo.TrendX.VisualModel.Base2D;
using CyteNo.TrendX.Math.Geometry;
using CyteNo.TrendX.Math.Geometry2D;
using CyteNo.TrendX.Graphics.Direct3D11;
using CyteNo.TrendX.VisualModel.Devices.Wpf2D;
using CyteNo.TrendX.Graphics.Direct2D1;
using CyteNo.TrendX.Graphics.Direct3D;
using Vector2 = CyteNo.TrendX.Math.Geometry.Vector2;

namespace CyteNo.TrendX.VisualModel.Devices.Direct3D112D
{
	#region GeometryDrawers 型の定義
	internal sealed class GeometryDrawers
	{
		/// <summary>
		/// Bytes per common vertex at feature level 10_0 and above; CreateCommonVertexBuffer picks
		/// this or the value below.
		/// </summary>
		private const uint commonVertexSize10 = 36;
		private const uint commonVertexSize9 = 32;

		/// <summary>
		/// Capacity, in vertices, of each common vertex buffer. A map request that would run past
		/// it moves to the other buffer.
		/// </summary>
		internal const uint CommonVertexMaxCount = 10000;

		private readonly ElementDrawFragmentContextDirect3D112D context;

		/// <summary>
		/// Static, so every instance shares it. When false, DrawsNatively ignores the Direct2D
		/// countdown.
		/// </summary>
		private static bool optimizesDrawCall = true;

		/// <summary>
		/// Together with customType and customTag, SetGeometryModeCore compares this against a
		/// request to decide whether the state differs.
		/// </summary>
		private RenderStage geometryMode;
		private Type customType;
		private uint customTag;
		/// <summary>
		/// Set to 10 on each Direct2D mode request and lowered by UpdateDraws. While it is nonzero
		/// and optimization is on, draws stay on Direct2D instead of switching back and forth.
		/// </summary>
		private int drawsDirect2DCount;

		/// <summary>
		/// Holds exactly two buffers, used alternately as commonVertexIndex selects.
		/// </summary>
		private RawVertexBuffer[] commonVertexBuffers;	// != null ならば初期化済み
		/// <summary>
		/// Always 0 or 1; PrepareCommonVertexBufferCore toggles it with XOR.
		/// </summary>
		private int commonVertexIndex;
		private uint commonVertexSize;
		/// <summary>
		/// First free vertex in the current buffer; each Unmap advances it by the mapped count.
		/// </summary>
		private uint commonVertexOffset;
		/// <summary>
		/// Whether the common buffer should be bound to input-assembler slot 0; the next field is
		/// the same for slot 1.
		/// </summary>
		private bool commonVertexAttach0;
		private bool commonVertexAttach1;
		/// <summary>
		/// When true, the next prepare re-issues SetVertexBuffers. Set after a buffer swap, after
		/// disposal, or when an attach flag turns on.
		/// </summary>
		private bool commonVertexActivates;
		/// <summary>
		/// Vertex count of the last map, added to commonVertexOffset by UnmapCommonVertexBuffer.
		/// </summary>
		private uint commonVertexMapCount;

		/// <summary>
		/// Last mode passed to SetBlendModeCore, used to skip redundant device calls.
		/// </summary>
		private BlendMode blendMode;
		private BlendState disabledBlendState;
		private BlendState straightAlphaBlendState;
		private BlendState premultipliedAlphaBlendState;

		// 遅延初期化する
		private IGeometryDrawer lineDrawer;
		private IGeometryDrawer3 rectDrawer;
		private CircleEdgeDrawer circleDrawer;
		private EllipseEdgeDrawer ellipseDrawer;
		private BezierDrawer bezierDrawer;
		private IGeometryDrawer2 polylineDrawer;
		private IBezierGeometryDrawer polyBezierDrawer;
		private IPolyCurveDrawer polyCurveDrawer;
		private GlyphRunGeometryDrawer glyphRunDrawer;

		private Direct2DGeometryRenderer direct2DDrawer;

		#region GeometryDrawers のメソッドの定義
		/// <summary>
		/// Only the context is stored here; buffers, blend states and drawers are created lazily.
		/// </summary>
		public GeometryDrawers(ElementDrawFragmentContextDirect3D112D context)
		{
			this.context = context;
		}

		internal ElementDrawFragmentContextDirect3D112D Context
		{
			get { return context; }
		}

		private DeviceRenderContext RenderContext
		{
			get { return this.Context.RenderContext; }
		}

		private DeviceRenderTargetContext RenderTargetContext
		{
			get { return this.Context.RenderTargetContext; }
		}

		private Microsoft.WindowsAPICodePack.DirectX.Direct3D.FeatureLevel FeatureLevel
		{
			get { return this.RenderContext.FeatureLevel; }
		}

		/// <summary>
		/// ElementDrawFragmentContextDirect3D112D.DisposeResources によって、作成されたリソースの解放を依頼された際に呼び出されます。
		/// </summary>
		public void DisposeResources()
		{
			DisposeDrawers();
			DisposeCommonVertexBuffer();
			DisposeGeometryMode();
			DisposeBlendMode();
		}

		public static bool OptimizesDrawCall
		{
			get { return optimizesDrawCall; }
			set { optimizesDrawCall = value; }
		}

		/// <summary>
		/// Lowers the Direct2D countdown, stopping at zero. Example: after a Direct2D mode request
		/// sets it to 10, ten calls bring it to 0 and DrawsNatively can return true again.
		/// </summary>
		internal void UpdateDraws()
		{
			if (this.drawsDirect2DCount == 0)
				return;

			this.drawsDirect2DCount--;
		}

		/// <summary>
		/// Precedence: DrawsDumbly always forces Direct2D. With optimization off, draws are always
		/// native. Otherwise they are native only once the countdown reaches zero.
		/// </summary>
		internal bool DrawsNatively
		{
			get
			{
				if (this.Context.DrawsDumbly)
					return false;

				if (!optimizesDrawCall)
					return true;

				if (this.drawsDirect2DCount != 0)
					return false;

				return true;
			}
		}

		/// <summary>
		/// Clears the cached stage without touching the device, so no EndDirect2D is issued here.
		/// </summary>
		private void DisposeGeometryMode()
		{
			this.geometryMode = RenderStage.None;
			this.customType = null;
			this.customTag = 0;
			this.drawsDirect2DCount = 0;
		}

		/// <summary>
		/// Discards both common vertex buffers before forwarding the flush and wait flags to the
		/// render target's device context.
		/// </summary>
		internal void Flush(DeviceRenderTarget renderTarget, bool flushes, bool waits)
		{
			if (this.commonVertexBuffers != null)
			{
				foreach (RawVertexBuffer buffer in this.commonVertexBuffers)
					buffer.Discard();
			}

			DeviceRenderTargetContext devices = renderTarget.Context;
			devices.Flush(flushes, waits);
		}

		/// <summary>
		/// Returns whether the requested stage differs from the cached one. None and Direct2D
		/// ignore type, tag and attach arguments; every other stage applies Direct3D state and
		/// updates the attach flags.
		/// </summary>
		private bool SetGeometryModeCore(DeviceRenderTarget renderTarget, RenderStage geometryMode, Type customType = null, uint customTag = 0, bool? setsCommonVertex0 = null, bool? setsCommonVertex1 = null)
		{
			DeviceRenderTargetContext devices = renderTarget.Context;
			DeviceContext context = devices.D3d11Context;

			bool differed = false;
			RenderStage typeParam = geometryMode;

			// Returning to None ends Direct2D drawing if it was active, and clears the custom
			// identity and the countdown.
			if (typeParam == RenderStage.None)
			{
				differed = this.geometryMode != geometryMode;

				if (differed && this.geometryMode == RenderStage.Direct2D)
					devices.EndDirect2D(renderTarget);

				this.geometryMode = geometryMode;
				this.customType = null;
				this.customTag = 0;
				this.drawsDirect2DCount = 0;

				return differed;
			}

			// Entering Direct2D first flushes and waits on the device context, then begins
			// Direct2D. Repeated requests skip both steps but still reset the countdown to 10 and
			// reapply Direct2D state.
			if (typeParam == RenderStage.Direct2D)
			{
				differed = this.geometryMode != geometryMode;

				if (differed)
					this.Flush(renderTarget, true, true);

				this.geometryMode = geometryMode;
				this.customType = null;
				this.customTag = 0;
				this.drawsDirect2DCount = 10;

				if (differed)
					devices.BeginDirect2D(renderTarget);

				this.Context.ApplyDirect2DState(devices);
				return differed;
			}

			// For Custom, a change of type or tag also counts as different. Example: the same type
			// with tag 1 and then tag 2 returns true.
			differed =
				this.geometryMode != geometryMode ||
				this.customType != customType ||
				this.customTag != customTag;

			if (differed && this.geometryMode == RenderStage.Direct2D)
				devices.EndDirect2D(renderTarget);

			this.geometryMode = geometryMode;
			this.customType = customType;
			this.customTag = customTag;
			this.drawsDirect2DCount = 0;

			// Applied on every call, whether or not the stage differed.
			this.Context.ApplyDirect3DState(devices);

			// A null argument leaves that attach flag as it was. Only a flag turning on requests a
			// rebind; turning one off just clears the flag and leaves the earlier binding in
			// place.
			bool attach0 = false;
			bool attach1 = false;

			if (setsCommonVertex0.HasValue && this.commonVertexAttach0 != setsCommonVertex0.Value)
			{
				this.commonVertexAttach0 = setsCommonVertex0.Value;
				attach0 = this.commonVertexAttach0;
			}

			if (setsCommonVertex1.HasValue && this.commonVertexAttach1 != setsCommonVertex1.Value)
			{
				this.commonVertexAttach1 = setsCommonVertex1.Value;
				attach1 = this.commonVertexAttach1;
			}

			if (attach0 || attach1)
				this.commonVertexActivates = true;

			return differed;
		}

		/// <summary>
		/// 描画状態を構築した場合は、true を返します。
		/// </summary>
		internal bool ResetGeometryMode(DeviceRenderTarget renderTarget)
		{
			// Switching to None never calls ApplyDirect3DState or ApplyDirect2DState.
			return this.SetGeometryModeCore(renderTarget, RenderStage.None);
		}

		/// <summary>
		/// 描画状態を構築した場合は、true を返します。
		/// </summary>
		internal bool SetGeometryMode(RenderStage geometryMode, bool? setsCommonVertex0 = null, bool? setsCommonVertex1 = null)
		{
			DeviceRenderTarget renderTarget = this.RenderTargetContext.RenderTarget;
			return this.SetGeometryModeCore(renderTarget, geometryMode, null, 0, setsCommonVertex0, setsCommonVertex1);
		}

		/// <summary>
		/// 描画状態を構築した場合は、true を返します。
		/// </summary>
		internal bool SetCustomGeometryMode(Type type, uint tag, bool? setsCommonVertex0 = null, bool? setsCommonVertex1 = null)
		{
			DeviceRenderTarget renderTarget = this.RenderTargetContext.RenderTarget;
			return this.SetGeometryModeCore(renderTarget, RenderStage.Custom, type, tag, setsCommonVertex0, setsCommonVertex1);
		}

		internal void SetDirect2DGeometryMode()
		{
			DeviceRenderTarget renderTarget = this.RenderTargetContext.RenderTarget;
			// The differed result is dropped; callers only need the stage switched.
			this.SetGeometryModeCore(renderTarget, RenderStage.Direct2D);
		}
		#endregion

		#region GeometryDrawers のプライベートなメソッドの定義
		private RawVertexBuffer CommonVertexBuffer
		{
			// Valid only after CreateCommonVertexBuffer; while the array is null this throws.
			get { return this.commonVertexBuffers[commonVertexIndex]; }
		}

		private void CreateCommonVertexBuffer()
		{
			// Repeat calls return at once; disposal nulls the array so a later call rebuilds it.
			if (this.commonVertexBuffers != null)
				return;


			D3DDevice device = this.Context.D3d11Device;
			bool isFeatureLevel10 = this.FeatureLevel >= Microsoft.WindowsAPICodePack.DirectX.Direct3D.FeatureLevel.Level_10_0;

			// The stride follows the feature level, and both buffers share it and the 10000-vertex
			// capacity.
			this.commonVertexSize = isFeatureLevel10 ? commonVertexSize10 : commonVertexSize9;
			uint vertexDataSize = this.commonVertexSize;
			uint maxBufferCount = CommonVertexMaxCount;

			this.commonVertexBuffers = new RawVertexBuffer[2];
			this.commonVertexBuffers[0] =
			    new RawVertexBuffer(device, vertexDataSize, maxBufferCount, true, true);
			this.commonVertexBuffers[1] =
			    new RawVertexBuffer(device, vertexDataSize, maxBufferCount, true, true);
		}

		private void DisposeCommonVertexBuffer()
		{
			if (this.commonVertexBuffers != null)
			{
				foreach (RawVertexBuffer buffer in this.commonVertexBuffers)
					buffer.Dispose();

				this.commonVertexBuffers = null;
				this.commonVertexIndex = 0;
				this.commonVertexOffset = 0;
				// Forces the next prepare to bind the new buffers once they are recreated.
				this.commonVertexActivates = true;
			}
		}

		/// <summary>
		/// Creates the buffers if needed, then makes sure count vertices fit from the current
		/// offset. If not, it discards the current buffer and starts at 0 in the other one.
		/// Example: offset 9500 and count 600 gives 10100 &gt; 10000, so it swaps; count 500 gives
		/// exactly 10000 and fits.
		/// </summary>
		private void PrepareCommonVertexBufferCore<T>(uint count)
		{
			this.CreateCommonVertexBuffer();
			DeviceContext context = this.Context.D3d11Context;

			if (this.commonVertexOffset + count > CommonVertexMaxCount)
			{
				// Discard
				this.CommonVertexBuffer.Discard();
				this.commonVertexIndex ^= 1;
				this.commonVertexOffset = 0;
				this.commonVertexActivates = true;
			}

			// Skips the bind when nothing has changed since the last one.
			if (!this.commonVertexActivates)
				return;

			this.commonVertexActivates = false;

			uint startSlot = 0;
			VertexBuffer[] buffers = null;
			VertexBuffer buffer = this.CommonVertexBuffer.Buffer;

			// With both flags set, the same buffer goes to slots 0 and 1. Slot 1 alone binds from
			// start slot 1. With neither flag set nothing is bound, though activates is already
			// cleared.
			if (this.commonVertexAttach0 && this.commonVertexAttach1)
			{
				startSlot = 0;
				buffers = new VertexBuffer[] { buffer, buffer };
			}
			else if (this.commonVertexAttach0)
			{
				startSlot = 0;
				buffers = new VertexBuffer[] { buffer };
			}
			else if (this.commonVertexAttach1)
			{
				startSlot = 1;
				buffers = new VertexBuffer[] { buffer };
			}

			if (buffers != null)
				context.IA.SetVertexBuffers(startSlot, buffers);
		}

		/// <summary>
		/// Stores count for the matching Unmap, maps the current buffer, and returns a pointer
		/// advanced past the used vertices. It must be followed by UnmapCommonVertexBuffer before
		/// the next map.
		/// </summary>
		internal IntPtr MapCommonVertexBuffer<T>(uint count)
			where T: struct
		{
			this.PrepareCommonVertexBufferCore<T>(count);

			DeviceContext context = this.Context.D3d11Context;
			this.commonVertexMapCount = count;
			IntPtr ptr = this.CommonVertexBuffer.Map(context, keeps: false);

			long address = ptr.ToInt64();
			// The stride here comes from Marshal.SizeOf of T, not commonVertexSize. Example: a
			// 32-byte T at offset 100 gives base + 3200 bytes.
			address += System.Runtime.InteropServices.Marshal.SizeOf(typeof(T)) * this.commonVertexOffset;

			return new IntPtr(address);
		}

		/// <summary>
		/// Returns the start vertex of the block just written, for the draw call, and then advances
		/// the offset. Example: offset 100 with 50 mapped returns 100 and leaves 150.
		/// </summary>
		internal uint UnmapCommonVertexBuffer()
		{
			DeviceContext context = this.Context.D3d11Context;
			this.CommonVertexBuffer.Unmap(context);

			uint startIndex = this.commonVertexOffset;
			this.commonVertexOffset += this.commonVertexMapCount;

			return startIndex;
		}

		/// <summary>
		/// Builds all three states together; disabledBlendState being non-null marks them as built.
		/// </summary>
		private void CreateBlendMode()
		{
			if (this.disabledBlendState != null)
				return;

			D3DDevice device = this.Context.D3d11Device;
			BlendDescription description = new BlendDescription();

			RenderTargetBlendDescription disabledState = new RenderTargetBlendDescription();
			RenderTargetBlendDescription straightAlphaState = new RenderTargetBlendDescription();
			RenderTargetBlendDescription premultipliedAlphaState = new RenderTargetBlendDescription();

			disabledState.BlendEnable = false;
			straightAlphaState.BlendEnable = true;
			premultipliedAlphaState.BlendEnable = true;

			disabledState.RenderTargetWriteMask = straightAlphaState.RenderTargetWriteMask = premultipliedAlphaState.RenderTargetWriteMask = ColorWriteEnableComponents.All;

			// Straight alpha gives src*srcAlpha + dst*(1-srcAlpha). Premultiplied uses One for the
			// source color instead. Both write alpha as srcA + dstA*(1-srcA).
			straightAlphaState.BlendOperation = premultipliedAlphaState.BlendOperation = straightAlphaState.BlendOperationAlpha = premultipliedAlphaState.BlendOperationAlpha = BlendOperation.Add;
			straightAlphaState.SourceBlend = Blend.SourceAlpha;
			premultipliedAlphaState.SourceBlend = Blend.One;
			straightAlphaState.DestinationBlend = premultipliedAlphaState.DestinationBlend = Blend.InverseSourceAlpha;
			straightAlphaState.SourceBlendAlpha = premultipliedAlphaState.SourceBlendAlpha = Blend.One;
			straightAlphaState.DestinationBlendAlpha = premultipliedAlphaState.DestinationBlendAlpha = Blend.InverseSourceAlpha;

			// One description object is reused, with only RenderTarget[0] replaced before each
			// CreateBlendState.
			description.RenderTarget[0] = disabledState;
			this.disabledBlendState = device.CreateBlendState(description);

			description.RenderTarget[0] = straightAlphaState;
			this.straightAlphaBlendState = device.CreateBlendState(description);

			description.RenderTarget[0] = premultipliedAlphaState;
			this.premultipliedAlphaBlendState = device.CreateBlendState(description);
		}

		private void DisposeBlendMode()
		{
			if (this.disabledBlendState != null)
			{
				this.disabledBlendState.Dispose();
				this.disabledBlendState = null;
			}

			if (this.straightAlphaBlendState != null)
			{
				this.straightAlphaBlendState.Dispose();
				this.straightAlphaBlendState = null;
			}

			if (this.premultipliedAlphaBlendState != null)
			{
				this.premultipliedAlphaBlendState.Dispose();
				this.premultipliedAlphaBlendState = null;
			}
		}

		/// <summary>
		/// None creates no state and sets none, but it is still cached. So after a reset, the next
		/// real mode is sent to the device even if it equals the mode used before.
		/// </summary>
		private void SetBlendModeCore(DeviceRenderTargetContext renderTargetContext, BlendMode blendMode)
		{
			if (this.blendMode == blendMode)
				return;

			this.blendMode = blendMode;

			DeviceContext context = renderTargetContext.D3d11Context;
			OutputMerger outputMerger = context.OM;

			BlendState blendState = null;

			if (blendMode != BlendMode.None)
				this.CreateBlendMode();

			switch (blendMode)
			{
				case BlendMode.Disabled:
					blendState = this.disabledBlendState;
					break;

				case BlendMode.StraightAlpha:
					blendState = this.straightAlphaBlendState;
					break;

				case BlendMode.PremultipliedAlpha:
					blendState = this.premultipliedAlphaBlendState;
					break;
			}

			if (blendState != null)
			{
				outputMerger.BlendState = new OutputMergerBlendState(blendState);
			}
		}

		internal void ResetBlendMode(DeviceRenderTarget renderTarget)
		{
			DeviceRenderTargetContext renderTargetContext = renderTarget.Context;
			this.SetBlendModeCore(renderTargetContext, BlendMode.None);
		}

		internal void ResetBlendMode()
		{
			this.SetBlendModeCore(this.RenderTargetContext, BlendMode.None);
		}

		internal void SetBlendMode(BlendMode blendMode)
		{
			this.SetBlendModeCore(this.RenderTargetContext, blendMode);
		}

		internal void SetBlendMode(bool blends)
		{
			// true selects straight alpha blending; false selects blending disabled.
			BlendMode blendMode = blends ? BlendMode.StraightAlpha : BlendMode.Disabled;
			this.SetBlendMode(blendMode);
		}

		internal void SetBlendMode(ElementPenDirect3D112D pen)
		{
			this.SetBlendMode(pen.UsesBlend);
		}

		internal IGeometryDrawer LineDrawer
		{
			get
			{
				if (this.lineDrawer != null)
					return this.lineDrawer;

				// Below feature level 10_0 the legacy line drawer is used; otherwise the Direct3D
				// 11 one.
				this.lineDrawer = this.FeatureLevel < Microsoft.WindowsAPICodePack.DirectX.Direct3D.FeatureLevel.Level_10_0
				    ? (IGeometryDrawer)new LineDrawerLegacy(this)
				    : new Direct3D11LineDrawer(this);

				return this.lineDrawer;
			}
		}

		internal IGeometryDrawer3 RectDrawer
		{
			get
			{
				// Below 10_0, rect, circle, ellipse and bezier drawing all share the polyline
				// drawer instance, so the casts need PolylineDrawerLegacy to implement each
				// interface.
				if (this.FeatureLevel < Microsoft.WindowsAPICodePack.DirectX.Direct3D.FeatureLevel.Level_10_0)
				{
					if (this.polylineDrawer == null)
						this.polylineDrawer = new PolylineDrawerLegacy(this);

					return (IGeometryDrawer3)this.polylineDrawer;
				}

				if (this.rectDrawer != null)
					return this.rectDrawer;

				this.rectDrawer = new EffectGeometryDrawer(this);

				return this.rectDrawer;
			}
		}

		internal CircleEdgeDrawer CircleDrawer
		{
			get
			{
				if (this.FeatureLevel < Microsoft.WindowsAPICodePack.DirectX.Direct3D.FeatureLevel.Level_10_0)
				{
					if (this.polylineDrawer == null)
						this.polylineDrawer = new PolylineDrawerLegacy(this);

					return (CircleEdgeDrawer)this.polylineDrawer;
				}

				if (this.circleDrawer != null)
					return this.circleDrawer;

				// At 10_0 and above each primitive has its own drawer, created once and cached.
				this.circleDrawer = new Direct3D11GeometryDrawer(this);

				return this.circleDrawer;
			}
		}

		internal EllipseEdgeDrawer EllipseDrawer
		{
			get
			{
				if (this.FeatureLevel < Microsoft.WindowsAPICodePack.DirectX.Direct3D.FeatureLevel.Level_10_0)
				{
					if (this.polylineDrawer == null)
						this.polylineDrawer = new PolylineDrawerLegacy(this);

					return (EllipseEdgeDrawer)this.polylineDrawer;
				}

				if (this.ellipseDrawer != null)
					return this.ellipseDrawer;

				this.ellipseDrawer = new Direct3DEllipseRenderer(this);

				return this.ellipseDrawer;
			}
		}

		internal BezierDrawer BezierDrawer
		{
			get
			{
				if (this.FeatureLevel < Microsoft.WindowsAPICodePack.DirectX.Direct3D.FeatureLevel.Level_10_0)
				{
					if (this.polylineDrawer == null)
						this.polylineDrawer = new PolylineDrawerLegacy(this);

					return (BezierDrawer)this.polylineDrawer;
				}

				if (this.bezierDrawer == null)
					this.bezierDrawer = new Direct3D11GeometryDrawer2(this);

				return this.bezierDrawer;
			}
		}

		internal IGeometryDrawer2 PolylineDrawer
		{
			get
			{
				if (this.polylineDrawer == null)
				{
					// One field holds the polyline drawer at either feature level, and the legacy
					// getters above reuse it.
					this.polylineDrawer = this.FeatureLevel < Microsoft.WindowsAPICodePack.DirectX.Direct3D.FeatureLevel.Level_10_0
					    ? (IGeometryDrawer2)new PolylineDrawerLegacy(this)
					    : new Direct3D11GeometryRenderer(this);
				}

				return this.polylineDrawer;
			}
		}

		internal IBezierGeometryDrawer PolyBezierDrawer
		{
			get
			{
				if (this.polyBezierDrawer != null)
					return this.polyBezierDrawer;

				// The same drawer type is used at every feature level.
				this.polyBezierDrawer = new BezierGeometryDrawer(this);
				return this.polyBezierDrawer;
			}
		}

		internal IPolyCurveDrawer PolyCurveDrawer
		{
			get
			{
				if (this.polyCurveDrawer != null)
					return this.polyCurveDrawer;

				this.polyCurveDrawer = new PolyCurvePenRenderer(this);
				return this.polyCurveDrawer;
			}
		}

		internal GlyphRunGeometryDrawer TextDrawer
		{
			get
			{
				if (this.glyphRunDrawer != null)
					return this.glyphRunDrawer;

				// Glyph runs use quads below 10_0 and point sprites at 10_0 and above.
				this.glyphRunDrawer = this.FeatureLevel < Microsoft.WindowsAPICodePack.DirectX.Direct3D.FeatureLevel.Level_10_0
				    ? (GlyphRunGeometryDrawer)new QuadDrawer(this)
				    : new PointSpriteDrawer(this);

				return this.glyphRunDrawer;
			}
		}

		internal Direct2DGeometryRenderer Direct2DDrawer
		{
			get
			{
				if (this.direct2DDrawer != null)
					return this.direct2DDrawer;

				this.direct2DDrawer = new Direct2DGeometryRenderer(this);
				return this.direct2DDrawer;
			}
		}

		/// <summary>
		/// Each native drawer is released through its GeometryDrawerBase cast. Below 10_0 the
		/// shared legacy instance sits only in polylineDrawer, so it is released once.
		/// </summary>
		public void DisposeDrawers()
		{
			if (this.lineDrawer != null)
			{
				((GeometryDrawerBase)this.lineDrawer).DisposeResources();
				this.lineDrawer = null;
			}
			if (this.polylineDrawer != null)
			{
				((GeometryDrawerBase)this.polylineDrawer).DisposeResources();
				this.polylineDrawer = null;
			}
			if (this.rectDrawer != null)
			{
				((GeometryDrawerBase)this.rectDrawer).DisposeResources();
				this.rectDrawer = null;
			}
			if (this.polyBezierDrawer != null)
			{
				((GeometryDrawerBase)this.polyBezierDrawer).DisposeResources();
				this.polyBezierDrawer = null;
			}
			if (this.circleDrawer != null)
			{
				((GeometryDrawerBase)this.circleDrawer).DisposeResources();
				this.circleDrawer = null;
			}
			if (this.glyphRunDrawer != null)
			{
				((GeometryDrawerBase)this.glyphRunDrawer).DisposeResources();
				this.glyphRunDrawer = null;
			}
			if (this.direct2DDrawer != null)
			{
				this.direct2DDrawer.DisposeResources();
				this.direct2DDrawer = null;
			}
			if (this.ellipseDrawer != null)
			{
				((GeometryDrawerBase)this.ellipseDrawer).DisposeResources();
				this.ellipseDrawer = null;
			}
			if (this.bezierDrawer != null)
			{
				((GeometryDrawerBase)this.bezierDrawer).DisposeResources();
				this.bezierDrawer = null;
			}
			if (this.polyCurveDrawer != null)
			{
				((GeometryDrawerBase)this.polyCurveDrawer).DisposeResources();
				this.polyCurveDrawer = null;
			}
		}
		#endregion

		#region GeometryDrawers のパブリックなメソッドの定義
		/// <summary>
		/// Every public draw follows this pattern: the native drawer when DrawsNatively is true,
		/// otherwise the Direct2D renderer cast to the matching interface.
		/// </summary>
		public void DrawLine(ElementPenDirect3D112D pen, Line2D line)
		{
			if (this.DrawsNatively)
				this.LineDrawer.Draw(pen, line);
			else
				((IGeometryDrawer)this.Direct2DDrawer).Draw(pen, line);
		}

		public void DrawLines(ElementPenDirect3D112D pen, Line2D[] lines)
		{
			if (this.DrawsNatively)
				this.LineDrawer.Draw(pen, lines, loops: false);
			else
				((IGeometryDrawer)this.Direct2DDrawer).Draw(pen, lines, loops: false);
		}

		private void DrawRectCore(ElementPenDirect3D112D pen, Rect2D rect, double angle)
		{
			if (this.DrawsNatively)
				this.RectDrawer.Draw(pen, rect, angle);
			else
				((IGeometryDrawer3)this.Direct2DDrawer).Draw(pen, rect, angle);
		}

		private void FillRectCore(ElementBrushDirect3D112D brush, Rect2D rect, double angle)
		{
			if (this.DrawsNatively)
				this.RectDrawer.Draw(brush, rect, angle);
			else
				((IGeometryDrawer3)this.Direct2DDrawer).Draw(brush, rect, angle);
		}

		private void DrawRectCore(ElementBrushAndPenDirect3D112D brushPen, Rect2D rect, double angle)
		{
			// Fill-and-stroke calls also need IsDrawableSolid on the brush before they use the
			// native drawer.
			IGeometryDrawer3 drawer = this.DrawsNatively && ElementBrushDirect3D112D.IsDrawableSolid(brushPen.Brush) ? this.RectDrawer : this.Direct2DDrawer;
			drawer.Draw(brushPen, rect, angle);
		}

		public void DrawRect(ElementPenDirect3D112D pen, Rect2D rect)
		{
			this.DrawRectCore(pen, rect, 0.0);
		}

		public void DrawRotatedRect(ElementPenDirect3D112D pen, RotatedRect2D rotatedRect)
		{
			this.DrawRectCore(pen, rotatedRect.GetRect(), rotatedRect.Angle);
		}

		public void FillRect(ElementBrushDirect3D112D brush, Rect2D rect)
		{
			this.FillRectCore(brush, rect, 0.0);
		}

		public void FillRotatedRect(ElementBrushDirect3D112D brush, RotatedRect2D rotatedRect)
		{
			this.FillRectCore(brush, rotatedRect.GetRect(), rotatedRect.Angle);
		}

		public void DrawRect(ElementBrushAndPenDirect3D112D brushPen, Rect2D rect)
		{
			this.DrawRectCore(brushPen, rect, 0.0);
		}

		public void DrawRotatedRect(ElementBrushAndPenDirect3D112D brushPen, RotatedRect2D rotatedRect)
		{
			this.DrawRectCore(brushPen, rotatedRect.GetRect(), rotatedRect.Angle);
		}

		public void DrawArc(ElementPenDirect3D112D pen, Arc2D arc)
		{
			if (this.DrawsNatively)
				this.CircleDrawer.Draw(pen, arc);
			else
				((CircleEdgeDrawer)this.Direct2DDrawer).Draw(pen, arc);
		}

		public void DrawEllipticalArc(ElementPenDirect3D112D pen, EllipticalArc2D ellipticalArc)
		{
			if (this.DrawsNatively)
				this.EllipseDrawer.Draw(pen, ellipticalArc);
			else
				((EllipseEdgeDrawer)this.Direct2DDrawer).Draw(pen, ellipticalArc);
		}

		public void DrawCircle(ElementBrushAndPenDirect3D112D brushPen, Circle2D circle)
		{
			CircleEdgeDrawer drawer = this.DrawsNatively && ElementBrushDirect3D112D.IsDrawableSolid(brushPen.Brush) ? this.CircleDrawer : this.Direct2DDrawer;
			drawer.Draw(brushPen, circle);
		}

		public void DrawEllipse(ElementBrushAndPenDirect3D112D brushPen, Ellipse2D ellipse)
		{
			EllipseEdgeDrawer drawer = this.DrawsNatively && ElementBrushDirect3D112D.IsDrawableSolid(brushPen.Brush) ? this.EllipseDrawer : this.Direct2DDrawer;
			drawer.Draw(brushPen, ellipse);
		}

		public void DrawBezier(ElementPenDirect3D112D pen, Bezier2D bezier)
		{
			if (this.DrawsNatively)
				this.BezierDrawer.Draw(pen, bezier);
			else
				((BezierDrawer)this.Direct2DDrawer).Draw(pen, bezier);
		}

		public void DrawPolyline(ElementPenDirect3D112D pen, Vector2[] points, bool closes)
		{
			if (this.DrawsNatively)
				this.PolylineDrawer.Draw(pen, points, closes);
			else
				((IGeometryDrawer2)this.Direct2DDrawer).Draw(pen, points, closes);
		}

		public void DrawPolyBezier(ElementPenDirect3D112D pen, Vector2[] points, bool closes)
		{
			if (this.DrawsNatively)
				this.PolyBezierDrawer.DrawOutline(pen, points, closes);
			else
				((IBezierGeometryDrawer)this.Direct2DDrawer).DrawOutline(pen, points, closes);
		}

		public void DrawPolyCurve(ElementPenDirect3D112D pen, PolyCurvePoint2D[] points, bool closes)
		{
			if (this.DrawsNatively)
				this.PolyCurveDrawer.Draw(pen, points, closes);
			else
				((IPolyCurveDrawer)this.Direct2DDrawer).Draw(pen, points, closes);
		}

		public void DrawPolygon(ElementBrushAndPenDirect3D112D brushPen, Polygon2D polygon)
		{
			if (this.DrawsNatively && ElementBrushDirect3D112D.IsDrawableSolid(brushPen.Brush))
				this.PolylineDrawer.Draw(brushPen, polygon.Points);
			else
				((IGeometryDrawer2)this.Direct2DDrawer).Draw(brushPen, polygon.Points);
		}

		/// <summary>
		/// The native path fills and then outlines, closing the outline and skipping whichever of
		/// brush or pen is null. Direct2D gets both in one call.
		/// </summary>
		public void DrawPolyBezierArea(ElementBrushAndPenDirect3D112D brushPen, PolyBezierArea2D polyBezierArea)
		{
			if (this.DrawsNatively && ElementBrushDirect3D112D.IsDrawableSolid(brushPen.Brush))
			{
				if (brushPen.Brush != null)
					this.PolyBezierDrawer.DrawArea(brushPen.Brush, polyBezierArea);

				if (brushPen.Pen != null)
					this.PolyBezierDrawer.DrawOutline(brushPen.Pen, polyBezierArea.Points, loops: true);
			}
			else
				this.Direct2DDrawer.Draw(brushPen, polyBezierArea);
		}

		public void DrawPolyCurveArea(ElementBrushAndPenDirect3D112D brushPen, PolyCurveArea2D polyCurveArea)
		{
			if (this.DrawsNatively && ElementBrushDirect3D112D.IsDrawableSolid(brushPen.Brush))
			{
				if (brushPen.Brush != null)
					this.PolyCurveDrawer.DrawArea(brushPen.Brush, polyCurveArea);

				if (brushPen.Pen != null)
					this.PolyCurveDrawer.Draw(brushPen.Pen, polyCurveArea.Points, closes: true);
			}
			else
				this.Direct2DDrawer.Draw(brushPen, polyCurveArea);
		}

		/// <summary>
		/// Each loop, holes included, gets its own closed outline after the holed fill.
		/// </summary>
		public void DrawHoledPolyCurveArea(ElementBrushAndPenDirect3D112D brushPen, HoledPolyCurveArea2D holedPolyCurveArea)
		{
			if (this.DrawsNatively && ElementBrushDirect3D112D.IsDrawableSolid(brushPen.Brush))
			{
				if (brushPen.Brush != null)
					this.PolyCurveDrawer.DrawHoledArea(brushPen.Brush, holedPolyCurveArea);

				if (brushPen.Pen != null)
				{
					IPolyCurveDrawer drawer = this.PolyCurveDrawer;
					foreach (PolyCurveArea2D loop in holedPolyCurveArea.Loops)
						drawer.Draw(brushPen.Pen, loop.Points, closes: true);
				}
			}
			else
				this.Direct2DDrawer.Draw(brushPen, holedPolyCurveArea);
		}

		public void DrawGlyphRun(uint color, Font font, Font.Typefaces typefaces, Font.Typefaces fallbackTypefaces, TextAlignment alignment, IEnumerable<TextUtility.Glyph> glyphs, TextUtility.GlyphRange? glyphRange, RotatedRect2D alignmentRect, RotatedRect2D textRect)
		{
			// Narrows glyphs to glyphRange before spacing and bounds are measured.
			glyphs = TextUtility.GetGlyphs(glyphs, glyphRange);

			double spacing = TextUtility.GetActualSpacing(font, glyphs, alignmentRect, alignment);
			Rect2D blackBox = TextUtility.GetGlyphRunBlackBox(font, spacing, glyphs, native: false);
			// Adds a margin of font size / 20 on each side; example: size 20 adds 1 unit.
			blackBox.Inflate(((double)font.Size) / 20d);
			Matrix2D blackBoxTransform = TextUtility.GetGlyphRunBlackBoxTransform(font, native: false);

			// Maps the glyph black box into pixels through the element transform, so width and
			// height are pixel counts.
			Matrix2D blackBoxToPixel = blackBoxTransform * this.Context.Transform;
			RotatedRect2D blackBoxInPixels = new RotatedRect2D(blackBox);
			blackBoxInPixels = TextUtility.Transform(blackBoxInPixels, blackBoxToPixel);

			// Rounded up; example: 12.3 pixels becomes 13.
			uint width = (uint)System.Math.Ceiling(blackBoxInPixels.Size.X);
			uint height = (uint)System.Math.Ceiling(blackBoxInPixels.Size.Y);

			bool useDirect2D;

			// Direct2D is used when the glyph run is flagged insecure, when drawing is not native,
			// or when the pixel box does not fit the shared texture atlas.
			if (!this.RenderContext.IsInsecureGlyphRun)
			{
				if (this.DrawsNatively)
					useDirect2D = !SharedTextureRenderer.FitsInAtlas(width, height);
				else
					useDirect2D = true;
			}
			else
			{
				useDirect2D = true;
			}

			GlyphRunGeometryDrawer drawer = useDirect2D ? (GlyphRunGeometryDrawer)this.Direct2DDrawer : this.TextDrawer;
			drawer.Draw(color, font, typefaces, fallbackTypefaces, spacing, glyphs, textRect, blackBoxTransform, blackBox, width, height);
		}

		internal void PushClip(Action drawClip, bool excludes)
		{
			DeviceRenderTargetContext renderTargetContext = this.RenderTargetContext;
			renderTargetContext.PushClip(drawClip, excludes);
		}

		/// <summary>
		/// After the clip is popped, both cached modes reset to None. The next draw then reapplies
		/// blend and geometry state, and any active Direct2D drawing ends.
		/// </summary>
		internal void PopClip()
		{
			DeviceRenderTargetContext renderTargetContext = this.RenderTargetContext;
			renderTargetContext.PopClip();
			this.SetBlendMode(BlendMode.None);
			this.SetGeometryMode(RenderStage.None);
		}
		#endregion
	}
	#endregion
}
