/*
 * Abstract ribbon bar whose contents refresh also passes the model's notation manager, together
 * with this bar, to the notation UI service.
 */
namespace CyteNo.TrendX.VisualModel.Elements.Standard2D
{
	using CyteNo.TrendX.Data.NotationManager.UI;
	using CyteNo.TrendX.VisualModel.UI2D;
	using System.Diagnostics.CodeAnalysis;
	using System.Windows;
	
	
	public abstract partial class Image2DRibbonBar : Command2DRibbonBar
	{
		protected Image2DRibbonBar()
		{
			InitializeComponent();
		}
		
		protected override void UpdateContents()
		{
			base.UpdateContents();
			// Runs after the base update, so it reads Model's notation manager only once that work
			// is done.
			NotationUIService.SetNotationManager(this, Model.NotationManager);
		}
	}
}
