using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using CyteNo.TrendX.Controls;
using CyteNo.TrendX.Math.Geometry;

namespace CyteNo.TrendX.VisualModel
{
	/// <summary>
	/// ビューを画面に表示し、マウスとキーの入力でカメラを操作するコントロールを表します。
	/// </summary>
	public abstract class ViewControl : System.Windows.Controls.Control, IDisposable
	{
		readonly ReadOnlyCollection<RenderTarget> renderTargets;
		View view;
		bool captionIsVisible = true;
		static UIContents uiContents;
		static UIState uiState;
		CommandManager watchedManager;
		Point? dragStart;
		Point dragLast;
		CameraOperation dragOperation;
		bool isDisposed;

		/// <summary>最後にキーボードのフォーカスかマウスの操作を受けたコントロールを取得します。</summary>
		internal static ViewControl LastActive { get; private set; }

		/// <summary>描画先を指定して、新しいコントロールのインスタンスを初期化します。</summary>
		/// <param name="renderTargets">コントロールが持つ描画先。最初の描画先がビューの描画先になります。</param>
		protected ViewControl(params RenderTarget[] renderTargets)
		{
			this.renderTargets = new ReadOnlyCollection<RenderTarget>(renderTargets ?? new RenderTarget[0]);
			this.Focusable = true;
		}

		/// <summary>コントロールが持つ描画先を取得します。</summary>
		public IList<RenderTarget> RenderTargets
		{
			get { return this.renderTargets; }
		}

		/// <summary>表示しているビューを取得します。</summary>
		public View View
		{
			get { return this.view; }
		}

		/// <summary>表示しているビューのモデルを取得します。</summary>
		public Model Model
		{
			get { return this.view != null ? this.view.Model : null; }
		}

		/// <summary>表示しているビューのコマンドマネージャを取得します。</summary>
		public CommandManager CommandManager
		{
			get { return this.view != null ? this.view.CommandManager : null; }
		}

		/// <summary>
		/// ビューの内容を表示する UI 要素の組を取得します。すべてのコントロールで共通で、要素は最後に使われたコントロールで
		/// （<see cref="IStateUI.UpdateContents"/>）更新されます。
		/// </summary>
		public static UIContents UIContents
		{
			get
			{
				return uiContents ?? (uiContents = new UIContents(e =>
				{
					var control = LastActive;
					if (control != null)
						((IStateUI)e).UpdateContents(control);
				}));
			}
		}

		/// <summary>
		/// ビューとコマンドの状態を表示する UI 要素の組を取得します。すべてのコントロールで共通で、要素は最後に使われたコントロールで
		/// （<see cref="IStateUI.UpdateState"/>）更新されます。
		/// </summary>
		public static UIState UIState
		{
			get
			{
				return uiState ?? (uiState = new UIState(e =>
				{
					var control = LastActive;
					if (control != null)
						((IStateUI)e).UpdateState(control);
				}));
			}
		}

		internal void AttachView(View view)
		{
			if (this.view != null && this.view != view)
				this.view.Control = null;

			this.view = view;
			view.CommandManagerAttached += this.view_CommandManagerChanged;
			view.CommandManagerDetaching += this.view_CommandManagerChanged;
			this.WatchManager(view.CommandManager);
			this.UpdateDeviceSize();
			this.UpdateUI();
		}

		internal void DetachView(View view)
		{
			if (this.view != view)
				return;

			view.CommandManagerAttached -= this.view_CommandManagerChanged;
			view.CommandManagerDetaching -= this.view_CommandManagerChanged;
			this.WatchManager(null);
			this.view = null;
			this.UpdateUI();
		}

		void view_CommandManagerChanged(object sender, EventArgs e)
		{
			// 切り離しの通知はまだ古いマネージャを持つので、その場合は監視をやめる。
			var manager = this.view != null ? this.view.CommandManager : null;
			this.WatchManager(manager == this.watchedManager ? null : manager);
			this.UpdateUI();
		}

		void WatchManager(CommandManager manager)
		{
			if (this.watchedManager != null)
				this.watchedManager.ActiveCommandChanged -= this.manager_StateChanged;
			this.watchedManager = manager;
			if (manager != null)
				manager.ActiveCommandChanged += this.manager_StateChanged;
		}

		void manager_StateChanged(object sender, EventArgs e)
		{
			if (LastActive == this)
				UIState.UpdateElements();
		}

		/// <summary>UI 要素を、このコントロールが最後に使われたコントロールなら（まだ使われたコントロールがなければ、このコントロールを最後に使われたものとして）更新します。</summary>
		void UpdateUI()
		{
			if (LastActive == null && this.view != null)
				LastActive = this;
			if (LastActive != this)
				return;
			UIContentsManager.UpdateElementsFromContents(UIContents);
			UIState.UpdateElements();
		}

