/*
 * Abstract command UI base that gives subclasses the 3D command support, fetched from its command
 * manager on each access.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media.TextFormatting;
using CyteNo.TrendX.VisualModel;
using CyteNo.TrendX.VisualModel.Base3D;
using CyteNo.TrendX.VisualModel.UI;

namespace CyteNo.TrendX.VisualModel.UI3D
{
	public abstract class CommandUI3D : CommandUI
	{
		protected CommandSupport3D CommandSupport3D
		{
			get { return this.CommandManager.GetSupport<CommandSupport3D>(); }
		}
	}
}
