using System.Windows.Media;
using CyteNo.TrendX.Controls;

namespace CyteNo.TrendX.VisualModel.UI
{
	/// <summary>
	/// <see cref="CommandSet"/> の項目のうち、別のコマンド セット（<see cref="SetName"/>）をまとめて 1 つのボタンにするものを表します。
	/// </summary>
	public sealed class CommandSetGroupItem : CommandSetItem
	{
		readonly ImageSource iconImage;
		readonly string description;

		/// <summary>項目を初期化します。</summary>
		/// <param name="groupName">項目が属するグループ（リボン バー）の名前。</param>
		/// <param name="setName">ボタンにまとめるコマンド セットの名前。</param>
		/// <param name="label">ボタンの表示名。</param>
		/// <param name="accessKey">ボタンのアクセス キー。</param>
		/// <param name="iconImage">ボタンのアイコン。</param>
		/// <param name="description">ツールチップの説明。</param>
		public CommandSetGroupItem(string groupName, string setName, string label, string accessKey, ImageSource iconImage, string description)
			: base(groupName, accessKey, null, null)
		{
			this.SetName = setName;
			this.Label = label;
			this.iconImage = iconImage;
			this.description = description;
		}

		/// <summary>ボタンにまとめるコマンド セットの名前を取得します。</summary>
		public string SetName { get; private set; }

		/// <summary>ボタンの表示名を取得します。</summary>
		public string Label { get; private set; }

		/// <summary>ボタンのアイコンを取得します。</summary>
		public ImageSource GetIconImage()
		{
			return this.iconImage;
		}

		/// <summary>ボタンのツールチップ（表示名、アイコン、説明）を作成します。</summary>
		public SuperToolTip CreateToolTip()
		{
			return new SuperToolTip { Title = this.Label, Image = this.iconImage, Content = this.description };
		}
	}
}
