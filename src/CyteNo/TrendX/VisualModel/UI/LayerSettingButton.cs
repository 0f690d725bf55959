namespace CyteNo.TrendX.VisualModel.UI
{
	using System.Windows;
	using CyteNo.TrendX.Controls;
	using CyteNo.TrendX.Framework;

	/// <summary>
	/// レイヤ　設定　ボタン
	/// </summary>
	public sealed partial class LayerSettingButton : RibbonButton, IStateUI
	{
		#region データ

		/// <summary>ビューコントロール</summary>
		private ViewControl viewControl;

		#endregion データ

		#region 動作

		/// <summary>
		/// 初期化
		/// </summary>
		public LayerSettingButton()
		{
			this.InitializeComponent();

			this.Click += this.this_Click;
		}

		/// <summary>
		/// ボタンがクリックされたときの動作
		/// </summary>
		/// <param name="sender">発行元</param>
		/// <param name="e">イベントデータ</param>
		private void this_Click(object sender, RoutedEventArgs e)
		{
			new LayerSettingDialog(this.viewControl.Model){ Owner = WindowUtility.GetWindowFromVisual(this.viewControl) }.ShowDialog();
		}

		/// <summary>
		/// 状態更新
		/// </summary>
		/// <param name="viewControl">ビューコントロール</param>
		void IStateUI.UpdateContents(ViewControl viewControl)
		{
			this.viewControl = viewControl;
		}

		/// <summary>
		/// UIの状態を更新する
		/// </summary>
		/// <param name="viewControl">ビューコントロール</param>
		/// <returns>UIが有効な状態なら真</returns>
		bool IStateUI.UpdateState(ViewControl viewControl)
		{
			return true;
		}

		#endregion 動作
	}
}
