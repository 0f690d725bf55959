namespace CyteNo.TrendX.VisualModel
{
	/// <summary>
	/// 名前の付いた複数のペンの値（色、線種、太さの番号）を持つコマンドの設定を表します。ペンの入力 UI は、
	/// 設定の型と値の名前を指定されると、要素の設定の代わりにこの値を読み書きします。
	/// </summary>
	public interface IPenCommandParameter
	{
		/// <summary>名前の値を取得します。</summary>
		/// <param name="name">値の名前。</param>
		uint GetValue(string name);

		/// <summary>名前の値を設定します。</summary>
		/// <param name="name">値の名前。</param>
		/// <param name="value">値。</param>
		void SetValue(string name, uint value);
	}
}
