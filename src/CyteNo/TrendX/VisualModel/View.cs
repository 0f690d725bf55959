using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using CyteNo.TrendX.Math.Geometry;
using CyteNo.TrendX.Math.Geometry2D;
using CyteNo.TrendX.Math.Geometry3D;

namespace CyteNo.TrendX.VisualModel
{
	/// <summary>
	/// モデルの断面をカメラを通して表示するビューを表します。
	/// </summary>
	/// <remarks>
	/// ビューはモデルの <c>Views</c> に追加されたときにモデルへ接続され、<see cref="SectionKey"/> の断面を表示します。
	/// デバイス座標とビュー（断面）座標の変換は派生クラスがカメラを使って行います。
	/// </remarks>
	public abstract class View : IDebuggee, IDisposable
	{
		#region フィールド

		readonly ViewBehavior behavior;
		Model model;
		// ViewControl は WPF のコントロールなので、WPF のない環境でもビューを読み込めるように object で持つ（背景と編集ツールも同じ）。
		object control;
		RenderTarget renderTarget;
		CommandManager commandManager;
		Camera camera;
		Vector2 deviceSize = new Vector2(1, 1);
		uint? sectionKey;
		Section section;
		Sheet sheet;
		HomeArea homeArea;
		Grid grid;
		object background;
		object editTools;
		ElementRenderOrder elementRenderOrder;
		bool isPrinting;
		bool isVisible = true;
		View masterView;
		readonly List<View> subViews = new List<View>();

		static object defaultBackground;
		static object defaultEditTools;
		static readonly Grid DefaultGrid = new Grid();

		#endregion

		#region 初期化

		/// <summary>
		/// 振る舞いを指定して、新しいビューのインスタンスを初期化します。
		/// </summary>
		/// <param name="behavior">ビューの振る舞い。</param>
		protected View(ViewBehavior behavior)
		{
			this.behavior = behavior;
		}

		#endregion

		#region イベント

		/// <summary>デバイスの大きさが変わったときに発生します。</summary>
		public event EventHandler DeviceSizeChanged;

		/// <summary>カメラまたはその状態が変わったときに発生します。</summary>
		public event EventHandler<CameraChangedEventArgs> CameraChanged;

		/// <summary>断面が接続されたときに発生します。</summary>
		public event EventHandler SectionAttached;

		/// <summary>断面が切り離される直前に発生します。</summary>
		public event EventHandler SectionDetaching;

		/// <summary>コマンドマネージャが接続されたときに発生します。</summary>
		public event EventHandler CommandManagerAttached;

		/// <summary>コマンドマネージャが切り離される直前に発生します。</summary>
		public event EventHandler CommandManagerDetaching;

		/// <summary>モデルへ接続されたときに発生します。</summary>
		public event EventHandler ModelAttached;

		#endregion

		#region プロパティ

		/// <summary>ビューの振る舞いを取得します。</summary>
		public ViewBehavior Behavior
		{
			get { return this.behavior; }
		}

		/// <summary>ビューが接続されているモデルを取得します。</summary>
		public Model Model
		{
			get { return this.model; }
		}

		/// <summary>ビューを表示するコントロールを取得または設定します。コントロールの最初の描画先がこのビューの描画先になります。</summary>
		public ViewControl Control
		{
			get { return (ViewControl)this.control; }
			set
			{
				if (this.control == value)
					return;

				var old = (ViewControl)this.control;
				this.control = null;
				if (old != null)
				{
					old.DetachView(this);
					if (old.RenderTargets.Contains(this.RenderTarget))
						this.RenderTarget = null;
				}

				this.control = value;
				if (value != null)
				{
					value.AttachView(this);
					if (value.RenderTargets.Count > 0)
						this.RenderTarget = value.RenderTargets[0];
				}
			}
		}

