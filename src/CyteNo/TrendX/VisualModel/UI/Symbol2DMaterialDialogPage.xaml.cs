/*
 * Builds the page's XAML controls and holds the material and state flags that the handlers in the
 * other partial file share.
 */
using System.Windows;
using System.Windows.Controls;


using CyteNo.TrendX.VisualModel.Elements.Materials;
using CyteNo.TrendX.VisualModel.Elements;
using CyteNo.TrendX.Framework;
using CyteNo.TrendX.Controls;
using CyteNo.TrendX.Math.Geometry;
using CyteNo.TrendX.ApplicationFramework;
using CyteNo.TrendX.Data.NotationManager;
using CyteNo.TrendX.Data.NotationManager.UI;
using CyteNo.TrendX.Collections.Extended;

namespace CyteNo.TrendX.VisualModel.UI
{
	public sealed partial class Symbol2DMaterialDialogPage : MaterialDialogPage
	{
		public Symbol2DMaterialDialogPage()
		{
			this.InitializeComponent();
		}



		// fields


		private Symbol2DMaterial symbol2DMaterial;
		/// <summary>
		/// Null when no single symbol key is known.
		/// </summary>
		private uint? symbol2DKeyValue;
		/// <summary>
		/// False while elements have mixed origin units.
		/// </summary>
		private bool isOriginUnitsSingular;
		private bool updatesAll;
		/// <summary>
		/// True only while Update fills the controls.
		/// </summary>
		private bool isIUCallbackLocked;
	}
}
