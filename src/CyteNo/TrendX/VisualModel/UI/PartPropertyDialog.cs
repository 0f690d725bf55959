/*
 * Adapts ReferencePropertyDialog to a PartItem: SetValues copies item.Name into the name box on
 * load, and GetValues copies it back on OK.
 */
using CyteNo.TrendX.Controls;

namespace CyteNo.TrendX.VisualModel.UI
{
	sealed partial class PartPropertyDialog : ReferencePropertyDialog
	{
	//--------
	// Fields

		private readonly PartItem item;

	//--------
	// Constructor

		public PartPropertyDialog(PartItem item)
			: base("部品")
		{
			this.item = item;
		}

	//--------
	// ReferencePropertyDialog

		protected override void SetValues()
		{
			this.Name = item.Name;
		}

		protected override void GetValues()
		{
			item.Name = this.Name;
		}
	}
}
