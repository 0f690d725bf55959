/*
 * Abstract ribbon bar that, on each contents update, passes this bar and the model's notation
 * manager to the notation UI service.
 */
namespace CyteNo.TrendX.VisualModel.Elements.Standard2D
{
	using CyteNo.TrendX.Controls;
	using CyteNo.TrendX.VisualModel.UI2D;
	using System.Windows;
	using CyteNo.TrendX.Data.NotationManager.UI;

	public abstract partial class Part2DRibbonBar : Command2DRibbonBar
	{
		protected Part2DRibbonBar()
		{
			InitializeComponent();
		}

		protected override void UpdateContents()
		{
			base.UpdateContents();

			// Set only after the base update has finished.
			NotationUIService.SetNotationManager(this, Model.NotationManager);
		}
	}
}
