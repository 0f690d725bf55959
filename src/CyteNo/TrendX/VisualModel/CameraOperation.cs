using System;

namespace CyteNo.TrendX.VisualModel
{
	/// <summary>
	/// カメラの操作内容を表します。方向、修飾キー、操作の種類を組み合わせて指定します。
	/// </summary>
	/// <remarks>
	/// 2D と 3D のカメラで同じ操作を表す名前は同じ値を持ちます（<see cref="HomeHome"/> と <see cref="HomePosition"/> など）。
	/// </remarks>
	[Flags]
	public enum CameraOperation
	{
		/// <summary>操作なし。</summary>
		None = 0,
		/// <summary>左方向。</summary>
		Left = 0x1,
		/// <summary>右方向。</summary>
		Right = 0x2,
		/// <summary>上方向。</summary>
		Up = 0x4,
		/// <summary>下方向。</summary>
		Down = 0x8,
		/// <summary>Shift キーが押されています（移動）。</summary>
		Shift = 0x10,
		/// <summary>Ctrl キーが押されています。</summary>
		Control = 0x20,
		/// <summary>Ctrl キーが押されています。</summary>
		ControlKey = Control,
		/// <summary>拡大。</summary>
		ZoomIn = 0x40,
		/// <summary>縮小。</summary>
		ZoomOut = 0x80,
		/// <summary>ホーム領域を表示します。</summary>
		HomePosition = 0x100,
		/// <summary>ホーム領域を表示します。</summary>
		HomeHome = HomePosition,
		/// <summary>ホーム領域に合わせてズームします。</summary>
		ZoomFit = HomePosition,
		/// <summary>モデルの有効領域を表示します。</summary>
		Fit = 0x200,
		/// <summary>モデルの有効領域を表示します。</summary>
		HomeEffetiveArea = Fit,
		/// <summary>モデルの有効領域の矩形に合わせます。</summary>
		UseRect = Fit,
		/// <summary>ホイールによるズーム。</summary>
		Wheel = 0x400,
		/// <summary>ホイールによるズーム。</summary>
		ZoomWheel = Wheel,
		/// <summary>中ボタン（ホイール）によるズーム。</summary>
		MiddleMouse = Wheel,
		/// <summary>ドラッグによる回転。</summary>
		Drag = 0x800,
		/// <summary>ドラッグによる回転。</summary>
		Orbit = Drag,
		/// <summary>ドラッグによる前後移動。</summary>
		DragZoom = 0x1000,
		/// <summary>指定位置を中心にするパン。</summary>
		Pan = 0x2000,
		/// <summary>指定位置を中心にするパン。</summary>
		PanWheel = Pan,
		/// <summary>指定位置を画面中心へ向けます。</summary>
		Centering = 0x4000,
		/// <summary>タッチ操作による移動と拡大。</summary>
		Manipulation = 0x8000,
		/// <summary>タッチ操作による拡大。</summary>
		ZoomItv = Manipulation,
		/// <summary>タッチ操作による移動。</summary>
		PanItv = Manipulation,
		/// <summary>矩形によるズーム。</summary>
		ZoomRect = 0x10000,
		/// <summary>矩形によるズーム。</summary>
		ZoomRectangle = ZoomRect,
		/// <summary>矩形によるズーム。</summary>
		WindowZoom = ZoomRect,
		/// <summary>ドラッグ操作の向きを反転します。</summary>
		DragInverse = 0x20000,
		/// <summary>キー操作の向きを反転します。</summary>
		NormalInverse = 0x40000,
		/// <summary>左へ移動します。</summary>
		ShiftLeft = Left,
		/// <summary>右へ移動します。</summary>
		ShiftRight = Right,
		/// <summary>上へ移動します。</summary>
		ShiftUp = Up,
		/// <summary>下へ移動します。</summary>
		ShiftDown = Down,
	}
}