		/// <summary>ビューの描画先を取得または設定します。</summary>
		public RenderTarget RenderTarget
		{
			get { return this.renderTarget; }
			set
			{
				if (this.renderTarget == value)
					return;

				if (this.renderTarget != null)
					this.renderTarget.DetachView(this);
				this.renderTarget = value;
				if (value != null)
					value.AttachView(this);
			}
		}

		/// <summary>ビューに入力を送るコマンドマネージャを取得または設定します。</summary>
		public CommandManager CommandManager
		{
			get { return this.commandManager; }
			set
			{
				if (this.commandManager == value)
					return;

				if (this.commandManager != null)
				{
					this.CommandManagerDetaching?.Invoke(this, EventArgs.Empty);
					this.commandManager.DetachView(this);
				}
				this.commandManager = value;
				if (value != null)
				{
					value.AttachView(this);
					this.CommandManagerAttached?.Invoke(this, EventArgs.Empty);
				}
			}
		}

		/// <summary>ビューのカメラを取得または設定します。</summary>
		public Camera Camera
		{
			get { return this.camera; }
			set
			{
				if (this.camera == value)
					return;

				if (this.camera != null)
					this.camera.DetachView(this);
				this.camera = value;
				if (value != null)
					value.AttachView(this);

				this.OnCameraChanged(UpdateRenderContent.All);
			}
		}

		/// <summary>描画先デバイスの大きさ（ピクセル）を取得または設定します。</summary>
		public Vector2 DeviceSize
		{
			get { return this.deviceSize; }
			set
			{
				if (this.deviceSize.X == value.X && this.deviceSize.Y == value.Y)
					return;

				this.deviceSize = value;
				this.DeviceSizeChanged?.Invoke(this, EventArgs.Empty);
				this.UpdateRender(UpdateRenderContent.All);
			}
		}

		/// <summary>表示する断面のキーを取得または設定します。</summary>
		public uint? SectionKey
		{
			get { return this.sectionKey; }
			set
			{
				if (this.sectionKey == value)
					return;

				this.sectionKey = value;
				this.ResolveSection();
			}
		}

		/// <summary>表示している断面を取得します。</summary>
		public Section Section
		{
			get { return this.section; }
		}

		/// <summary>ビューに固有のシートを取得または設定します。</summary>
		public Sheet Sheet
		{
			get { return this.sheet; }
			set
			{
				this.sheet = value;
				this.UpdateRender(UpdateRenderContent.Background);
			}
		}

		/// <summary>有効なシート（ビュー固有のシート、なければ断面のシート）を取得します。</summary>
		public Sheet EnabledSheet
		{
			get
			{
				if (this.sheet != null)
					return this.sheet;
				return this.section != null ? this.section.Sheet : null;
			}
		}

		/// <summary>ビューに固有のホーム領域を取得または設定します。</summary>
		public HomeArea HomeArea
		{
			get { return this.homeArea; }
			set
			{
				this.homeArea = value;
				this.UpdateRender(UpdateRenderContent.Background);
			}
		}

		/// <summary>有効なホーム領域（ビュー固有のもの、なければモデルのもの）を取得します。</summary>
		public HomeArea EnabledHomeArea
		{
			get
			{
				if (this.homeArea != null)
					return this.homeArea;
				return this.model != null ? this.model.HomeArea : null;
			}
		}

		/// <summary>ビューに固有のグリッドを取得または設定します。</summary>
		public Grid Grid
		{
			get { return this.grid; }
			set
			{
				this.grid = value;
				this.UpdateRender(UpdateRenderContent.Background);
			}
		}

		/// <summary>有効なグリッドを取得します。</summary>
		public Grid EnabledGrid
		{
			get { return this.grid ?? DefaultGrid; }
		}

		/// <summary>ビューに固有の背景を取得または設定します。</summary>
		public Background Background
		{
			get { return (Background)this.background; }
			set
			{
				this.background = value;
				this.UpdateRender(UpdateRenderContent.All);
			}
		}

