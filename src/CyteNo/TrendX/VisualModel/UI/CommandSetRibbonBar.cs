/*
 * Builds ribbon bars from a command set by walking its items in order and starting a new bar
 * whenever the group name changes from the previous item. Each bar holds one size-synchronised
 * button group. Each item becomes a dropdown button whose entries are the commands of the command
 * set it names, looked up through the manager. Bars that end up with no buttons are left out of
 * the result.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Documents;
using CyteNo.TrendX.VisualModel;
using CyteNo.TrendX.Controls;
using CyteNo.TrendX.ApplicationFramework;

namespace CyteNo.TrendX.VisualModel.UI {
	public class CommandSetRibbonBar : CommandRibbonBar {

		private CommandSetRibbonBar(string name, string header, ImageSource collapsedImageSource) {
			this.Header = header;

			if (collapsedImageSource != null) {
				var image = new Image();
				image.Source = collapsedImageSource;
				this.CollapsedImage = image;
			}
		}

		/// <summary>
		/// Returns null when the set is null, and also when no item produced a button. Grouping
		/// follows consecutive runs only, so groups A, A, B, A give three bars: A, B, A.
		/// </summary>
		public static IEnumerable<ICommandUIItem> Create(string header, CommandManager manager, CommandSet set, bool shrinks) {
			if (set == null) {
				return null;
			}

			IList<ICommandUIItem> list = null;
			CommandSetRibbonBar ribbon = null;
			RibbonSyncSizeButtonGroup group = null;
			bool isRibbonNecessary = false;
			string groupName = null;

			var items = set.Items;
			for (int i = 0; i < items.Length; i++) {
				// The cast throws if an item is not a CommandSetGroupItem.
				var item = (CommandSetGroupItem)items[i];
				if (!string.Equals(item.GroupName, groupName)) {
					groupName = item.GroupName;
					// A finished run is added only if it got at least one button. Otherwise the
					// existing bar is kept and reused for the new run.
					if (isRibbonNecessary) {
						if (list == null) {
							list = new List<ICommandUIItem>();
						}
						list.Add(ribbon);
						ribbon = null;
						group = null;
						isRibbonNecessary = false;
					}
				}

				if (ribbon == null) {
					// The bar's header is set from the second argument, the group name. Its
					// collapsed image is the icon of the run's first item.
					ribbon = new CommandSetRibbonBar(header, groupName, item.GetIconImage());
					group = new RibbonSyncSizeButtonGroup();
					ribbon.Items.Add(group);
				}

				var commandSet = manager.GetCommandSet(item.SetName);
				// Items whose named set is unknown add no button, but the bar created for them
				// remains.
				if (commandSet == null) {
					continue;
				}

				var itemString = item.Label;

				var button = new RibbonDropdownButton() {
					IsUseLargeSize = !shrinks,
					IsUseSmallWithSize = !shrinks,
					Description = itemString,
					IsVisibleDropdownMark = false,
					Icon = new Image() { Source = item.GetIconImage() },
					ToolTip = item.CreateToolTip(),
					AutoDropdownEnabled = false,
				};
				RibbonAccessKeyManager.SetAccessKey(button, item.AccessKey);

				var subItems = commandSet.Items;
				for (int j = 0; j < subItems.Length; j++) {
					var subItem = subItems[j];
					var subButton = new RibbonDropdownButtonItem() {
						GroupId = subItem.GroupName,
						Command = subItem.Command,
						CommandParameter = subItem.CommandParameter,
					};
					RibbonAccessKeyManager.SetAccessKey(subButton, subItem.AccessKey);
					button.Items.Add(subButton);
				}

				group.Items.Add(button);
				isRibbonNecessary = true;
			}
			// Flushes the last run, which the group-change check inside the loop never reaches.
			if (isRibbonNecessary) {
				if (list == null) {
					list = new List<ICommandUIItem>();
				}
				list.Add(ribbon);
			}

			return list;
		}

		public static IEnumerable<ICommandUIItem> Create(string header, CommandManager manager, CommandSet set) {
			return Create(header, manager, set, false);
		}

	}

}
