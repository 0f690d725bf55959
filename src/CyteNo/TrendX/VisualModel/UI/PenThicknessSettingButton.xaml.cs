/*
 * Ribbon button that opens the modal pen thickness dialog for the model of the ViewControl it was
 * last given through IStateUI.UpdateContents, with that control's window as Owner. UpdateContents
 * has to run before the first click, since the click handler reads _viewControl without a null
 * check.
 */
using System.Windows;
using CyteNo.TrendX.Controls;
using CyteNo.TrendX.VisualModel;
using CyteNo.TrendX.Framework;

namespace CyteNo.TrendX.VisualModel.UI
{
	#region PenThicknessSettingButton

	/// <summary>
	/// ペンの太さを設定するボタンです。
	/// </summary>
	public sealed partial class PenThicknessSettingButton : RibbonButton , IStateUI
	{
		/// <summary>
		/// PenThicknessSettingButton クラスのインスタンスを初期化します。
		/// </summary>
		public PenThicknessSettingButton( )
		{
			this.InitializeComponent();
			this.Click += new RoutedEventHandler(this_Click);
		}

		/// <summary>
		/// ボタンがクリックされた際のイベントを処理します。
		/// </summary>
		/// <param name="sender">イベントが処理される側のオブジェクトを表します。</param>
		/// <param name="e">生成されたイベントのデータ。</param>
		private void this_Click( object sender , RoutedEventArgs e )
		{
			new PenThicknessSettingDialog( this._viewControl.Model ) 
			{
				Owner = WindowUtility.GetWindowFromVisual(this._viewControl)
			}.ShowDialog();
		}

		#region 実装

		void IStateUI.UpdateContents( ViewControl viewControl )
		{
			this._viewControl = viewControl;
		}

		bool IStateUI.UpdateState( ViewControl viewControl )
		{
			// Returns true for any view control, without reading it.
			return true;
		}

		#endregion

		#region プライベートフィールド

		private ViewControl _viewControl;

		#endregion
	}
	#endregion

}
