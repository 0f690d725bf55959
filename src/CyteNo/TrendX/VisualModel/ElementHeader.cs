namespace CyteNo.TrendX.VisualModel
{
	/// <summary>
	/// 要素の管理情報（レイヤーとユーザーレイヤー、任意のタグ）を表します。
	/// </summary>
	public struct ElementHeader
	{
		/// <summary>レイヤー番号です。</summary>
		public uint Layer;

		/// <summary>ユーザーレイヤー 0 の番号です。</summary>
		public uint UserLayer0;

		/// <summary>ユーザーレイヤー 1 の番号です。</summary>
		public uint UserLayer1;

		/// <summary>アプリケーションが要素に付ける任意の値です。</summary>
		public object Tag;
	}
}
