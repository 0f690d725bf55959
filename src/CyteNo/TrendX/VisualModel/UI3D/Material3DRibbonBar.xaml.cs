/*
 * Abstract ribbon bar whose content is defined in its XAML markup, which InitializeComponent loads
 * in the constructor.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;

using CyteNo.TrendX.VisualModel;
using CyteNo.TrendX.VisualModel.UI;

namespace CyteNo.TrendX.VisualModel.UI3D
{
	public abstract partial class Material3DRibbonBar : CommandRibbonBar
	{
		#region 初期化

		public Material3DRibbonBar()
		{
			InitializeComponent();
		}

		#endregion
   }
}
