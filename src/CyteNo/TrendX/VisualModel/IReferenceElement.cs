namespace CyteNo.TrendX.VisualModel
{
	/// <summary>
	/// モデルの参照のマップ（部品、記号）の項目をキーで参照する要素を表します。
	/// </summary>
	public interface IReferenceElement
	{
		/// <summary>参照する項目のキーを取得または設定します。</summary>
		uint Key { get; set; }
	}
}
