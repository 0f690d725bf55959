/*
 * Draws a set of tracker markers and, where asked, a line from each tracker's base point to its
 * point, on several rendering back ends, and reports their bounds. Draw picks a private draw
 * method by the runtime type of the draw context. The 2D paths keep Graph2D trackers, cull them to
 * the viewport and hand arrays to a back-end fragment. The Direct3D 11 path keeps Stereo3D
 * trackers and skips culling. The Direct3D 9 path reuses one cached resource, which
 * DisposeResource releases when a Direct3D 9 render target is disposed. Cloning, saving and
 * loading throw NotSupportedException.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Xml;
using CyteNo.TrendX.Math.Geometry;
using CyteNo.TrendX.Math.Geometry2D;
using CyteNo.TrendX.Math.Geometry3D;
using CyteNo.TrendX.VisualModel;
using CyteNo.TrendX.VisualModel.Base2D;
using CyteNo.TrendX.VisualModel.Devices.Direct2D1;
using CyteNo.TrendX.VisualModel.Devices.Direct3D112D;
using CyteNo.TrendX.VisualModel.Devices.Direct3D11;
using CyteNo.TrendX.VisualModel.Devices.Direct3D9;
using CyteNo.TrendX.VisualModel.Devices.Gdi2D;
using CyteNo.TrendX.VisualModel.Devices.Wpf2D;

namespace CyteNo.TrendX.VisualModel.Elements.Standard {

	/// <summary>トラックを表示するための要素。</summary>
	public class TrackersElement
		: Element {

		/// <summary>
		/// デバイス上でのトラックのサイズ。
		/// </summary>
		public const double TrackerSizeInDevice = 10;

		/// <summary>
		/// このトラックを管理するコレクションを取得します
		/// </summary>
		public Tracker[] Trackers = null;

		/// <summary>
		/// このオブジェクトで使用している Direct3D 9 リソースを取得します。
		/// </summary>
		private TrackersElementResourceDirect3D9 direct3D9Resource = null;

		/// <summary>
		/// Direct2D1 上に要素の絵を描くメソッド。
		/// </summary>
		/// <param name="context">要素描画の文脈。</param>
		/// <param name="modifier">要素の修飾子。</param>
		private void drawDirect2D1(ElementDrawContextDirect2D1 context, OperationElementModifier modifier) {
			var model = context.Model;
			var view = context.View;
			var assistPen = context.CreateAssistantPen();
			// Only trackers flagged Graph2D take part, and Reverse hands them to the helpers in
			// reverse array order. The query is lazy, so each helper below runs it again over the
			// current Trackers array.
			var trackers = this.Trackers
				.Where(track => 0 != (track.ViewType & TrackerViewType.Graph2D))
				.Reverse();
			// Marker side in section units; see getTrackerSize for the arithmetic.
			var trackerSize = getTrackerSize(view);
			var trackerBounds = view.ViewportBounds;
			var cachedTypedTrackers = getCachedTypedTrackers(trackers, trackerSize, trackerBounds);
			DrawEntries.LineEntry[] cachedLineTrackers = null;
			// Lines from base points are collected only when the context gives an assistant pen.
			// Without one, the fragment receives null for the line list.
			if (null != assistPen)
				cachedLineTrackers = getCachedLineTrackers(trackers, trackerBounds);
			// Both helpers return null rather than an empty array. If nothing survives culling, no
			// fragment is added at all.
			if (null == cachedTypedTrackers && null == cachedLineTrackers)
				return;
			var resources = model.ElementTypeResources;
			// The Direct2D1 fragment draws with the TrackerBitmapCache type resource shared
			// through the model.
			var type = resources.GetItem<TrackerBitmapCache>();
			var fragment = new MarkerLineFragmentDirect2D1(
				type, assistPen, trackerSize, cachedTypedTrackers, cachedLineTrackers);
			context.AddFragment(fragment);
		}

		/// <summary>
		/// Direct3D 11 用の通常グラフ用トラック要素の描画を行います。 
		/// </summary>
		/// <param name="context">要素描画の文脈。</param>
		/// <param name="modifier">要素の修飾子。</param>
		private void drawDirect3D112D(ElementDrawContextDirect3D112D context, OperationElementModifier modifier) {
			var model = context.Model;
			var view = context.View;
			var assistPen = context.CreateAssistantPen();
			// Filtering, culling and the null checks match drawDirect2D1. Only the type resource
			// and the fragment class differ.
			var trackers = this.Trackers
				.Where(track => 0 != (track.ViewType & TrackerViewType.Graph2D))
				.Reverse();
			var trackerSize = getTrackerSize(view);
			var trackerBounds = view.ViewportBounds;
			var cachedTypedTrackers = getCachedTypedTrackers(trackers, trackerSize, trackerBounds);
			DrawEntries.LineEntry[] cachedLineTrackers = null;
			if (null != assistPen)
				cachedLineTrackers = getCachedLineTrackers(trackers, trackerBounds);
			if (null == cachedTypedTrackers && null == cachedLineTrackers)
				return;
			var resources = model.ElementTypeResources;
			// This path uses the TrackerImageResource2D type resource.
			var type = resources.GetItem<TrackerImageResource2D>();
			var fragment = new PenPathFragment(
				type, assistPen, trackerSize, cachedTypedTrackers, cachedLineTrackers);
			context.AddFragment(fragment);
		}

		/// <summary>
		/// Direct3D 11 用の通常グラフ用トラック要素の描画を行います。 
		/// </summary>
		/// <param name="context">要素描画の文脈。</param>
		/// <param name="modifier">要素の修飾子。</param>
		private void drawDirect3D11(ElementDrawContextDirect3D11 context, OperationElementModifier modifier) {
			// Direct3D 11 keeps Stereo3D trackers instead of Graph2D ones. It has no marker size,
			// no viewport culling and no assistant lines.
			var trackers = this.Trackers
				.Where(track => 0 != (track.ViewType & TrackerViewType.Stereo3D))
				.Reverse();
			var cachedTypedTrackers = drawDirect3D11_getCachedTypedTrackers(trackers);
			// Null means no Stereo3D tracker had a type below the generated type count.
			if (null == cachedTypedTrackers)
				return;
			var model = context.Model;
			var resources = model.ElementTypeResources;
			var type = resources.GetItem<TrackerImageResourceDirect3D11>();
			var drawFragment = new TrackerDrawFragmentDirect3D11(
				type, cachedTypedTrackers);
			context.AddFragment(drawFragment);
		}

		/// <summary>
		/// 使用しているGPUリソースの破棄を行います。
		/// </summary>
		/// <param name="completely">完全に破棄する場合は真を、そうでない場合は偽を渡します。</param>
		private void disposeRenderTargetResources(bool completely) {
			if (null != this.direct3D9Resource) {
				// Unkeep balances the Keep in getDirect3D9Resource. Clearing the field makes the
				// next Direct3D 9 draw build a new resource from the Trackers array current at
				// that time.
				this.direct3D9Resource.Unkeep();
				this.direct3D9Resource = null;
			}
		}

		/// <summary>
		/// GDI+2D 用の通常グラフ用トラック要素の描画を行います。 
		/// </summary>
		/// <param name="context">要素描画の文脈。</param>
		/// <param name="modifier">要素の修飾子。</param>
		private void drawGdi2D(ElementDrawContextGdi2D context, OperationElementModifier modifier) {
			var model = context.Model;
			var view = context.View;
			var assistPen = context.CreateAssistantPen();
			// Filtering, culling and the null checks match drawDirect2D1 and drawDirect3D112D.
			var trackers = this.Trackers
				.Where(track => 0 != (track.ViewType & TrackerViewType.Graph2D))
				.Reverse();
			var trackerSize = getTrackerSize(view);
			var trackerBounds = view.ViewportBounds;
			var cachedTypedTrackers = getCachedTypedTrackers(trackers, trackerSize, trackerBounds);
			DrawEntries.LineEntry[] cachedLineTrackers = null;
			if (null != assistPen)
				cachedLineTrackers = getCachedLineTrackers(trackers, trackerBounds);
			if (null == cachedTypedTrackers && null == cachedLineTrackers)
				return;
			var resources = model.ElementTypeResources;
			// The GDI fragment draws from the TrackerBitmapResourceGdi2D type resource.
			var type = resources.GetItem<TrackerBitmapResourceGdi2D>();
			var fragment = new TrackerDrawFragmentGdi2D(
				type, assistPen, trackerSize, cachedTypedTrackers, cachedLineTrackers);
			context.AddFragment(fragment);
		}

		/// <summary>
		/// トラックサイズを作成します
		/// </summary>
		private static double getTrackerSize(View2D view) {
			// The device-space constant is multiplied by the view's scaling. For example, a
			// scaling of 0.5 gives 10 * 0.5 = 5 section units.
			return TrackerSizeInDevice * view.DeviceToSectionScaling;
		}

		/// <summary>
		/// キャッシュリストを作成して返します
		/// </summary>
		private static DrawEntries.TrackerEntry[] getCachedTypedTrackers(IEnumerable<Tracker> trackers, double trackerSize, Rect2D bounds) {
			// A tracker whose Type, read as an int, is not below 生成トラック種類数 is dropped and gets no
			// marker.
			var typeLimit = TrackerImages.生成トラック種類数;
			// The viewport grows by half the diagonal of a marker square of side trackerSize. For
			// size 10 that is 5 * 1.414 ≈ 7.07 on every side, so a marker centred up to that far
			// outside the viewport is still kept.
			bounds.Inflate(trackerSize / 2 * RealType.Sqrt2);
			var cachedTypedTrackers = trackers
				.Where(track => (int)track.Type < typeLimit)
				.Where(track => bounds.Contains((Vector2)track.Point))
				.Select(track => new DrawEntries.TrackerEntry(track.Type, track.Point, track.Vector))
				.ToArray();
			// An empty result becomes null so callers can test a single value.
			if (0 == cachedTypedTrackers.Length)
				return null;
			return cachedTypedTrackers;
		}

		/// <summary>
		/// キャッシュリストを作成して返します
		/// </summary>
		private static DrawEntries.LineEntry[] getCachedLineTrackers(IEnumerable<Tracker> trackers, Rect2D bounds) {
			var cachedLineTrackers = trackers
				.Where(track => TrackerReferenceType.Base == track.ReferenceType)
				.Select(track => Line2D.FromStartEnd((Vector2)track.BasePoint, (Vector2)track.Point))
				.Where(line => bounds.IntersectsWith(line.Bounds))
				.Select(line => new DrawEntries.LineEntry(line))
				.ToArray();
			// An empty result becomes null, matching getCachedTypedTrackers.
			if (0 == cachedLineTrackers.Length)
				return null;
			return cachedLineTrackers;
		}

		/// <summary>
		/// Direct3D 11 用のキャッシュリストを作成して返します
		/// </summary>
		private static DrawEntries.TrackerEntry[] drawDirect3D11_getCachedTypedTrackers(IEnumerable<Tracker> trackers) {
			var generic2Ds = TrackerImages.生成トラック種類数;
			// Points go into the entries without any viewport test. Only the Stereo3D flag and the
			// type limit decide what is kept.
			var cachedTypedTrackers = trackers
				.Where(track => 0 != (track.ViewType & TrackerViewType.Stereo3D))
				.Where(track => (int)track.Type < generic2Ds)
				.Select(track => new DrawEntries.TrackerEntry(track.Type, track.Point, track.Vector))
				.ToArray();
			// An empty result becomes null, which makes drawDirect3D11 return without adding a
			// fragment.
			if (0 == cachedTypedTrackers.Length)
				return null;
			return cachedTypedTrackers;
		}

		/// <summary>
		/// 要素のインスタンスを初期化する。
		/// </summary>
		protected TrackersElement(ElementFactory factory)
			: base(factory) {
		}

		/// <summary>
		/// 要素のインスタンスを初期化する。
		/// </summary>
		public TrackersElement()
			: this(TrackersElementFactory.Instance) {
		}

		/// <summary>
		/// この要素の複製を作成して返す。
		/// </summary>
		/// <returns>作成された複製。</returns>
		protected override Element CloneCore() {
			// Cloning this element is not supported, so any clone request ends in this exception.
			throw new NotSupportedException();
		}

		/// <summary>
		/// リソースの破棄を行う。
		/// </summary>
		/// <param name="context">リソースを Dispose するタイミングを表すリソース破棄文脈。</param>
		/// <param name="completely"><paramref name="context" /> が最終的な破棄を表している場合は true を、そうでない場合は false を渡す</param>
		public override void DisposeResource(ResourceDisposeContext context, bool completely) {
			// Only a dispose context matching RenderTargetDirect3D9 releases the cached Direct3D 9
			// resource. The base class is told about every context.
			if (ResourceDisposeContext.Matches(context, typeof(RenderTargetDirect3D9)))
				this.disposeRenderTargetResources(completely);
			base.DisposeResource(context, completely);
		}

		/// <summary>
		/// このオブジェクトを保存します。
		/// </summary>
		/// <param name="storer">ディスクアクセスに使用しているストアラ。</param>
		/// <param name="element">このオブジェクトを保存する要素。</param>
		protected override void SaveCore(DocumentStorer storer, XmlElement element) {
			// Persisting this element is not supported. Saving throws, and so does LoadCore below.
			throw new NotSupportedException();
		}

		/// <summary>
		/// このオブジェクトを読込みます。
		/// </summary>
		/// <param name="loader">ディスクアクセスに使用しているローダ。</param>
		/// <param name="element">このオブジェクトを保存する要素。</param>
		protected override void LoadCore(DocumentLoader loader, XmlElement element) {
			throw new NotSupportedException();
		}

		/// <summary>
		/// Debugビルド時のオブジェクトの内容を文書化します。
		/// </summary>
		/// <param name="documentator">ドキュメントの文脈を表すインスタンス。</param>
		public override void OutputDebugDocument(DebuggeeDocumentator documentator) {
			base.OutputDebugDocument(documentator);
			// The tracker count is written only when the array is set.
			if (null != this.Trackers)
				documentator.AddParagraph("点の数:{0}", new object[] { this.Trackers.Length });
		}

		/// <summary>
		/// Direct3D 9 のリソースを取得します
		/// </summary>
		private TrackersElementResourceDirect3D9 getDirect3D9Resource(ElementDrawContextDirect3D9 context) {
			// Created once, then reused by every later Direct3D 9 draw until
			// disposeRenderTargetResources clears the field.
			if (null != this.direct3D9Resource)
				return this.direct3D9Resource;
			// Built from the whole Trackers array, with no Graph2D or Stereo3D filtering at this
			// point.
			this.direct3D9Resource = new TrackersElementResourceDirect3D9(context, this.Trackers);
			// This Keep must be matched by the Unkeep in disposeRenderTargetResources.
			this.direct3D9Resource.Keep();
			return this.direct3D9Resource;
		}

		/// <summary>
		/// 3D描画時の要素描画処理
		/// </summary>
		/// <param name="context">要素描画の文脈。</param>
		/// <param name="modifier">要素の修飾子。</param>
		private void draw3D(ElementDrawContextDirect3D9 context, OperationElementModifier modifier) {

			var model = context.Model;
			var resources = model.ElementTypeResources;
			// The shared type resource and the per-element cached resource together feed the
			// Direct3D 9 fragment.
			var type3D9 = resources.GetItem<TrackersElementTypeResourceDirect3D9>();
			var resource3D9 = getDirect3D9Resource(context);
			var drawFragment = new TrackersElementDrawFragmentDirect3D9(type3D9, resource3D9);
			context.AddFragment(drawFragment);
		}
		/// <summary>
		/// 要素を操作するための方法を提供する。
		/// 派生クラスで上書きして単にこのメソッドの基底クラスの実装を呼び出すと、
		/// <see cref="T:GetBoundsElementOperation" /> 操作修飾子に対応する。
		/// </summary>
		/// <param name="operation">操作。</param>
		/// <param name="modifier">操作修飾子。</param>
		/// <returns><see cref="P:ElementOperationResult.Accepted" /> 操作修飾子に、
		/// 操作が成功した場合は真を、そうでない場合は偽を渡します。</returns>
		protected bool OperateCore(GetBoundsElementOperation operation, OperationElementModifier modifier) {

			// With no trackers the operation is not accepted, and no bounds are set.
			if (null == this.Trackers || 0 == this.Trackers.Length)
				return false;
			var view2D = operation.View as View2D;
			if (null != view2D) {
				// Drag and Point purposes need the marker's extent. Every other purpose gets the
				// bare point rectangle.
				var statted1 = ElementBoundsPurpose.Drag | ElementBoundsPurpose.Point;
				var statted2 = ElementBoundsPurpose.All & ~statted1;
				// Unites the 2D-projected points of Graph2D trackers, starting from Rect2D.Empty.
				// If none is flagged, the result stays Empty but the method still returns true.
				var bounds = this.Trackers
					.Where(track => 0 != (track.ViewType & TrackerViewType.Graph2D))
					.Aggregate(Rect2D.Empty, (curBounds, track) => Rect2D.Unite(curBounds, (Vector2)track.Point));
				// The point-only rectangle is reported for the other purposes first, before bounds
				// is inflated below.
				operation.SetBounds(bounds, statted2, setPadding: true, flushInitial: false);
				// Inflated by the same half-diagonal as in getCachedTypedTrackers, for example
				// about 7.07 for a marker size of 10, and set only if the caller asked for Drag or
				// Point.
				if (ElementBoundsPurpose.None != (operation.RequiredPurpose & statted1)) {
					var trackSize = getTrackerSize(view2D);
					bounds.Inflate(trackSize / 2 * RealType.Sqrt2);
					operation.SetBounds(bounds, statted1, setPadding: true, flushInitial: false);
				}
				return true;
			}
			{
				// Any view that is not a View2D gets the 3D union of the Stereo3D trackers' points
				// for all purposes, with no marker padding.
				var bounds = this.Trackers
					.Where(track => 0 != (track.ViewType & TrackerViewType.Stereo3D))
					.Aggregate(Rect3D.Empty, (curBounds, track) => Rect3D.Unite(curBounds, track.Point));
				operation.SetBounds(bounds, ElementBoundsPurpose.All, setPadding: true, flushInitial: false);
			}
			return true;
		}

		/// <summary>
		/// 要素を操作するための方法を提供する。
		/// 派生クラスで上書きして単にこのメソッドの基底クラスの実装を呼び出すと、
		/// <see cref="T:GetBoundsElementOperation" /> 操作修飾子に対応する。
		/// </summary>
		/// <param name="operation">操作。</param>
		/// <param name="modifier">操作修飾子。</param>
		/// <returns><see cref="P:ElementOperationResult.Accepted" /> 操作修飾子に、
		/// 操作が成功した場合は真を、そうでない場合は偽を渡します。</returns>
		[EditorBrowsable(EditorBrowsableState.Never)]
		[Obsolete("OperateCore(GetBoundsElementOperation,OperationElementModifier )")]
		protected bool Operate(GetBoundsElementOperation operation, OperationElementModifier modifier) {
			// Kept only as a forward to the typed OperateCore overload.
			return this.OperateCore(operation, modifier);
		}

		/// <summary>
		/// 要素を操作するための方法を提供します。
		/// 派生クラスで上書きして単にこのメソッドの基底クラスの実装を呼び出すと、
		/// プラットフォーム定義のインターフェイスと、<paramref name="modifier" />
		/// を引数として渡す、または何もしない、の二通りの操作方法を使用できます。
		/// </summary>
		/// <param name="operation">操作。</param>
		/// <param name="modifier">操作修飾子。</param>
		/// <returns><see cref="P:ElementOperationResult.Accepted" /> 操作修飾子に、
		/// 操作が成功した場合は真を、そうでない場合は偽を渡します。</returns>
		protected override bool OperateCore(ElementOperation operation, OperationElementModifier modifier) {
			// Bounds requests go to the typed overload. Every other operation is left to the base
			// class.
			var getBoundsOperation = operation as GetBoundsElementOperation;
			if (null != getBoundsOperation)
				return OperateCore(getBoundsOperation, modifier);
			return base.OperateCore(operation, modifier);
		}

		/// <summary>
		/// 要素が実際に表示されるときの表示内容を描画する。
		/// </summary>
		/// <param name="context">この修飾子による描画の文脈。</param>
		/// <param name="modifier">要素の修飾子。</param>
		public override void Draw(ElementDrawContext context, OperationElementModifier modifier) {
			// The base drawing runs first, even when the checks below draw nothing for the
			// trackers.
			base.Draw(context, modifier);
			// Views with the Cached3D behavior draw no trackers through this method.
			if (0 != (context.View.Behavior & ViewBehavior.Cached3D)) {
				return;
			}
			if (null == this.Trackers)
				return;
			if (0 == this.Trackers.Length)
				return;
			// The context's runtime type is tested in this order and the first match draws. A
			// context of any other type draws no trackers.
			if (context is ElementDrawContextWpf2D) {
				this.drawWpf2D((ElementDrawContextWpf2D)context, modifier);
				return;
			}
			if (context is ElementDrawContextGdi2D) {
				this.drawGdi2D((ElementDrawContextGdi2D)context, modifier);
				return;
			}
			if (context is ElementDrawContextDirect3D9) {
				// Direct3D 9 goes through the cached resource instead of building per-draw entry
				// arrays.
				this.draw3D((ElementDrawContextDirect3D9)context, modifier);
				return;
			}
			if (context is ElementDrawContextDirect3D112D) {
				this.drawDirect3D112D((ElementDrawContextDirect3D112D)context, modifier);
				return;
			}
			if (context is ElementDrawContextDirect2D1) {
				this.drawDirect2D1((ElementDrawContextDirect2D1)context, modifier);
				return;
			}
			if (context is ElementDrawContextDirect3D11) {
				this.drawDirect3D11((ElementDrawContextDirect3D11)context, modifier);
				return;
			}
		}

		/// <summary>
		/// WPF 2D 上に要素の絵を描くメソッド。
		/// </summary>
		private void drawWpf2D(ElementDrawContextWpf2D context, OperationElementModifier modifier) {

			var view = context.View;
			var assistPen = context.CreateAssistantPen();
			// The WPF path follows the other 2D paths, but its fragment takes no shared type
			// resource.
			var trackers = this.Trackers
				.Where(track => 0 != (track.ViewType & TrackerViewType.Graph2D))
				.Reverse();
			var trackerSize = getTrackerSize(view);
			var trackerBounds = view.ViewportBounds;
			var cachedTypedTrackers = getCachedTypedTrackers(trackers, trackerSize, trackerBounds);
			DrawEntries.LineEntry[] cachedLineTrackers = null;
			if (null != assistPen)
				cachedLineTrackers = getCachedLineTrackers(trackers, trackerBounds);
			if (null == cachedTypedTrackers && null == cachedLineTrackers)
				return;
			// The fragment gets the assistant pen, the marker size and both lists, either of which
			// may be null.
			var drawFragment = new TrackerDrawFragmentWpf2D(
				assistPen, trackerSize, cachedTypedTrackers, cachedLineTrackers);
			context.AddFragment(drawFragment);
		}
	}
}
