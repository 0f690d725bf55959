/*
 * Provides static print and print preview entry points kept for older callers. The printing
 * members hand the work to a PrintTool created for the job name, and DeviceType reads and writes
 * PrintTool.DeviceType directly. The preview members open a modal PrintPreviewDialog owned by the
 * window that holds the view's control. Overloads without a rendersBackground argument pass true,
 * and overloads without a sheet pass null.
 */
using System;
using System.ComponentModel;
using System.Windows;
using CyteNo.TrendX.Framework;
using CyteNo.TrendX.VisualModel.Media;

namespace CyteNo.TrendX.VisualModel.UI {
#region PrintUtility

[Obsolete]
[EditorBrowsable( EditorBrowsableState.Never )]
public static class PrintUtility {

#region Properties

	[EditorBrowsable( EditorBrowsableState.Never )]
	[Obsolete( "VisualModel.Media.PrintTool.DeviceType" )]
	public static PrintDeviceType DeviceType {
		// Reading or writing this property changes PrintTool's shared device type, so it affects
		// every later print.
		get { return PrintTool.DeviceType; }
		set { PrintTool.DeviceType = value; }
	}

#endregion

#region Methods

	[EditorBrowsable( EditorBrowsableState.Never )]
	[Obsolete( "VisualModel.Media.PrintTool.Print" )]
	public static bool Print( View view, Sheet sheet, string jobName, bool rendersBackground ) {
		// A new PrintTool is made for each call; the result of its Print call is returned
		// unchanged.
		var printTool = PrintTool.Create( jobName, null );
		return printTool.Print( view, rendersBackground, sheet );
	}

	[EditorBrowsable( EditorBrowsableState.Never )]
	[Obsolete( "VisualModel.Media.PrintTool.Print" )]
	public static bool Print( View view, string jobName, bool rendersBackground ) {
		// A null sheet is passed through to PrintTool with the other arguments.
		return Print( view, null, jobName, rendersBackground );
	}

	[EditorBrowsable( EditorBrowsableState.Never )]
	[Obsolete( "var dialog = new PrintPreviewDialog( view, sheet, jobName, rendersBackground ); dialog.Owner = WindowUtility.GetWindowFromVisual( view.Control ); dialog.ShowDialog();" )]
	public static void PrintPreview( View view, Sheet sheet, string jobName, bool rendersBackground ) {
		// The owner is taken from the view's control so the modal dialog stays in front of that
		// window.
		var dialog = new PrintPreviewDialog( view, sheet, jobName, rendersBackground ) {
			Owner = WindowUtility.GetWindowFromVisual( view.Control )
		};

		dialog.ShowDialog();
	}

	[EditorBrowsable( EditorBrowsableState.Never )]
	[Obsolete( "var dialog = new PrintPreviewDialog( view, null, jobName, rendersBackground ); dialog.Owner = WindowUtility.GetWindowFromVisual( view.Control ); dialog.ShowDialog();" )]
	public static void PrintPreview( View view, string jobName, bool rendersBackground ) {
		// With a null sheet the dialog falls back to the view's enabled sheet, or to the model's
		// template.
		var dialog = new PrintPreviewDialog( view, null, jobName, rendersBackground ) {
			Owner = WindowUtility.GetWindowFromVisual( view.Control )
		};

		dialog.ShowDialog();
	}

	[EditorBrowsable( EditorBrowsableState.Never )]
	[Obsolete( "Print(View,Sheet,string,bool)" )]
	public static bool Print( View view, Sheet sheet, string jobName ) {
		// The shorter overloads render the background by default.
		return Print( view, sheet, jobName, true );
	}

	[EditorBrowsable( EditorBrowsableState.Never )]
	[Obsolete( "Print(View,string,bool)" )]
	public static bool Print( View view, string jobName ) {
		return Print( view, jobName, true );
	}

	[EditorBrowsable( EditorBrowsableState.Never )]
	[Obsolete( "PrintPreview(View,Sheet,string,bool)" )]
	public static void PrintPreview( View view, Sheet sheet, string jobName ) {
		PrintPreview( view, sheet, jobName, true );
	}

	[EditorBrowsable( EditorBrowsableState.Never )]
	[Obsolete( "PrintPreview(View,string,bool)" )]
	public static void PrintPreview( View view, string jobName ) {
		PrintPreview( view, jobName, true );
	}

#endregion

}

#endregion

}
