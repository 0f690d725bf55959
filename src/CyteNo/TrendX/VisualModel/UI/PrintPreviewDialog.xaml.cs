/*
 * Shows a print preview for a view by working on a copy of it. The constructor clones the view and
 * its control, adds the clone to the model's views, prepares it for printing and places the cloned
 * control in the grid. UpdatePreview puts a fresh copy of the chosen sheet on the preview view and
 * fits the camera to it; it runs at construction and again after the sheet settings dialog is
 * accepted. Printing uses the preview view, not the original. On close, the cloned control is
 * detached and disposed and the clone is removed from the model.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using CyteNo.TrendX.Controls;
using CyteNo.TrendX.Framework;
using CyteNo.TrendX.Math.Geometry2D;
using CyteNo.TrendX.VisualModel.Media;

namespace CyteNo.TrendX.VisualModel.UI {
#region PrintPreviewDialog

public partial class PrintPreviewDialog : WindowEx {

#region Fields

	View originalView;
	View previewView;
	string jobName;
	bool rendersBackground;
	/// <summary>
	/// True only when no sheet was passed in and the view has no enabled sheet, so the model's
	/// sheet template is used and must be fitted to the original camera's area.
	/// </summary>
	bool usesSheetTemplate;
	/// <summary>
	/// The sheet that each preview copy is made from; the settings dialog receives this instance,
	/// not the copy shown in the preview.
	/// </summary>
	Sheet sourceSheet;

#endregion

#region Constructors

	public PrintPreviewDialog( View view, Sheet sheet, string jobName, bool rendersBackground ) {
		InitializeComponent();

		this.jobName = jobName;
		this.rendersBackground = rendersBackground;

		var model = view.Model;
		this.originalView = view;

		// The clone joins the model's views so it can render the model; OnClosed must remove it
		// again.
		previewView = view.Clone();
		model.Views.Add( previewView );
		previewView.SetupForPrint( true );

		// The control is cloned so hiding the caption, focus and context menu affects only the
		// preview, never the original control.
		var control = view.Control.Clone();
		control.CaptionIsVisible = false;
		control.Focusable = false;
		control.ContextMenuTemplate = null;
		previewView.Control = control;
		grid.Children.Add( control );

		sourceSheet = sheet;
		// A sheet passed in always wins; otherwise the view's enabled sheet is used, or the
		// template when the view has none.
		if( sourceSheet == null ) {
			usesSheetTemplate = view.EnabledSheet == null;
			sourceSheet = usesSheetTemplate ? model.SheetTemplate : view.EnabledSheet;
		}

		UpdatePreview();
	}

	[Obsolete( "PrintPreviewDialog(View,Sheet,string,bool)" )]
	[EditorBrowsable( EditorBrowsableState.Never )]
	public PrintPreviewDialog( View view, string jobName, bool rendersBackground )
		: this( view, null, jobName, rendersBackground ) {
	}

	[EditorBrowsable( EditorBrowsableState.Never )]
	[Obsolete( "PrintPreviewDialog(View,Sheet,string,bool)" )]
	public PrintPreviewDialog( View view, Sheet sheet, string jobName )
		: this( view, sheet, jobName, true ) {
	}

	[EditorBrowsable( EditorBrowsableState.Never )]
	[Obsolete( "PrintPreviewDialog(View,string,bool)" )]
	public PrintPreviewDialog( View view, string jobName )
		: this( view, jobName, true ) {
	}

#endregion

	void UpdatePreview() {
		// Each update starts from a new copy, so forcing visibility and clipping never changes
		// sourceSheet itself.
		var sheet = sourceSheet.Clone();
		sheet.IsVisible = true;
		sheet.Clips = true;

		// The template carries no placement of its own, so it is fitted to the area the original
		// camera shows.
		if( usesSheetTemplate ) {
			var sheetRect = originalView.Camera.SheetRect;
			sheet.FitContent( sheetRect );
		}
		previewView.Sheet = sheet;

		var rect = previewView.Sheet.ContentSheetRect;
		// Fitting to the sheet's content rectangle frames the whole printable page in the preview.
		previewView.Camera.FitToSheetRect( rect, true );
	}

	protected override void OnClosed( EventArgs e ) {
		var model = previewView.Model;
		var control = previewView.Control;
		
		// The control is detached from the view before it is disposed, so the view no longer holds
		// a disposed control.
		previewView.Control = null;
		control.Dispose();

		model.Views.Remove( previewView );

		base.OnClosed( e );
	}

	private void printButton_Click( object sender, RoutedEventArgs e ) {
		var printTool = PrintTool.Create( jobName, null );
		// Prints the preview view, which carries the sheet and the print setup shown in the
		// dialog.
		printTool.Print( previewView, null, rendersBackground );
	}

	private void sheetButton_Click( object sender, RoutedEventArgs e ) {
		var model = previewView.Model;

		var dialog = new SheetSettingDialog( model, sourceSheet, true ) {
			Owner = WindowUtility.GetWindowFromVisual( this )
		};

		// ShowDialog returns null or false when cancelled; in that case the model is not marked
		// modified and the preview stays as it is.
		if( dialog.ShowDialog() != true ) {
			return;
		}

		model.IsModified = true;
		UpdatePreview();
	}
}

#endregion

}
