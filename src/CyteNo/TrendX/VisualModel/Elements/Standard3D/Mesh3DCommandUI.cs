/*
 * Code-behind for the mesh property command UI; it only loads its markup.
 */
using System.Windows;
using CyteNo.TrendX.Framework;
using CyteNo.TrendX.VisualModel.UI;

namespace CyteNo.TrendX.VisualModel.Elements.Standard3D
{
	internal sealed partial class Mesh3DCommandUI : PropertyCommandUI
	{
		public Mesh3DCommandUI()
		{
			InitializeComponent();
		}
	}
}
