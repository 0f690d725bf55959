namespace CyteNo.TrendX.VisualModel
{
	using System;

	/// <summary>
	/// 要素の描画や操作の際の状態を表します。値は組み合わせて使います。
	/// </summary>
	[Flags]
	public enum ElementStates : uint
	{
		/// <summary>状態はありません。</summary>
		None = 0,
		/// <summary>通常の状態です。</summary>
		Normal = None,
		/// <summary>選択されています。</summary>
		Selected = 0x1,
		/// <summary>強調表示されています。</summary>
		Highlighted = 0x2,
		/// <summary>選択が解除されつつあります。</summary>
		Deselected = 0x4,
		/// <summary>無効です。</summary>
		Disabled = 0x8,
		/// <summary>補助要素として扱います。</summary>
		Assistant = 0x10,
		/// <summary>ロックされています。</summary>
		Locked = 0x20,
		/// <summary>消去のために描画します。</summary>
		Erasing = 0x40,
		/// <summary>背景として描画します。</summary>
		Background = 0x80,
		/// <summary>ペンの属性をレイヤーから取ります。</summary>
		OnLayerPen = 0x100,
		/// <summary>色が指定されています。</summary>
		Specified = 0x200,
		/// <summary>システムの状態として描画します。</summary>
		SystemState = 0x400,
		/// <summary>システムのペンで描画します。</summary>
		SystemPenRenderingMode = 0x800,
		/// <summary>強く隠されています。</summary>
		HighOcclusion = 0x1000,
		/// <summary>弱く隠されています。</summary>
		LowOcclusion = 0x2000,
	}
}
