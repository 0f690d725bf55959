namespace CyteNo.TrendX.VisualModel
{
	/// <summary>
	/// デバッグ用の文書に自身の内容を書き出すオブジェクトを表します。
	/// </summary>
	public interface IDebuggee
	{
		/// <summary>自身の内容を文書に書き出します。</summary>
		void OutputDocument(DebuggeeDocumentator documentator);
	}
}
