namespace CyteNo.TrendX.VisualModel.UI
{
	using System.Windows;
	using System.Windows.Input;
	using CyteNo.TrendX.Controls;
	using CyteNo.TrendX.VisualModel.CollectionFiles;

	/// <summary>
	/// 図面セット　一群　設定
	/// </summary>
	internal sealed partial class CollectionGroupDialog : WindowEx
	{
		#region データ

		/// <summary>
		/// 一群の情報
		/// </summary>
		private readonly CollectionFile.GroupInformation info;

		/// <summary>
		/// 新規なら真
		/// </summary>
		private readonly bool isNew;

		#endregion データ

		#region 動作

		/// <summary>
		/// 初期化
		/// </summary>
		/// <param name="info">一群の情報</param>
		/// <param name="isNew">新規なら真</param>
		public CollectionGroupDialog(CollectionFile.GroupInformation info, bool isNew)
		{
			this.InitializeComponent();
			this.info   = info;
			this.isNew  = isNew;
			this.Loaded += this.this_Loaded;
		}

		/// <summary>
		/// ダイアログが読み込まれた
		/// </summary>
		/// <param name="sender">発行元</param>
		/// <param name="e">イベントデータ</param>
		private void this_Loaded(object sender, RoutedEventArgs e)
		{
			this.Title             = string.Format(Translator.Apply("WindowTitle"), (this.isNew) ? Translator.Apply("WindowTitleTerms_New") : Translator.Apply("WindowTitleTerms_Modify"));
			this.nameTextBox.MaxLength = CollectionFile.GroupNameMaxLength;
			this.nameTextBox.Text      = this.info.Name;
			this.MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
		}

		/// <summary>
		/// OKボタンが押された
		/// </summary>
		/// <param name="sender">発行元</param>
		/// <param name="e">イベントデータ</param>
		private void okButton_Click(object sender, RoutedEventArgs e)
		{
			this.info.Name = this.nameTextBox.Text;

			this.DialogResult = true;
		}

		#endregion 動作
	}
}
