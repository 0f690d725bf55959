namespace CyteNo.TrendX.VisualModel
{
	/// <summary>
	/// 子の要素に対して値を統一する要素を表します。
	/// </summary>
	public interface IUniformElement
	{
		/// <summary>統一する値を取得します。</summary>
		ElementUniform Uniform { get; }

		/// <summary>統一するペンの色を取得します。</summary>
		uint PenColor { get; }
	}
}
