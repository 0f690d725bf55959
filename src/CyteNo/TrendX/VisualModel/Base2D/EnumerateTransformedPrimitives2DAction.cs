namespace CyteNo.TrendX.VisualModel.Base2D
{
	/// <summary>
	/// 変換された図形を列挙したときの操作に対して呼び出される関数のデリゲートです。
	/// </summary>
	/// <param name="operation">
	/// 図形の走査中に実行された命令を指定します。
	/// </param>
	/// <param name="primitive">
	/// 描画用図形となるとき、図形の情報を格納する引数を指定します。
	/// </param>
	public delegate void EnumerateTransformedPrimitives2DAction(
		EnumerateTransformedPrimitives2DElementOperation operation,
		EnumeratedPrimitive2D primitive);
}