		/// <summary>有効な背景を取得します。</summary>
		public Background EnabledBackground
		{
			get { return (Background)(this.background ?? (defaultBackground ?? (defaultBackground = new Background()))); }
		}

		/// <summary>ビューに固有の編集ツールの表示設定を取得または設定します。</summary>
		public EditTools EditTools
		{
			get { return (EditTools)this.editTools; }
			set
			{
				this.editTools = value;
				this.UpdateRender(UpdateRenderContent.All);
			}
		}

		/// <summary>有効な編集ツールの表示設定を取得します。</summary>
		public EditTools EnabledEditTools
		{
			get { return (EditTools)(this.editTools ?? (defaultEditTools ?? (defaultEditTools = new EditTools()))); }
		}

		/// <summary>要素の描画順序を取得または設定します。</summary>
		public ElementRenderOrder ElementRenderOrder
		{
			get { return this.elementRenderOrder; }
			set
			{
				if (this.elementRenderOrder == value)
					return;

				this.elementRenderOrder = value;
				this.UpdateRender(UpdateRenderContent.Element);
			}
		}

		/// <summary>印刷のために設定されているかどうかを取得します。</summary>
		public bool IsPrinting
		{
			get { return this.isPrinting; }
		}

		/// <summary>ビューが表示されるかどうかを取得または設定します。</summary>
		public bool IsVisible
		{
			get { return this.isVisible; }
			set
			{
				if (this.isVisible == value)
					return;

				this.isVisible = value;
				this.MasterView.UpdateRender(UpdateRenderContent.All);
			}
		}

		/// <summary>このビューを重ね合わせているビュー（重ね合わせの最上位のビュー）を取得します。</summary>
		public View MasterView
		{
			get { return this.masterView != null ? this.masterView.MasterView : this; }
		}

		/// <summary>このビューと、重ね合わされるすべてのビューを、描画の手前から順に取得します。</summary>
		public IEnumerable<View> CombinedViews
		{
			get
			{
				yield return this;
				foreach (var sub in this.subViews)
					foreach (var view in sub.CombinedViews)
						yield return view;
			}
		}

		/// <summary>重ね合わされるビューのうち、表示されるビューを取得します。</summary>
		public IEnumerable<View> VisibleCombinedViews
		{
			get { return this.CombinedViews.Where(view => view.IsVisible); }
		}

		/// <summary>カメラの平行移動で描画内容を流用できるデバイス上の矩形を取得します。</summary>
		public Rect2D CameraShiftDeviceRect
		{
			get { return new Rect2D(0, 0, this.DeviceSize.X, this.DeviceSize.Y); }
		}

		/// <summary>ビューポートの大きさ（断面座標系）を取得します。</summary>
		public abstract Vector2 ViewportSize { get; }

		/// <summary>ワールド座標系とビュー座標系の変換行列の組を取得します。</summary>
		public abstract MatrixPair4 ViewMatrix { get; }

		/// <summary>スクリーン座標系とワールド座標系の変換行列の組を取得します。</summary>
		public abstract MatrixPair4 ScreenMatrix { get; }

		/// <summary>2D のスクリーン座標系から断面座標系への変換行列の組を取得します。2D で表せない場合は <see langword="null"/>。</summary>
		public virtual MatrixPair2D? ScreenToSectionMatrix2D
		{
			get { return null; }
		}

		/// <summary>要素の描画範囲に加える余白を取得します。</summary>
		public virtual Vector3? DrawBoundsMargin
		{
			get { return null; }
		}

		/// <summary>スナップ機能を取得します。</summary>
		protected abstract Snapper Snapper { get; }

		#endregion

		#region 接続

		internal void AttachModel(Model model)
		{
			if (this.model == model)
				return;
			if (this.model != null)
				throw new InvalidOperationException();

			this.model = model;
			this.ResolveSection();
			this.ModelAttached?.Invoke(this, EventArgs.Empty);

			foreach (var sub in this.subViews)
				sub.AttachModel(model);
		}

