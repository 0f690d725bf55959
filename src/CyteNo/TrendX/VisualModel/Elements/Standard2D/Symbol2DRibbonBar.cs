/*
 * Abstract ribbon bar for 2D symbols that initializes its component on construction and, on every
 * content update, attaches the model's notation manager to itself after the base update.
 */
namespace CyteNo.TrendX.VisualModel.Elements.Standard2D
{
	using System.Windows;
	using CyteNo.TrendX.VisualModel.Base2D;
	using System.Windows.Controls;
	using System.Net.Mail;
	using CyteNo.TrendX.Math.Geometry2D;
	using CyteNo.TrendX.VisualModel.UI2D;
	using CyteNo.TrendX.Data.NotationManager.UI;
	using CyteNo.TrendX.VisualModel.UI;
	using System.Windows.Threading;
	using CyteNo.TrendX.VisualModel.Elements.Standard2D.Properties;

	public abstract partial class Symbol2DRibbonBar : Command2DRibbonBar
	{
		protected Symbol2DRibbonBar()
		{
			InitializeComponent();
		}

		protected override void UpdateContents()
		{
			base.UpdateContents();
			// Re-applied on every update, so the bar follows the current model's notation manager.
			NotationUIService.SetNotationManager(this, this.Model.NotationManager);
		}
	}
}
