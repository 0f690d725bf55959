/*
 * Provides a ribbon dropdown listing recently used commands. The command manager comes from
 * IStateUI.UpdateContents, and the menu is rebuilt from its recent command list every time it
 * opens. A menu opening before UpdateContents has run has no manager to read. Each entry runs its
 * factory as the command, with the stored parameter, and shows the factory's icons for that
 * parameter.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using CyteNo.TrendX.Controls;
using Orientation = System.Windows.Controls.Orientation;

namespace CyteNo.TrendX.VisualModel.UI {
#region RecentCommandListButton

public sealed class RecentCommandListButton : RibbonDropdownButton, IStateUI {

#region Fields

	CommandManager manager;
	
#endregion

	public RecentCommandListButton() {
		IsVisibleDropdownMark = false;
		AutoDropdownEnabled = false;

		var icon = ResourceAccessHelper.GetResourceImageSource( GetType(), "Newer.png" );
		Icon = new System.Windows.Controls.Image { Source = icon };

		var toolTip = new SuperToolTip();
		toolTip.Title = "Newer.png";
		toolTip.Image = icon;
		toolTip.Content = "Newer.png";
		ToolTip = toolTip;

		Loaded += this_Loaded;
		MenuOpening += this_MenuOpening;
	}

	RecentCommandList RecentCommandList {
		get { return manager.RecentCommandList; }
	}

	void this_Loaded( object sender, RoutedEventArgs e ) {
		UIContentsManager.SetUIContents( this, ViewControl.UIContents );
	}

	void this_MenuOpening( object sender, EventArgs e ) {
		// The items are cleared first so entries from earlier openings do not pile up.
		Items.Clear();
		foreach( var item in RecentCommandList ) {
			var iconImageSources = item.Factory.GetFullIconImages( item.Parameter );

			FrameworkElement icon = null;
			// A null or empty icon array gives no icon, one image is shown on its own, and several
			// are placed side by side; for example, three sources give a horizontal panel holding
			// three images.
			if( iconImageSources != null ) {
				if( iconImageSources.Length == 0 ) {
					icon = null;
				} else if( iconImageSources.Length == 1 ) {
					icon = new System.Windows.Controls.Image { Source = iconImageSources[0] };
				} else {
					var panel = new StackPanel { Orientation = Orientation.Horizontal };

					foreach( var iconImageSource in iconImageSources ) {
						var image = new System.Windows.Controls.Image {
							Source = iconImageSource
						};
						panel.Children.Add( image );
					}

					icon = panel;
				}
			}

			if( icon != null ) {
				// The height is set on the outer element, so a panel of several images is sized as
				// a whole.
				icon.Height = 22.0;
			}

			var button = new RibbonDropdownButtonItem();
			button.Command = item.Factory;
			button.CommandParameter = item.Parameter;
			button.Icon = icon;
			Items.Add( button );
		}
	}

#region IStateUI Member

	void IStateUI.UpdateContents( ViewControl viewControl ) {
		manager = viewControl.CommandManager;
	}

	bool IStateUI.UpdateState( ViewControl viewControl ) {
		// Always reports false; this button keeps no state that changes with the view.
		return false;
	}

#endregion

}

#endregion

}
