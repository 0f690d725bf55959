/*
 * Abstract insert-command UI that, once created, prepends the 3D insert items for the command's
 * active set to its item list.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.TextFormatting;
using CyteNo.TrendX.VisualModel;
using CyteNo.TrendX.VisualModel.Base3D;

namespace CyteNo.TrendX.VisualModel.UI3D
{
	public abstract class Insert3DCommandUI : CommandUI3D
	{
		private bool addedUIItems;

		private void AddInsertUIItems()
		{
			// This guard keeps repeated calls from inserting the items twice.
			if (this.addedUIItems == true)
			{
				return;
			}

			this.addedUIItems = true;

			CommandSupport support = this.Command.GetSupport<CommandSupport>();
			CommandSupport3D support3D = this.Command.GetSupport<CommandSupport3D>();
			string setName = support.GetActiveSetName(this.Command);
			ICommandUIItem[] items = support3D.CreateInsertUIItems(setName);
			// Index 0 places the new items ahead of any existing items.
			this.Items.InsertRange(0, items);
		}

		protected override void OnCreated()
		{
			base.OnCreated();
			// Runs after base creation has finished.
			this.AddInsertUIItems();
		}
	}
}
