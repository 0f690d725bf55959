namespace CyteNo.TrendX.Collections.Tree {
	/// <summary>
	/// 一回の編集の記録範囲を表します。その編集の<see cref="NodeRecord{T}"/>を子に持ちます。
	/// </summary>
	internal sealed class ScopeRecord : Record {
	}
}
