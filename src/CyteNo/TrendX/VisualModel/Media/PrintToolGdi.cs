/*
 * Prints a set of views with System.Drawing's PrintDocument, one page per view. PrintCore creates
 * a PrintHelper over the views and callbacks, then runs Print. The QueryPageSettings handler moves
 * the helper to the next view and sheet and copies that sheet's paper size and orientation into
 * the page settings. The PrintPage handler gives the helper the page's Graphics and invokes the
 * callback. PrintPage reads m_Helper, so it only has page settings and a Graphics while Print is
 * running; it draws each visible view through a cloned view.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Printing;
using System.Linq;
using System.Printing;
using System.Windows;
using System.Windows.Forms;
using System.Windows.Media.Imaging;
using CyteNo.TrendX.Controls;
using CyteNo.TrendX.Framework;
using CyteNo.TrendX.Graphics.Gdi;
using CyteNo.TrendX.Math.Geometry;
using CyteNo.TrendX.Math.Geometry2D;
using CyteNo.TrendX.Math.Geometry3D;
using CyteNo.TrendX.VisualModel.Devices.Gdi2D;

namespace CyteNo.TrendX.VisualModel.Media
{
public class PrintToolGdi : PrintTool
{
/// <summary>
/// <see cref="PrintToolGdi"/> クラスの新しいインスタンスを初期化します．
/// </summary>
/// <param name="jobName">印刷ジョブ名を取得又は設定します．</param>
/// <param name="properties">印刷プロパティを取得又は設定します．</param>
public PrintToolGdi(string jobName, PrintProperties properties = null) : base(jobName)
{
	// Null or non-GDI properties are replaced by defaults, so the cast in Properties cannot fail.
	if (properties == null || !(properties is PrintPropertiesGdi))
		properties = new PrintPropertiesGdi();
	base.Properties = properties;
}

PrintPropertiesGdi Properties
	{get {return (PrintPropertiesGdi) base.Properties;}}

protected override bool ShowPrintDialog()
{
// The dialog edits a temporary document, and the settings are copied back only on OK, so Cancel
// leaves Properties unchanged.
using (var document = new PrintDocument())
{
document.PrinterSettings = Properties.PrinterSettings;
document.DefaultPageSettings = Properties.PageSettings;
var dialog = new PrintDialog();
	dialog.Document = document;
	dialog.UseEXDialog = true;
var window = CommonDialogUtility.GetActiveWindow();
var owner = new FormsHostIWin32Window(window);
if (dialog.ShowDialog(owner) != DialogResult.OK)
	return false;

Properties.PrinterSettings = document.PrinterSettings;
Properties.PageSettings = document.DefaultPageSettings;
// Binds the page settings to the chosen printer, so PrintableArea is read from that printer later.
Properties.PageSettings.PrinterSettings = document.PrinterSettings;
return true;
}
}

Rect2D ShowPrintPageDialogT()
{
var settings = Properties.PageSettings;
// PrintableArea is in hundredths of an inch. In landscape the axes are swapped, e.g. a size of
// 800x1050 becomes 1050x800.
var r = settings.PrintableArea;
var sheet = new Rect2D(r.X, r.Y, r.Width, r.Height);

if (settings.Landscape)
	sheet = new Rect2D(sheet.Origin.Y, sheet.Origin.X, sheet.Size.Y, sheet.Size.X);

return sheet;
}

protected override bool CheckImageableArea(Sheet sheet)
{
var imageable = ShowPrintPageDialogT();
var media = sheet.MediaPrintRect;
// True only when the whole media rectangle lies inside the printable area.
if (imageable.Contains((Rect2D) media))
	return true;
else
	return false;
}

/// <summary>
/// Walks the views one page at a time. Index_ starts at -1, so the first NextSheet selects view 0.
/// </summary>
sealed class PrintHelper
{
readonly View[] Views;
readonly GetSheetCallback GetSheet;
readonly PrintPageCallback PrintPage;

public PrintHelper(IEnumerable<View> views, GetSheetCallback getSheet, PrintPageCallback printPage)
{
Views = views.ToArray();
GetSheet = getSheet;
PrintPage = printPage;

Index_ = -1;
}

public PageSettings PageSettings;
public System.Drawing.Graphics Graphics;

int Index_;
View View_;
Sheet Sheet_;

public bool HasMorePages
	{get {return Index_ < Views.Length - 1;}}

public Sheet NextSheet()
{
Index_++;
View_ = Views[Index_];
// Caches the view and sheet so that TryPrintPage, called in the following PrintPage event, uses
// the same pair.
Sheet_ = GetSheet(Index_, View_);
return Sheet_;
}

public void TryPrintPage()
{
PrintPage(Index_, View_, Sheet_);
}
}

public override sealed void PrintPage(View view, Sheet sheet, bool rendersBackground)
{
if (sheet == null)
	throw new InvalidOperationException();

// Clipping is switched on in a clone, so the caller's sheet is left untouched.
if (!sheet.Clips)
{
sheet = sheet.Clone();
sheet.Clips = true;
}

printDocument(view, rendersBackground, sheet);
}

void printDocument(View printView, bool renderBackground, Sheet sheet)
{
var graphics = m_Helper.Graphics;
var settings = m_Helper.PageSettings;
var model = printView.Model;
var resolution = settings.PrinterResolution;
var resX = resolution.X;
var resY = resolution.Y;
// Negating the hard margins moves drawing from the margin origin back to the paper edge.
var printOrigin = new Vector2(-settings.HardMarginX, -settings.HardMarginY);
var printableSize = sheet.Size;
// 1/100" and mm to 1 px unit.
printOrigin.X *= resX / 100.0;
printOrigin.Y *= resY / 100.0;
// Hundredths of an inch and millimetres are turned into printer pixels, e.g. 210 mm at 600 dpi is
// about 4961 px, and a 25 margin is 150 px.
printableSize.X *= resX / 25.4;
printableSize.Y *= resY / 25.4;
var rect = new Rect2D(printOrigin, printableSize);

// The clone is registered in the model while it renders, so fitting the camera does not disturb
// printView. The finally block removes it even if drawing fails.
var view = printView.Clone();
model.Views.Add(view);
try
{
var sheetRect = sheet.ContentSheetRect;
view.Camera.FitToSheetRect(sheetRect, false);

// Old and new views are paired by position, so both lists must have the same count and order.
var oldViews = printView.VisibleCombinedViews.Reverse().ToArray();
var newViews = view.VisibleCombinedViews.Reverse().ToArray();
for (var i = 0; i < oldViews.Length; i++)
{
var oldView  = oldViews [i];
var newView = newViews[i];
drawPage(graphics, oldView, newView, rect, renderBackground, sheet);
}
}
finally
{
model.Views.Remove(view);
}
}

void document_QueryPageSettings(object sender, QueryPageSettingsEventArgs e)
{
// QueryPageSettings fires before each PrintPage, so the helper advances here.
var sheet = m_Helper.NextSheet();
ApplySheetToProperties(sheet);
// Each page gets its own copy, so applying the next sheet to Properties does not change this page.
e.PageSettings = (PageSettings) Properties.PageSettings.Clone();
m_Helper.PageSettings = e.PageSettings;
}

void document_PrintPage(object sender, PrintPageEventArgs e)
{
m_Helper.Graphics = e.Graphics;
m_Helper.TryPrintPage();
e.HasMorePages = m_Helper.HasMorePages;
}

PrintHelper m_Helper;

internal override sealed void PrintCore(IEnumerable<View> views, GetSheetCallback getSheet, PrintPageCallback printPage)
{
var printerSettings = Properties.PrinterSettings;
var pageSettings = Properties.PageSettings;
using (var document = new PrintDocument())
{
document.PrinterSettings = printerSettings;
document.DefaultPageSettings = pageSettings;
if (!document.PrinterSettings.IsValid)
	throw new InvalidOperationException();

document.DocumentName = JobName;
document.PrintController = new StandardPrintController();
document.QueryPageSettings += document_QueryPageSettings;
document.PrintPage += document_PrintPage;

// The helper exists only for the Print call and is cleared afterwards.
m_Helper = new PrintHelper(views, getSheet, printPage);
document.Print();
m_Helper = null;
}
}

void ApplyPaperSize(PageMediaSizeName mediaSizeName, Vector2 mediaSize)
{
PaperSize paper;
var printerSettings = Properties.PrinterSettings;
var pageSettings = Properties.PageSettings;
var helper = new PrintPropertyHelper();

// 100 unit = 1 inch.
helper.Width = (int) DoubleType.Round(mediaSize.X /25.4 * 100);
helper.Height = (int) DoubleType.Round(mediaSize.Y /25.4 * 100);
if (helper.Width > helper.Height)
{
var width = helper.Width;
helper.Width = helper.Height;
helper.Height = width;
}

// Needs an exact match on the rounded values. If none matches, an unnamed custom size is used.
paper = printerSettings.PaperSizes.Cast<PaperSize>().FirstOrDefault(helper.TryMatch);
if (paper == null)
	pageSettings.PaperSize = new PaperSize(null, helper.Width, helper.Height);
else
	pageSettings.PaperSize = paper;
}

void ApplyOrintation(SheetOrientation orientation)
{
var pageSettings = Properties.PageSettings;

// Any other orientation leaves Landscape as it was.
switch (orientation)
{
case SheetOrientation.Landscape:
	pageSettings.Landscape = true;
	return;

case SheetOrientation.Portrait:
	pageSettings.Landscape = false;
	return;
}
}

protected override void ApplySheetToProperties(Sheet sheet)
{
var mediaSizeName = sheet.MediaSizeName;
var mediaSize = sheet.MediaSize;
var orientation = sheet.Orientation;
ApplyPaperSize(mediaSizeName, mediaSize);
ApplyOrintation(orientation);
}

sealed class PrintPropertyHelper
{
public int Width;
public int Height;

public bool TryMatch(PaperSize item)
{
if (item.Width == Width && item.Height == Height)
	return true;
else
	return false;
}
}

void drawPage(System.Drawing.Graphics graphics, View oldView, View newView, Rect2D sheetRect, bool renderBackground, Sheet sheet)
{
RenderTarget bmpTarget;
Vector2 deviceSize;
System.Windows.Media.PixelFormat format;
int width, height;
SafeRenderTargetBitmap rtb = null;
// Without UseLogDevice the view renders into a bitmap whose longer side is 1024 px, e.g. a
// 4961x7016 px sheet gives 724x1024.
if ((oldView.Behavior & ViewBehavior.UseLogDevice) == 0)
{
format = System.Windows.Media.PixelFormats.Pbgra32;
if (sheetRect.Size.X >= sheetRect.Size.Y)
{
width = 1024;
height = (int) (1024.0 * sheetRect.Size.Y / sheetRect.Size.X);
}
else
{
width = (int) (1024.0 * sheetRect.Size.X / sheetRect.Size.Y);
height = 1024;
}

rtb = new SafeRenderTargetBitmap(width, height, 96, 96, format);
bmpTarget = oldView.RenderTarget.CreateBitmapRenderTarget((RenderTargetBitmap) rtb);
// Without a render target this view draws nothing on the page.
if (bmpTarget == null)
	return;
deviceSize = new Vector2(width, height);
}
else // UseLogDevice
{
// With UseLogDevice the view draws straight onto the printer Graphics at full printer-pixel size.
bmpTarget = new GraphicsRenderTargetGdi2D(graphics, sheetRect.Origin);
((RenderTargetGdi2D) bmpTarget).Quality.TotalQuality = TotalRenderQualityGdi2D.HighQuality;
deviceSize = sheetRect.Size;
}

using (bmpTarget)
{
newView.DeviceSize = deviceSize;
newView.RenderTarget = bmpTarget;
newView.Sheet = sheet;
newView.SetupForPrint(true);

var updateParam = new UpdateRenderParameter();
if (renderBackground)
	updateParam.Add(UpdateRenderContent.Background, null);
updateParam.Add(UpdateRenderContent.Element, null);
bmpTarget.RenderStill(updateParam, oldView.Model.ElementBlocks.Main);
// Detaches the target from the view before the using block disposes it.
newView.RenderTarget = null;
}

// Direct rendering is already on the page, so there is no bitmap to copy.
if ((oldView.Behavior & ViewBehavior.UseLogDevice) != 0)
	return;

System.Drawing.Bitmap bmp = null;
var oldInterpMode = graphics.InterpolationMode;
try
{
bmp = Graphics.Gdi.BitmapUtility.CreateBitmap((RenderTargetBitmap) rtb);
// Interpolation
graphics.InterpolationMode = InterpolationMode.HighQualityBicubic;
var sheetRect2 = sheetRect;
var oldDpiX = graphics.DpiX;
var OldDpiY = graphics.DpiY;
// Multiplying by 100/dpi turns printer pixels into hundredths of an inch, e.g. 4961 px at 600 dpi
// gives 826.8.
sheetRect2.Origin.X *= 100.0 / oldDpiX;
sheetRect2.Origin.Y *= 100.0 / OldDpiY;
sheetRect2.Size.X *= 100.0 / oldDpiX;
sheetRect2.Size.Y *= 100.0 / OldDpiY;
var rect = sheetRect2.ToGdi();
graphics.DrawImage(bmp, rect);
}
finally
{
// Restores the interpolation mode so later drawing on the shared Graphics is unaffected.
graphics.InterpolationMode = oldInterpMode;
bmp.Dispose();
}
}
}
}
