using System.Windows.Input;

namespace CyteNo.TrendX.VisualModel.UI
{
	/// <summary>
	/// <see cref="CommandSet"/> の 1 つのコマンドを表します。
	/// </summary>
	public class CommandSetItem
	{
		/// <summary>項目を初期化します。</summary>
		/// <param name="groupName">項目が属するグループの名前。</param>
		/// <param name="accessKey">項目のアクセス キー。</param>
		/// <param name="command">項目が実行するコマンド。</param>
		/// <param name="commandParameter">コマンドのパラメータ。</param>
		public CommandSetItem(string groupName, string accessKey, ICommand command, object commandParameter)
		{
			this.GroupName = groupName;
			this.AccessKey = accessKey;
			this.Command = command;
			this.CommandParameter = commandParameter;
		}

		/// <summary>項目が属するグループの名前を取得します。</summary>
		public string GroupName { get; private set; }

		/// <summary>項目のアクセス キーを取得します。</summary>
		public string AccessKey { get; private set; }

		/// <summary>項目が実行するコマンドを取得します。</summary>
		public ICommand Command { get; private set; }

		/// <summary>コマンドのパラメータを取得します。</summary>
		public object CommandParameter { get; private set; }
	}
}
