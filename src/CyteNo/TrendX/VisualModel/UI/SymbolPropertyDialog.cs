/*
 * Adapts ReferencePropertyDialog to a SymbolItem: SetValues copies item.Name into the name box on
 * load, and GetValues copies it back on OK.
 */
using CyteNo.TrendX.Controls;

namespace CyteNo.TrendX.VisualModel.UI
{
	sealed partial class SymbolPropertyDialog : ReferencePropertyDialog
	{
	//--------
	// Fields

		private readonly SymbolItem item;

	//--------
	// Constructor

		public SymbolPropertyDialog(SymbolItem item)
			: base("記号")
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
