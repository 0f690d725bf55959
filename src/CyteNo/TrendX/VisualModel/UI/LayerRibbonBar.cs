/*
 * Abstract base for layer ribbon bars. Its constructor sets the localized header and the image
 * shown when the bar is collapsed. It also wires the dialog launcher so that it opens a modal
 * layer settings dialog on the command manager's model.
 */
using System.Windows.Controls;

using CyteNo.TrendX.Framework;

using CyteNo.TrendX.Controls;



namespace CyteNo.TrendX.VisualModel.UI

{

	/// <summary>

	/// レイヤーリボンバーの抽象クラスを定義します

	/// </summary>

	public abstract class LayerRibbonBar : CommandRibbonBar

	{

		/// <summary>

		/// 新しいインスタンスを初期化します

		/// </summary>

		protected LayerRibbonBar()

		{

			Header = CURRENT.NATIVE.DISPLAY_VIS.REGION.LAYER;



			var image = new Image();

			// The image is looked up against LayerRibbonBar rather than against the derived type.
			image.Source = ResourceAccessHelper.GetResourceImageSource(

				typeof(LayerRibbonBar),

				"Images/Ribbon/Tab/Layer/collapsed.png");

			CollapsedImage = image;



			DialogLauncherClick += this_DialogLauncherClick;

		}



		void this_DialogLauncherClick(object sender, System.EventArgs e)

		{

			var dialog = new LayerSettingDialog(CommandManager.Model)

			{

				Owner = WindowUtility.GetWindowFromVisual(this),

			};

			dialog.ShowDialog();

		}

	}

}
