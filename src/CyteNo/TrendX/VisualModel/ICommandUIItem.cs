namespace CyteNo.TrendX.VisualModel
{
	/// <summary>
	/// コマンドの実行中に表示される UI 項目を表します。
	/// </summary>
	public interface ICommandUIItem
	{
		/// <summary>項目が表示されているかどうかを取得します。</summary>
		bool IsVisible { get; }

		/// <summary>コマンドのために項目が作られたときに呼び出されます。</summary>
		/// <param name="command">項目を使うコマンド。</param>
		void OnCreated(Command command);

		/// <summary>項目が破棄されるときに呼び出されます。</summary>
		void OnDestroyed();

		/// <summary>項目が開かれたときに呼び出されます。</summary>
		void OnOpen();

		/// <summary>項目が閉じられたときに呼び出されます。</summary>
		void OnClosed();
	}
}
