/*
 * An abstract base for ribbon bars holding pen commands. It sets the bar's header and collapsed
 * icon, and it opens a pen settings menu at the mouse pointer when its dialog launcher is clicked.
 */
using System;
using System.Windows;
using System.Windows.Controls;


namespace CyteNo.TrendX.VisualModel.UI
{
	public abstract class PenRibbonBar : CommandRibbonBar
	{
		protected PenRibbonBar()
		{
			Header = ToolStrings.Pen;
			Image temp = new Image();
			temp.Source = Controls.ResourceAccessHelper.GetResourceImageSource( typeof( PenRibbonBar ), "Pen.png" );
			CollapsedImage = temp;

			DialogLauncherClick += this_DialogLauncherClick;
		}

		private void this_DialogLauncherClick( object sender, EventArgs e )
		{
			// A new menu is built on every click, bound to the manager's current model.
			PenSettingContextMenu menu = new PenSettingContextMenu( CommandManager.Model );
			menu.Placement = System.Windows.Controls.Primitives.PlacementMode.MousePoint;
			menu.PlacementTarget = this;
			menu.IsOpen = true;
		}
	}
}
