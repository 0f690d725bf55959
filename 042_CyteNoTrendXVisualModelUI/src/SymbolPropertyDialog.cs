using CyteNo.TrendX.Controls;

namespace CyteNo.TrendX.VisualModel.UI
{
	sealed partial class SymbolPropertyDialog : ReferencePropertyDialog
	{
	//--------
	// Fields

		private readonly SymbolItem item;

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