		/// <summary>ビューの見出し（断面の番号）を左上に表示するかどうかを取得または設定します。</summary>
		public bool CaptionIsVisible
		{
			get { return this.captionIsVisible; }
			set
			{
				if (this.captionIsVisible == value)
					return;
				this.captionIsVisible = value;
				this.InvalidateVisual();
			}
		}

		/// <summary>右クリックで開くコンテキスト メニューを取得または設定します。<see langword="null"/> ならメニューを開きません。</summary>
		public System.Windows.Controls.ContextMenu ContextMenuTemplate
		{
			get { return this.ContextMenu; }
			set { this.ContextMenu = value; }
		}

		/// <summary>入力位置を補正する操作を今行えるかどうか（補正器と実行中のコマンドがあるかどうか）を取得します。</summary>
		/// <param name="type">補正の種類。</param>
		public bool CanInvokeDirectAction(CorrectionType type)
		{
			var manager = this.CommandManager;
			return manager != null && manager.Corrector != null && manager.ActiveCommand != null;
		}

		/// <summary>コマンドマネージャの補正器で入力位置を補正します。</summary>
		/// <param name="type">補正の種類。</param>
		/// <returns>補正の結果。補正できない場合は取り消し。</returns>
		public CorrectionResult InvokeDirectAction(CorrectionType type)
		{
			if (!this.CanInvokeDirectAction(type))
				return CorrectionResult.Cancel;
			return this.CommandManager.Corrector.Act(this.CommandManager, type);
		}

		/// <summary>表示しているビューを再描画します。</summary>
		/// <param name="content">再描画する内容。</param>
		public void UpdateRender(UpdateRenderContent content)
		{
			if (this.view != null)
				this.view.UpdateRender(content);
		}

		#region 複製

		/// <summary>派生クラスで、同じ型の新しいコントロールを作成します。</summary>
		protected abstract ViewControl CreateInstance();

		/// <summary>派生クラスで、元のコントロールの設定をこのコントロールへ写します。</summary>
		/// <param name="source">元のコントロール。</param>
		protected virtual void CloneCore(ViewControl source)
		{
			this.Width = source.Width;
			this.Height = source.Height;
		}

		/// <summary>コントロールの複製を作成します。複製はビューを表示していません。</summary>
		public ViewControl Clone()
		{
			var control = this.CreateInstance();
			control.CloneCore(this);
			return control;
		}

		#endregion

		#region 描画

		/// <summary>コントロールの画面へ描く描画先の描画を、描画先の順に描きます。</summary>
		protected override void OnRender(DrawingContext drawingContext)
		{
			base.OnRender(drawingContext);
			foreach (var target in this.renderTargets)
			{
				var controlTarget = target as IControlRenderTarget;
				var drawing = controlTarget != null ? controlTarget.Drawing : null;
				if (drawing != null)
					drawingContext.DrawDrawing(drawing);
			}

			var section = this.view != null ? this.view.Section : null;
			if (this.captionIsVisible && section != null)
			{
				var text = new FormattedText(section.Key.ToString(System.Globalization.CultureInfo.CurrentCulture), System.Globalization.CultureInfo.CurrentCulture,
					FlowDirection.LeftToRight, new Typeface("Segoe UI"), 12, Brushes.Gray);
				drawingContext.DrawText(text, new Point(4, 2));
			}
		}

		#endregion

		#region 入力

		void UpdateDeviceSize()
		{
			if (this.view == null)
				return;

			var width = this.ActualWidth;
			var height = this.ActualHeight;
			if (width > 0 && height > 0)
				this.view.DeviceSize = new Vector2(width, height);
		}

		bool OperateCamera(CameraOperation operation, Point point, Vector vector, double ratio)
		{
			if (this.view == null || this.view.Camera == null)
				return false;
			if ((this.view.Behavior & ViewBehavior.Movable) == 0)
				return false;
			return this.view.Camera.Operate(operation, point, vector, ratio);
		}

		void Activate()
		{
			var changed = LastActive != this;
			LastActive = this;
			var manager = this.CommandManager;
			if (manager != null && manager.Views.Contains(this.view))
				manager.ActiveView = this.view;
			if (changed)
				this.UpdateUI();
		}

		/// <summary>フォーカスを受けたとき、このコントロールのビューを入力を受けるビューにします。</summary>
		protected override void OnGotKeyboardFocus(KeyboardFocusChangedEventArgs e)
		{
			base.OnGotKeyboardFocus(e);
			this.Activate();
		}

