/*
 * Offers pen settings from a context menu: each of the three click handlers builds a modal dialog
 * for line thickness, dash style or color on the Model given to the constructor. It makes the
 * window that WindowUtility finds for this menu the dialog's Owner, then blocks in ShowDialog
 * until the dialog closes.
 */
using System.Windows;
using System.Windows.Controls;
using CyteNo.TrendX.VisualModel;
using CyteNo.TrendX.Framework;

namespace CyteNo.TrendX.VisualModel.UI
{
	/// <summary>
	/// ペンの設定に関するメニューです。
	/// </summary>
	public sealed partial class PenSettingContextMenu : ContextMenu
	{
		/// <summary>
		/// 指定されたビジュアルモデルを使って、PenSettingContextMenu クラスのインスタンスを初期化します。
		/// </summary>
		/// <param name="model">初期化に用いるビジュアルモデル。</param>
		public PenSettingContextMenu(Model model)
		{
			this.InitializeComponent();
			// Read only and shared: every dialog opened from this menu receives this same model
			// instance.
			this._model = model;
		}

		#region プライベートフィールド

		private readonly Model _model;

		#endregion

		#region イベントハンドラ

		/// <summary>
		/// 線の太さの設定がクリックされた際のイベントハンドラです。
		/// </summary>
		/// <param name="sender">イベントの発生源。</param>
		/// <param name="e">発生したイベント。</param>
		private void thicknessMenuItem_Click( object sender , RoutedEventArgs e )
		{
			new PenThicknessSettingDialog( this._model )
			{
				// Owner is set in the initializer, before ShowDialog runs, so the dialog opens
				// already owned by that window.
				Owner = WindowUtility.GetWindowFromVisual(this)
			}.ShowDialog();
		}

		/// <summary>
		/// 線の種類の設定がクリックされた際のイベントハンドラです。
		/// </summary>
		/// <param name="sender">イベントの発生源。</param>
		/// <param name="e">発生したイベント。</param>
		private void dashStyleMenuItem_Click( object sender , RoutedEventArgs e )
		{
			new PenDashStyleSettingDialog( this._model )
			{
				Owner = WindowUtility.GetWindowFromVisual(this)
			}.ShowDialog();
		}

		/// <summary>
		/// 線の色の設定がクリックされた際のイベントハンドラです。
		/// </summary>
		/// <param name="sender">イベントの発生源。</param>
		/// <param name="e">発生したイベント。</param>
		private void colorMenuItem_Click( object sender , RoutedEventArgs e )
		{
			new PenColorSettingDialog( this._model )
			{
				Owner = WindowUtility.GetWindowFromVisual(this)
			}.ShowDialog();
		}

		#endregion
	}
}
