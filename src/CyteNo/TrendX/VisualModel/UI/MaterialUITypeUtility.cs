namespace CyteNo.TrendX.VisualModel.UI
{
	/// <summary>
	/// <see cref="MaterialUIType"/> の表示に使う値を扱います。
	/// </summary>
	public static class MaterialUITypeUtility
	{
		/// <summary>マテリアルの設定 UI の種類の名前 (ダイアログの題名) を取得します。</summary>
		public static string GetLabel(MaterialUIType type)
		{
			return type == MaterialUIType.Material3D ? "3 次元のマテリアル" : "2 次元のマテリアル";
		}
	}
}
