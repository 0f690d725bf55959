using System;

using CyteNo.TrendX.Math.Geometry;

namespace CyteNo.TrendX.VisualModel.Base2D
{
	/// <summary>
	/// 図形を走査したときの操作に対して呼び出される関数のデリゲートです。
	/// </summary>
	/// <param name="operation">
	/// 図形の走査中に実行された命令を指定します。
	/// </param>
	/// <param name="matrix">
	/// マトリックスを操作する命令に対して設定される変換マトリックスの妥当値を指定します。
	/// </param>
	/// <param name="primitive">
	/// 描画用図形となるとき、図形の情報を格納する引数を指定します。
	/// </param>
	public delegate void EnumeratePrimitives2DAction(
		EnumeratePrimitives2DElementOperation operation,
		Matrix2D? matrix,
		EnumeratedPrimitive2D primitive);

	#region enum EnumeratePrimitives2DKind

	/// <summary>
	/// 再起的な描画用図形の走査を開始する際に、描画用図形の要求する種類を表現します。
	/// </summary>
	[Flags]
	public enum EnumeratePrimitives2DKind
	{
		/// <summary>
		/// 輪郭線のみを要求します。
		/// </summary>
		Stroke = 0x00000001,

		/// <summary>
		/// 塗り潰し面のみを要求します。
		/// </summary>
		Fill = 0x00000002,


		/// <summary>
		/// すべての種類を要求します。
		/// </summary>
		All = 0x7FFFFFFF
	}

	#endregion


	#region enum EnumeratePrimitives2DPurpose

	/// <summary>
	/// 再起的な描画用図形の走査を開始する際に、目的を表現します。
	/// </summary>
	public enum EnumeratePrimitives2DPurpose
	{
		/// <summary>
		/// スナップのための走査です。
		/// </summary>
		Snap = 0x00000000,

		/// <summary>
		/// 選択エリア登録のための走査です。
		/// </summary>
		Select = 0x00000001,

		/// <summary>
		/// 面に対するヒットテストのための走査です。
		/// </summary>
		EdgeHitTest = 0x00000002,
	}

	#endregion
}
