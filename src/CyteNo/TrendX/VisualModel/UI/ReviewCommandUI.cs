/*
 * When the command UI is created, it asks the command's support object for review UI items built
 * for the currently active set. It puts them ahead of any existing items, and a flag makes this
 * happen at most once.
 */
using System.Windows.Controls;
using CyteNo.TrendX.ApplicationFramework;

namespace CyteNo.TrendX.VisualModel.UI {
	public abstract class ReviewCommandUI : CommandUI {

		protected override void OnCreated() {
			base.OnCreated();
			this.CreateReviewUIs();
		}

		private bool isCreated;

		private void CreateReviewUIs() {
			if (isCreated) {
				return;
			}
			isCreated = true;

			var command = this.Command;
			var support = command.Support;
			var activeSetName = support.GetActiveSetName(command);
			var uis = support.CreateReviewUIItems(activeSetName);
			// Inserting at index 0 puts the review items before the items already present.
			this.Items.InsertRange(0, uis);
		}

	}

}
