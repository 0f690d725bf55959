namespace CyteNo.TrendX.VisualModel
{
	/// <summary>
	/// 要素がデバイスの描画コンテキストへ渡す描画断片（フラグメント）の基底を表します。
	/// デバイスごとの派生クラスが、その描画状態で自分を描きます。
	/// </summary>
	public abstract class ElementDrawFragment
	{
	}
}