		/// <summary>マウスのボタンが押されたとき、このコントロールのビューを入力を受けるビューにします。</summary>
		protected override void OnPreviewMouseDown(MouseButtonEventArgs e)
		{
			base.OnPreviewMouseDown(e);
			this.Activate();
		}

		/// <summary>大きさが変わったとき、ビューのデバイスの大きさを合わせます。</summary>
		protected override void OnRenderSizeChanged(SizeChangedInfo sizeInfo)
		{
			base.OnRenderSizeChanged(sizeInfo);
			this.UpdateDeviceSize();
		}

		/// <summary>ホイールの回転でカメラをズームします。1 ノッチ（120）で 1 段階です。</summary>
		protected override void OnMouseWheel(MouseWheelEventArgs e)
		{
			base.OnMouseWheel(e);
			var ratio = -e.Delta / 120.0;
			if (this.OperateCamera(CameraOperation.Wheel, e.GetPosition(this), new Vector(), ratio))
				e.Handled = true;
		}

		/// <summary>中ボタンの押下で、ドラッグによるカメラ操作を始めます。ドラッグは移動、Shift キーと同時なら回転、Ctrl キーと同時なら前後移動です。</summary>
		protected override void OnMouseDown(MouseButtonEventArgs e)
		{
			base.OnMouseDown(e);
			if (e.ChangedButton != MouseButton.Middle || this.view == null || this.view.Camera == null)
				return;

			var point = e.GetPosition(this);
			this.dragOperation = (Keyboard.Modifiers & ModifierKeys.Control) != 0 ? CameraOperation.DragZoom
				: (Keyboard.Modifiers & ModifierKeys.Shift) != 0 ? CameraOperation.Drag
				: CameraOperation.Manipulation;
			this.dragStart = this.dragLast = point;
			this.view.Camera.StartOperation(this.dragOperation, point);
			this.CaptureMouse();
			e.Handled = true;
		}

		/// <summary>ドラッグ中の移動量でカメラを操作します。</summary>
		protected override void OnMouseMove(MouseEventArgs e)
		{
			base.OnMouseMove(e);
			if (!this.dragStart.HasValue)
				return;

			var point = e.GetPosition(this);
			var vector = point - this.dragLast;
			this.dragLast = point;
			this.OperateCamera(this.dragOperation, point, vector, 1.0);
		}

		/// <summary>ドラッグによるカメラ操作を終えます。</summary>
		protected override void OnMouseUp(MouseButtonEventArgs e)
		{
			base.OnMouseUp(e);
			if (e.ChangedButton != MouseButton.Middle || !this.dragStart.HasValue)
				return;

			this.dragStart = null;
			this.ReleaseMouseCapture();
			e.Handled = true;
		}

		/// <summary>矢印キーで移動（Shift キーと同時なら回転）、PageUp/PageDown キーでズーム、Home キーでホーム領域を表示します。</summary>
		protected override void OnKeyDown(KeyEventArgs e)
		{
			base.OnKeyDown(e);

			CameraOperation operation;
			switch (e.Key)
			{
				case Key.Left: operation = CameraOperation.Left; break;
				case Key.Right: operation = CameraOperation.Right; break;
				case Key.Up: operation = CameraOperation.Up; break;
				case Key.Down: operation = CameraOperation.Down; break;
				case Key.PageUp: operation = CameraOperation.ZoomIn; break;
				case Key.PageDown: operation = CameraOperation.ZoomOut; break;
				case Key.Home: operation = CameraOperation.HomePosition; break;
				default: return;
			}

			if ((Keyboard.Modifiers & ModifierKeys.Shift) != 0 && e.Key != Key.Home)
				operation |= CameraOperation.Shift;
			if ((Keyboard.Modifiers & ModifierKeys.Control) != 0)
				operation |= CameraOperation.Control;

			var center = new Point(this.ActualWidth / 2, this.ActualHeight / 2);
			if (this.OperateCamera(operation, center, new Vector(), 0.0))
				e.Handled = true;
		}

		#endregion

		#region 破棄

		/// <summary>コントロールと描画先が持つ資源を解放します。</summary>
		public void Dispose()
		{
			this.Dispose(true);
			GC.SuppressFinalize(this);
		}

		/// <summary>派生クラスで、コントロールが持つ資源を解放します。</summary>
		protected virtual void Dispose(bool disposing)
		{
			if (this.isDisposed)
				return;

			this.isDisposed = true;
			if (!disposing)
				return;

			if (LastActive == this)
				LastActive = null;
			if (this.view != null)
				this.view.Control = null;
			foreach (var target in this.renderTargets)
				target.Dispose();
		}

		#endregion
	}
}
