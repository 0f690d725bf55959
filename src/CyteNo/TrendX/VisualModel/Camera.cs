using System;
using System.Windows;
using CyteNo.TrendX.Math.Geometry;
using CyteNo.TrendX.Math.Geometry2D;

namespace CyteNo.TrendX.VisualModel
{
	/// <summary>
	/// ビューが断面を写すカメラを表します。
	/// </summary>
	public abstract class Camera : IDebuggee
	{
		#region フィールド

		View view;
		Vector2 screenSize = new Vector2(1, 1);

		/// <summary>ホイールによるズームの中心。すべてのカメラに共通です。</summary>
		public static CameraWheelOperationType WheelOperationType;

		#endregion

		#region 初期化

		/// <summary>スクリーンの大きさを指定して、新しいカメラのインスタンスを初期化します。</summary>
		/// <param name="screenSize">スクリーンの大きさ（断面座標系）。</param>
		protected Camera(Vector2 screenSize)
		{
			this.screenSize = screenSize;
		}

		/// <summary>新しいカメラのインスタンスを初期化します。</summary>
		protected Camera()
		{
		}

		#endregion

		#region イベント

		/// <summary>カメラの状態が変わったときに発生します。</summary>
		public event EventHandler Changed;

		/// <summary>ビューに接続されたときに発生します。</summary>
		public event EventHandler ViewAttached;

		/// <summary>ビューから切り離される直前に発生します。</summary>
		public event EventHandler ViewDetaching;

		#endregion

		#region プロパティ

		/// <summary>カメラが接続されているビューを取得します。</summary>
		public View View
		{
			get { return this.view; }
		}

		/// <summary>スクリーンの大きさ（断面座標系）を取得または設定します。</summary>
		public Vector2 ScreenSize
		{
			get { return this.screenSize; }
			set
			{
				this.screenSize = value;
				this.RaiseChanged(null);
			}
		}

		/// <summary>座標設定シート上で見込まれるカメラの領域を表す矩形を取得します。</summary>
		public abstract Rect2D SheetRect { get; }

		#endregion

		#region メソッド

		internal void AttachView(View view)
		{
			if (this.view != null && this.view != view)
				throw new InvalidOperationException();

			this.view = view;
			this.OnChanged();
			this.ViewAttached?.Invoke(this, EventArgs.Empty);
		}

		internal void DetachView(View view)
		{
			if (this.view != view)
				return;

			this.ViewDetaching?.Invoke(this, EventArgs.Empty);
			this.view = null;
		}

		/// <summary>カメラの複製を作成します。</summary>
		public abstract Camera Clone();

		/// <summary>状態の変化を通知し、ビューを再描画します。</summary>
		/// <param name="content">再描画する内容。<see langword="null"/> ならすべて。</param>
		protected void RaiseChanged(UpdateRenderContent content)
		{
			this.OnChanged();
			this.Changed?.Invoke(this, EventArgs.Empty);
			if (this.view != null)
				this.view.OnCameraChanged(content);
		}

		/// <summary>派生クラスで、状態の変化に合わせてキャッシュを破棄します。</summary>
		protected virtual void OnChanged()
		{
		}

		/// <summary>カメラの表示範囲をモデルの有効領域に合わせます。既定では何もしません。</summary>
		public virtual void ConformToEffectiveArea()
		{
		}

		/// <summary>カメラを操作します。</summary>
		/// <param name="operation">操作内容。</param>
		/// <param name="point">操作位置（デバイス座標）。</param>
		/// <param name="vector">操作量（デバイス座標）。</param>
		/// <param name="ratio">操作割合（ホイールの回転量など）。</param>
		/// <returns>実際に操作できたなら <see langword="true"/>。</returns>
		public bool Operate(CameraOperation operation, Point point, Vector vector, double ratio)
		{
			if (this.view == null)
				return false;
			return this.OperateCore(operation, point, vector, ratio);
		}

		/// <summary>派生クラスで、カメラを操作します。既定では操作できません。</summary>
		/// <returns>実際に操作できたなら <see langword="true"/>。</returns>
		protected virtual bool OperateCore(CameraOperation operation, Point point, Vector vector, double ratio)
		{
			return false;
		}

		/// <summary>ドラッグなどの連続した操作を始めます。</summary>
		/// <param name="operation">操作内容。</param>
		/// <param name="point">操作を始めた位置（デバイス座標）。</param>
		public void StartOperation(CameraOperation operation, Point point)
		{
			if (this.view != null)
				this.BeginOperation(operation, point);
		}

		/// <summary>派生クラスで、連続した操作の始まりを処理します。</summary>
		protected virtual void BeginOperation(CameraOperation operation, Point point)
		{
		}

		/// <summary>座標設定シート上の矩形にカメラを合わせます。</summary>
		/// <param name="rect">合わせる矩形。</param>
		/// <param name="conformsToEffectiveArea">合わせた後にモデルの有効領域に収める場合は <see langword="true"/>。</param>
		public void FitToSheetRect(Rect2D rect, bool conformsToEffectiveArea)
		{
			this.FitToSheetRect(rect);
			if (conformsToEffectiveArea)
				this.ConformToEffectiveArea();
		}

		/// <summary>派生クラスで、座標設定シート上の矩形にカメラを合わせます。</summary>
		protected abstract void FitToSheetRect(Rect2D rect);

		void IDebuggee.OutputDocument(DebuggeeDocumentator documentator)
		{
			this.OutputDebugDocument(documentator);
		}

		/// <summary>派生クラスで、診断用の文書を出力します。</summary>
		protected virtual void OutputDebugDocument(DebuggeeDocumentator documentator)
		{
			documentator.AddParagraph("Type: {0}", this.GetType().Name);
			documentator.AddParagraph("Screen size: {0}", this.ScreenSize);
		}

		#endregion
	}
}
