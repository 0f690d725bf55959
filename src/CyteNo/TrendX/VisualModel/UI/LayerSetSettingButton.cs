/*
 * Ribbon button that opens a modal layer set settings dialog for the view that
 * IStateUI.UpdateContents last stored. Because the click reads that view's model, UpdateContents
 * has to run before the button is clicked.
 */
using System.Windows;

using CyteNo.TrendX.Framework;

using CyteNo.TrendX.Controls;



namespace CyteNo.TrendX.VisualModel.UI

{

	/// <summary>

	/// レイヤーセット設定ダイアログを開きます

	/// </summary>

	public sealed partial class LayerSetSettingButton : RibbonButton, IStateUI

	{

		ViewControl _viewControl;



		/// <summary>

		/// 新しいインスタンスを初期化します

		/// </summary>

		public LayerSetSettingButton()

		{

			InitializeComponent();



			Click += this_Click;

		}



		void this_Click(object sender, RoutedEventArgs e)

		{

			var dialog = new LayerSetSettingDialog(_viewControl.Model)

			{

				Owner = WindowUtility.GetWindowFromVisual(_viewControl),

			};

			dialog.ShowDialog();

		}



		void IStateUI.UpdateContents(ViewControl viewControl)

		{

			_viewControl = viewControl;

		}



		bool IStateUI.UpdateState(ViewControl viewControl)

		{

			// The button is enabled whatever view is passed in.
			return true;

		}

	}

}