		internal void DetachModel()
		{
			if (this.model == null)
				return;

			foreach (var sub in this.subViews)
				sub.DetachModel();

			this.SetSection(null);
			this.model = null;
		}

		/// <summary>重ね合わせるビューを追加します。</summary>
		/// <param name="view">追加するビュー。</param>
		public void AddSubView(View view)
		{
			if (view == null)
				throw new ArgumentNullException("view");
			if (view.masterView != null)
				throw new InvalidOperationException();

			view.masterView = this;
			this.subViews.Add(view);
			if (this.model != null)
				view.AttachModel(this.model);
			this.UpdateRender(UpdateRenderContent.All);
		}

		void ResolveSection()
		{
			Section found = null;
			if (this.model != null && this.sectionKey.HasValue)
				this.model.SectionMap.TryGetValue(this.sectionKey.Value, out found);
			this.SetSection(found);
		}

		void SetSection(Section value)
		{
			if (this.section == value)
				return;

			if (this.section != null)
				this.SectionDetaching?.Invoke(this, EventArgs.Empty);
			this.section = value;
			if (value != null)
				this.SectionAttached?.Invoke(this, EventArgs.Empty);

			this.UpdateRender(UpdateRenderContent.All);
		}

		#endregion

		#region 描画

		/// <summary>指定された内容を再描画します。</summary>
		/// <param name="content">再描画する内容。</param>
		public void UpdateRender(UpdateRenderContent content)
		{
			this.UpdateRender(content, null);
		}

		/// <summary>指定された内容の、指定された範囲（断面座標系）を再描画します。</summary>
		/// <param name="content">再描画する内容。</param>
		/// <param name="bounds">再描画する範囲。<see langword="null"/> ならビュー全体。</param>
		public void UpdateRender(UpdateRenderContent content, Rect3D? bounds)
		{
			if (this.renderTarget == null)
				return;

			var parameter = new UpdateRenderParameter();
			parameter.Add(content ?? UpdateRenderContent.All, bounds);
			this.renderTarget.UpdateRender(parameter);
		}

		/// <summary>断面座標系の範囲がビューポートと交わるかどうかを調べます。</summary>
		/// <param name="bounds">調べる範囲。</param>
		/// <param name="clipRect">ビューポートの代わりに使うクリップ範囲。<see langword="null"/> ならビューポート。</param>
		public bool IntersectsWithViewport(Rect3D bounds, Rect3D? clipRect)
		{
			var margin = this.DrawBoundsMargin;
			if (margin.HasValue)
			{
				bounds.Origin -= margin.Value;
				bounds.Size += margin.Value * 2;
			}
			return this.IntersectsWithViewportCore(bounds, clipRect);
		}

		/// <summary>派生クラスで、断面座標系の範囲がビューポートと交わるかどうかを調べます。</summary>
		protected abstract bool IntersectsWithViewportCore(Rect3D bounds, Rect3D? clipRect);

		/// <summary>ビュー座標の位置をデバイス座標へ変換します。デバイスに写らない場合は <see langword="null"/>。</summary>
		public abstract Point? TransformPositionViewToDevice(Vector3 position);

		/// <summary>デバイス座標の位置を、その位置に写るビュー座標の視線へ変換します。</summary>
		public abstract Line3D TransformPositionDeviceToView(Point position);

		/// <summary>デバイス座標の位置を、その位置に写るワールド座標の視線へ変換します。</summary>
		public Line3D TransformPositionDeviceToWorld(Point position)
		{
			var line = this.TransformPositionDeviceToView(position);
			if (this.section == null)
				return line;

			var matrix = this.section.CoordinateSystem.LocalToWorldMatrix;
			var origin = line.Origin;
			var vector = line.Vector;
			origin.TransformPoint(matrix);
			vector.TransformVector(matrix);
			return new Line3D(origin, vector);
		}

