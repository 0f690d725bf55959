namespace CyteNo.TrendX.VisualModel.UI
{
	/// <summary>
	/// 複数の種類の要素に共通する設定の UI（書式、フォント、マーカーなど）を表します。要素ファクトリが返します。
	/// </summary>
	public sealed class GeneralElementUI
	{
		/// <summary>UI を定義するもの（XAML のリソースの場所か、UI の名前）を指定して初期化します。</summary>
		/// <param name="source">UI を定義するもの。</param>
		public GeneralElementUI(string source)
		{
			this.Source = source;
		}

		/// <summary>UI を定義するもの（XAML のリソースの場所か、UI の名前）を取得します。</summary>
		public string Source { get; private set; }
	}
}
