/*
 * Ribbon button that opens a modal image map dialog for the view that IStateUI.UpdateContents last
 * stored. UpdateContents must run before any click, because the click reads the model from that
 * stored view.
 */
using System.Windows;

using CyteNo.TrendX.Framework;

using CyteNo.TrendX.Controls;



namespace CyteNo.TrendX.VisualModel.UI

{

	/// <summary>

	/// 画像マップダイアログを開きます

	/// </summary>

	public sealed partial class ImageMapButton : RibbonButton, IStateUI

	{

		ViewControl _viewControl;



		/// <summary>

		/// 新しいインスタンスを初期化します

		/// </summary>

		public ImageMapButton()

		{

			InitializeComponent();



			Click += this_Click;

		}



		void this_Click(object sender, RoutedEventArgs e)

		{

			var dialog = new ImageMapDialog(_viewControl.Model, false)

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

			// The button is reported as available for every view.
			return true;

		}



	}

}