		/// <summary>指定位置から見た視線の向き（ワールド座標系）を取得します。</summary>
		public abstract Vector3 GetEyeVector(Vector3 position);

		/// <summary>プローブ（ヒットテストの探索範囲）に使うジオメトリ検索範囲を作成します。</summary>
		/// <param name="inputView">入力を受けたビュー。</param>
		/// <param name="bounds">探索範囲（断面座標系）。</param>
		public abstract GeometryQueryRange CreateProbeGeometryQueryRange(View inputView, Rect2D bounds);

		/// <summary>印刷のための設定を行います。</summary>
		/// <param name="isPrinting">印刷用にする場合は <see langword="true"/>。</param>
		public void SetupForPrint(bool isPrinting)
		{
			this.isPrinting = isPrinting;
			if (isPrinting)
				this.SetupForPrintCore();
			foreach (var sub in this.subViews)
				sub.SetupForPrint(isPrinting);
		}

		/// <summary>派生クラスで、印刷のための表示設定を行います。</summary>
		protected virtual void SetupForPrintCore()
		{
			this.editTools = EditTools.Hidden;
		}

		/// <summary>ビューの表示範囲を印刷するのに適したシートを作成します。</summary>
		public Sheet CreateSuitableSheet()
		{
			var enabled = this.EnabledSheet;
			var sheet = enabled != null ? enabled.Clone() : new Sheet();
			var rect = this.Camera != null ? this.Camera.SheetRect : new Rect2D(Vector2.Zero, this.ViewportSize);
			sheet.Orientation = rect.Size.X >= rect.Size.Y ? SheetOrientation.Landscape : SheetOrientation.Portrait;
			return sheet;
		}

		#endregion

		#region スナップショット

		/// <summary>要素ブロックの要素を含む範囲（断面座標系）を取得します。</summary>
		/// <param name="block">範囲を調べる要素ブロック。</param>
		/// <param name="visibleOnly">表示される要素だけを調べる場合は <see langword="true"/>。</param>
		/// <returns>要素を含む範囲。要素がない場合はモデルの有効領域。</returns>
		public Rect2D GetSnapshotContentBounds(ElementBlock block, bool visibleOnly)
		{
			var bounds = this.GetElementBounds(block, visibleOnly, ElementBoundsType.DrawBounds);
			return bounds.HasValue ? (Rect2D)bounds.Value : (Rect2D)this.model.EffectiveArea;
		}

		internal Rect3D? GetElementBounds(ElementBlock block, bool visibleOnly, ElementBoundsType type)
		{
			var iterator = new ElementIterator(block);
			iterator.Section = this.section;
			if (visibleOnly)
				iterator.Filter = ElementIteratorFilter.ElementVisible | ElementIteratorFilter.LayerVisible;
			return iterator.GetBounds(type, this);
		}

		/// <summary>ビューの現在の表示を、指定された大きさのビットマップに描画します。</summary>
		/// <param name="width">幅（ピクセル）。</param>
		/// <param name="height">高さ（ピクセル）。</param>
		/// <param name="fitsContent">要素を含む範囲にカメラを合わせる場合は <see langword="true"/>。</param>
		public BitmapSource CreateSnapshotBitmap(int width, int height, bool fitsContent)
		{
			var bitmap = new RenderTargetBitmap(width, height, 96, 96, PixelFormats.Pbgra32);
			var clone = this.Clone();
			var model = this.model;
			model.Views.Add(clone);
			try
			{
				if (fitsContent)
					clone.Camera.FitToSheetRect(this.GetSnapshotContentBounds(model.ElementBlocks.Main, true), false);

				foreach (var pair in this.VisibleCombinedViews.Reverse().Zip(clone.VisibleCombinedViews.Reverse(), (source, cited) => new { source, cited }))
				{
					if (pair.source.RenderTarget == null)
						continue;
					using (var target = pair.source.RenderTarget.CreateBitmapRenderTarget(bitmap))
					{
						if (target == null)
							continue;
						pair.cited.DeviceSize = new Vector2(width, height);
						pair.cited.RenderTarget = target;
						var parameter = new UpdateRenderParameter();
						parameter.Add(UpdateRenderContent.Background);
						parameter.Add(UpdateRenderContent.Element);
						target.RenderStill(parameter, model.ElementBlocks.Main);
						pair.cited.RenderTarget = null;
					}
				}
			}
			finally
			{
				model.Views.Remove(clone);
			}
			bitmap.Freeze();
			return bitmap;
		}

