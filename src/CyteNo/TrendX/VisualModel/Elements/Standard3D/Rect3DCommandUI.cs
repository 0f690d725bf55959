/*
 * Code-behind for the rectangle property command UI; it only loads its markup.
 */
using System.Windows;
using CyteNo.TrendX.Framework;
using CyteNo.TrendX.VisualModel.UI;

namespace CyteNo.TrendX.VisualModel.Elements.Standard3D
{
	internal sealed partial class Rect3DCommandUI : PropertyCommandUI
	{
		public Rect3DCommandUI()
		{
			InitializeComponent();
		}
	}
}