		/// <summary>長辺を指定した大きさにして、ビューの表示をビットマップに描画します。</summary>
		/// <param name="size">長辺の大きさ（ピクセル）。</param>
		public BitmapSource CreateSnapshotBitmap(int size)
		{
			var device = this.DeviceSize;
			int width = size, height = size;
			if (device.X >= device.Y)
				height = System.Math.Max(1, (int)(size * device.Y / device.X));
			else
				width = System.Math.Max(1, (int)(size * device.X / device.Y));
			return this.CreateSnapshotBitmap(width, height, false);
		}

		#endregion

		#region 複製

		/// <summary>派生クラスで、同じ型の新しいビューを作成します。</summary>
		public abstract View CreateInstance();

		/// <summary>派生クラスで、元のビューの設定をこのビューへ写します。</summary>
		/// <param name="source">元のビュー。</param>
		public virtual void CloneCore(View source)
		{
			this.deviceSize = source.deviceSize;
			this.sectionKey = source.sectionKey;
			this.sheet = source.sheet;
			this.homeArea = source.homeArea;
			this.grid = source.grid;
			this.background = source.background;
			this.editTools = source.editTools;
			this.elementRenderOrder = source.elementRenderOrder;
			this.isVisible = source.isVisible;
			if (source.camera != null)
				this.Camera = source.camera.Clone();
			foreach (var sub in source.subViews)
				this.AddSubView(sub.Clone());
		}

		/// <summary>ビューの複製を作成します。複製はモデルに接続されていません。</summary>
		public View Clone()
		{
			var view = this.CreateInstance();
			view.CloneCore(this);
			return view;
		}

		#endregion

		#region カメラ

		internal void OnCameraChanged(UpdateRenderContent content)
		{
			this.CameraChanged?.Invoke(this, new CameraChangedEventArgs(content));
			this.UpdateRender(content ?? UpdateRenderContent.All);
		}

		#endregion

		#region 診断

		void IDebuggee.OutputDocument(DebuggeeDocumentator documentator)
		{
			this.OutputDebugDocument(documentator);
		}

		/// <summary>派生クラスで、診断用の文書を出力します。</summary>
		protected virtual void OutputDebugDocument(DebuggeeDocumentator documentator)
		{
			documentator.AddParagraph("Type: {0}", this.GetType().Name);
			documentator.AddParagraph("Behavior: {0}", this.Behavior);
			documentator.AddParagraph("Section: {0}", this.SectionKey);
			documentator.AddParagraph("Device size: {0}", this.DeviceSize);
			if (this.camera != null)
			{
				documentator.BeginSection("Camera");
				((IDebuggee)this.camera).OutputDocument(documentator);
				documentator.EndSection();
			}
		}

		#endregion

		#region 破棄

		/// <summary>ビューをコントロール、描画先、コマンドマネージャから切り離します。</summary>
		public void Dispose()
		{
			this.Dispose(true);
			GC.SuppressFinalize(this);
		}

		/// <summary>派生クラスで、ビューが持つ資源を解放します。</summary>
		protected virtual void Dispose(bool disposing)
		{
			if (!disposing)
				return;

			this.CommandManager = null;
			this.Control = null;
			this.RenderTarget = null;
			this.Camera = null;
		}

		#endregion
	}
}
