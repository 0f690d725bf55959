/*
 * Prints views to a WPF print queue through an XPS document writer's visuals collator, one visual
 * per page. PrintCore opens the batch and loops over the views. For each view it gets a sheet,
 * rewrites the print ticket for that sheet's media size and orientation, and calls back into
 * PrintPage. PrintPage builds a DrawingVisual from a temporary clone of the view and writes it
 * with the current ticket. The ticket is rewritten by first trying a named size from the printer's
 * capabilities, then a size-matched option from the capabilities XML, then a custom size. The
 * collatorHolder field is shared state that is valid only while PrintCore's loop runs.
 */
using CyteNo.TrendX.Controls;
using CyteNo.TrendX.Framework;
using CyteNo.TrendX.Math.Geometry;
using CyteNo.TrendX.Math.Geometry2D;
using CyteNo.TrendX.VisualModel.Devices.Wpf2D;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Printing;
using System.Windows;
using System.Windows.Documents.Serialization;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Xps;
using System.Xml;
using wcd = System.Windows.Controls;

namespace CyteNo.TrendX.VisualModel.Media
{
	/// <summary>
	/// XpsDocumentWriterを使用してXPSを印刷するPrintToolです。
	/// </summary>
	public class PrintToolXps : PrintTool
	{
		/// <summary>
		/// Set by PrintCore before its page loop and cleared after it, so PrintPage works only when
		/// called from within that loop.
		/// </summary>
		private CollatorHolder collatorHolder;

		/// <summary>
		/// PrintToolXpsクラスの新しいインスタンスを初期化します。
		/// </summary>
		/// <param name="jobName">印刷ジョブの名前。</param>
		/// <param name="properties">印刷に必要なプロパティです。</param>
		public PrintToolXps(string jobName, PrintProperties properties = null)
			: base(jobName)
		{
			// Any other PrintProperties subtype is replaced with a fresh Properties2, so the cast
			// in the Properties getter succeeds for the value stored here.
			if (properties == null || !(properties is Properties2))
			{
				properties = new Properties2();
			}
			base.Properties = properties;
		}

		/// <summary>
		/// プロパティを取得します。
		/// </summary>
		/// <value>プロパティ。</value>
		private Properties2 Properties
		{
			get { return (Properties2)base.Properties; }
		}

		/// <summary>
		/// Renders one combined view layer into drawingContext. If the view lacks the VectorPrint
		/// behavior, it draws into an offscreen bitmap and then places that image over the device
		/// rectangle. Otherwise it draws vector output straight into the drawing context. citedView
		/// is the clone that receives the print device size, target and sheet, so the source view's
		/// settings are left as they were.
		/// </summary>
		private void RenderCore(DrawingContext drawingContext, View view, View citedView, Vector2 deviceSize, bool rendersBackground, Sheet sheet)
		{
			SafeRenderTargetBitmap renderTargetBitmap = null;
			RenderTarget renderTarget;
			Vector2 targetSize;
			if ((view.Behavior & ViewBehavior.VectorPrint) == 0)
			{
				var pixelFormat = PixelFormats.Pbgra32;
				int width;
				int height;
				// The longer side is fixed at 1024 pixels and the other keeps the aspect ratio;
				// for an 800x600 device size this gives 1024 by (int)(1024*600/800) = 768.
				if (deviceSize.X >= deviceSize.Y)
				{
					width = 1024;
					height = (int)(1024 * deviceSize.Y / deviceSize.X);
				}
				else
				{
					width = (int)(1024 * deviceSize.X / deviceSize.Y);
					height = 1024;
				}
				renderTargetBitmap = new SafeRenderTargetBitmap(width, height, 96, 96, pixelFormat);
				renderTarget = view.RenderTarget.CreateBitmapRenderTarget((RenderTargetBitmap)renderTargetBitmap);
				if (renderTarget == null)
				{
					// When no bitmap target can be created, this layer is skipped and nothing is
					// drawn for it.
					return;
				}
				targetSize = new Vector2(width, height);
			}
			else
			{
				var renderTarget2 = new DrawingRenderTargetWpf2D(drawingContext);
				renderTarget = renderTarget2;
				targetSize = deviceSize;
			}
			using (renderTarget)
			{
				citedView.DeviceSize = targetSize;
				citedView.RenderTarget = renderTarget;
				citedView.Sheet = sheet;
				citedView.SetupForPrint(true);
				var updateParameter = new UpdateRenderParameter();
				if (rendersBackground)
				{
					updateParameter.Add(UpdateRenderContent.Background);
				}
				updateParameter.Add(UpdateRenderContent.Element);
				renderTarget.RenderStill(updateParameter, view.Model.ElementBlocks.Main);
				// Detaches the render target before the using block disposes it.
				citedView.RenderTarget = null;
			}
			if ((view.Behavior & ViewBehavior.VectorPrint) == 0)
			{
				var imageRect = new Rect((Size)deviceSize);
				// The bitmap is stretched back to the full device size, so raster output
				// resolution depends only on the 1024-pixel cap, not on the page size.
				drawingContext.DrawImage((RenderTargetBitmap)renderTargetBitmap, imageRect);
			}
		}

		/// <summary>
		/// Builds the page visual by fitting a cloned view's camera to the sheet's content
		/// rectangle and rendering every visible combined layer into one DrawingVisual.
		/// </summary>
		private Visual CreateVisual(View view, bool rendersBackground, Sheet sheet)
		{
			var queue = Properties.PrintQueue;
			var ticket = Properties.PrintTicket;
			var model = view.Model;
			var mediaSize = (Vector2)sheet.MediaSheetSize;
			var mediaPrintRect = sheet.ContentSheetRect;
			if (queue != null && ticket != null)
			{
				try
				{
					var capabilities = GetPrintCapabilities(queue, ticket);
					// When the printer reports its oriented page size, the media size is replaced
					// by it and the content rectangle is scaled by the same per-axis ratios.
					// Origin.Y is shifted so the top edge (Origin.Y + Size.Y) stays where it was.
					// For example, content 80x160 at scale 2 becomes 160x320 and Origin.Y drops by
					// 160.
					if (capabilities != null && capabilities.OrientedPageMediaWidth != null && capabilities.OrientedPageMediaHeight != null)
					{
						var pageSize = new Vector2(capabilities.OrientedPageMediaWidth.Value, capabilities.OrientedPageMediaHeight.Value);
						var scaleX = pageSize.X / mediaSize.X;
						var scaleY = pageSize.Y / mediaSize.Y;
						var contentSize = new Vector2(mediaPrintRect.Size.X * scaleX, mediaPrintRect.Size.Y * scaleY);
						mediaSize = pageSize;
						mediaPrintRect.Origin.Y += mediaPrintRect.Size.Y - contentSize.Y;
						mediaPrintRect.Size = contentSize;
					}
				}
				catch
				{
				}
			}
			var drawingVisual = new DrawingVisual();
			var clone = view.Clone();
			// The clone is registered with the model only for the duration of rendering and always
			// removed in the finally block, even if rendering throws.
			model.Views.Add(clone);
			try
			{
				clone.Camera.FitToSheetRect(mediaPrintRect, false);
				var drawingContext = drawingVisual.RenderOpen();
				try
				{
					// Both lists are reversed and paired by index, so the original and the clone
					// must expose their visible combined views in the same order and count.
					var array = Enumerable.Reverse(view.VisibleCombinedViews).ToArray();
					var array2 = Enumerable.Reverse(clone.VisibleCombinedViews).ToArray();
					for (var i = 0; i < array.Length; i++)
					{
						var view2 = array[i];
						var citedView = array2[i];
						RenderCore(drawingContext, view2, citedView, mediaSize, rendersBackground, sheet);
					}
				}
				finally
				{
					// Closing the context commits the drawing to drawingVisual; this must happen
					// before the visual is returned and written.
					drawingContext.Close();
				}
			}
			finally
			{
				model.Views.Remove(clone);
			}
			return drawingVisual;
		}

		/// <summary>
		/// 印刷ページの区画の描画を実行します。
		/// </summary>
		/// <param name="view">描画の対象となるビュー。</param>
		/// <param name="sheet">印刷ページ。</param>
		/// <param name="rendersBackground">背景を描画すればtrue、さもなくばfalse。</param>
		public override sealed void PrintPage(View view, Sheet sheet, bool rendersBackground)
		{
			var printTicket = Properties.PrintTicket;
			if (sheet == null)
			{
				// A sheet is required because it supplies the media size and content rectangle for
				// the page.
				throw new InvalidOperationException();
			}
			if (!sheet.Clips)
			{
				// A clone is clipped instead of the caller's sheet, so the caller's Clips setting
				// is not changed.
				sheet = sheet.Clone();
				sheet.Clips = true;
			}
			var collator = collatorHolder.Collator;
			var visual = CreateVisual(view, rendersBackground, sheet);
			// Uses Properties.PrintTicket as ApplySheetToProperties left it for this page, not the
			// ticket the collator was created with.
			collator.Write(visual, printTicket);
		}

		internal sealed override void PrintCore(IEnumerable<View> views, PrintTool.GetSheetCallback getSheet, PrintTool.PrintPageCallback printPage)
		{
			var queue = Properties.PrintQueue;
			var ticket = Properties.PrintTicket;
			// The job description is set on a best-effort basis; a failure here does not stop
			// printing.
			if (!string.IsNullOrEmpty(JobName))
			{
				try
				{
					queue.CurrentJobSettings.Description = JobName;
				}
				catch
				{
				}
			}
			var writer = PrintQueue.CreateXpsDocumentWriter(queue);
			var collator = writer.CreateVisualsCollator(ticket, ticket);
			// Every page written by PrintPage during the loop belongs to this one batch, which
			// EndBatchWrite completes after the last view.
			collator.BeginBatchWrite();
			collatorHolder = new CollatorHolder(collator);
			var index = 0;
			foreach (var view in views)
			{
				var sheet = getSheet(index, view);
				// The ticket must be updated for the sheet before printPage runs, because
				// PrintPage reads the ticket at write time.
				ApplySheetToProperties(sheet);
				printPage(index, view, sheet);
				index++;
			}
			collatorHolder = null;
			collator.EndBatchWrite();
		}

		/// <summary>
		/// 印刷機能を取得します。取得できない場合はnullです。
		/// </summary>
		/// <param name="queue">プリントキュー</param>
		/// <param name="ticket">プリントチケット</param>
		/// <returns>プリントキューの印刷機能。取得できない場合はnull。</returns>
		protected static PrintCapabilities GetPrintCapabilities(PrintQueue queue, PrintTicket ticket)
		{
			PrintCapabilities capabilities;
			try
			{
				capabilities = queue.GetPrintCapabilities(ticket);
			}
			catch
			{
				capabilities = null;
			}
			return capabilities;
		}

		/// <summary>
		/// Searches the capabilities XML for a page media size option whose two scored values, read
		/// as thousandths and rounded, match the sheet's rounded size in either orientation. On a
		/// match it returns that option's constrained attribute text. It also returns the text
		/// before the first colon as prefix and the namespace that prefix resolves to.
		/// </summary>
		private static bool GetOriginalSizeStrings(PrintSchemaDocument schemaDocument, Vector2 mediaSize, out string prefix, out string namespaceUri, out string value)
		{
			prefix = null;
			value = null;
			namespaceUri = null;
			var printCapabilitiesDocument = schemaDocument.Document;
			var namespaceManager = schemaDocument.NamespaceManager;
			var psf = schemaDocument.PsfPrefix;
			var psk = schemaDocument.PskPrefix;
			var width = (int)DoubleType.Round(mediaSize.X);
			var height = (int)DoubleType.Round(mediaSize.Y);
			var xPath = string.Format(Guide.Xps_PageMediaSize + Guide.Xps_Feature + Guide.Xps_Option + Guide.Xps_ScoredProperty, psf, psk);
			var xPath2 = string.Format(Guide.Xps_PageMediaSize + Guide.Xps_Feature + Guide.Xps_Option + Guide.Xps_Property + Guide.Xps_Name, psf, psk);
			var xPath3 = string.Format(Guide.Xps_PageMediaSize + Guide.Xps_Feature + Guide.Xps_Option + Guide.Xps_Property + Guide.Xps_Value, psf, psk);
			var selectNodes = printCapabilitiesDocument.SelectNodes(xPath, namespaceManager);
			foreach (XmlNode xmlNode in selectNodes)
			{
				var xmlNode2 = xmlNode.SelectSingleNode(xPath2, namespaceManager);
				var xmlNode3 = xmlNode.SelectSingleNode(xPath3, namespaceManager);
				if (xmlNode2 == null || xmlNode3 == null)
				{
					continue;
				}
				int num;
				if (!int.TryParse(xmlNode2.InnerText, out num))
				{
					continue;
				}
				int num2;
				if (!int.TryParse(xmlNode3.InnerText, out num2))
				{
					continue;
				}
				// Rounds half up to whole units; 210000 and 209600 both become 210.
				num = (num + 500) / 1000;
				num2 = (num2 + 500) / 1000;
				var matches = (num == width && num2 == height) || (num == height && num2 == width);
				if (!matches)
				{
					continue;
				}
				var value2 = xmlNode.Attributes[Guide.Xps_Constrained].InnerText;
				value = value2;
				var array = value2.Split(':');
				// A value without a colon leaves prefix and namespaceUri null, and the caller then
				// adds no namespace declaration.
				if (array.Length >= 2)
				{
					prefix = array[0];
					namespaceUri = xmlNode.GetNamespaceOfPrefix(prefix);
				}
				return true;
			}
			return false;
		}

		/// <summary>
		/// Rewrites the ticket XML so its first page media size option carries only the given value
		/// attribute.
		/// </summary>
		private static void SetCustomPageMediaSize(PrintSchemaDocument schemaDocument, string prefix, string namespaceUri, string value)
		{
			var printCapabilitiesDocument = schemaDocument.Document;
			var namespaceManager = schemaDocument.NamespaceManager;
			var psf = schemaDocument.PsfPrefix;
			var psk = schemaDocument.PskPrefix;
			var xPath = string.Format(Guide.Xps_PageMediaSize + Guide.Xps_Feature + Guide.Xps_Option, psf, psk);
			var single = printCapabilitiesDocument.SelectSingleNode(xPath, namespaceManager);
			if (single == null)
			{
				return;
			}
			if (prefix != null)
			{
				var lookupNamespace = printCapabilitiesDocument.GetNamespaceOfPrefix(prefix);
				// The prefix is declared on the root element only when the ticket document does
				// not already map it, so the copied value still resolves.
				if (string.IsNullOrEmpty(lookupNamespace))
				{
					var attribute = printCapabilitiesDocument.CreateAttribute(Guide.Xps_PageMediaSize + prefix);
					attribute.Value = namespaceUri;
					printCapabilitiesDocument.DocumentElement.Attributes.Append(attribute);
				}
			}
			// RemoveAll drops the option's child nodes and attributes, so only the value set below
			// remains.
			single.RemoveAll();
			var namedItem = printCapabilitiesDocument.CreateAttribute(Guide.Xps_PageMediaSize);
			namedItem.Value = value;
			single.Attributes.Append(namedItem);
		}

		/// <summary>
		/// Sets the ticket's page media size in three steps. It first uses the capability entry
		/// with the same size name. If there is none, it rewrites the ticket XML with a capability
		/// option whose dimensions match. Otherwise it sets a custom size built from the scaled
		/// sheet dimensions.
		/// </summary>
		private void HackPrintCapabilitites(PageMediaSizeName mediaSizeName, Vector2 mediaSize)
		{
			var queue = Properties.PrintQueue;
			var ticket = Properties.PrintTicket;
			var capabilities = GetPrintCapabilities(queue, ticket);
			if (capabilities != null)
			{
				var pageMediaSize = capabilities.PageMediaSizeCapability.FirstOrDefault(x => x.PageMediaSizeName == mediaSizeName);
				if (pageMediaSize != null)
				{
					ticket.PageMediaSize = pageMediaSize;
					return;
				}
			}
			var printCapabilitiesAsXml = queue.GetPrintCapabilitiesAsXml();
			var capabilitiesDocument = new PrintSchemaDocument(printCapabilitiesAsXml);
			string prefix;
			string namespaceUri;
			string value;
			if (GetOriginalSizeStrings(capabilitiesDocument, mediaSize, out prefix, out namespaceUri, out value))
			{
				var stream = ticket.GetXmlStream();
				var ticketDocument = new PrintSchemaDocument(stream);
				SetCustomPageMediaSize(ticketDocument, prefix, namespaceUri, value);
				stream = ticketDocument.ToStream();
				// The rewritten XML becomes a new PrintTicket that replaces the stored one, so
				// later reads of Properties.PrintTicket see it.
				Properties.PrintTicket = new PrintTicket(stream);
				return;
			}
			mediaSize.X *= 3.779527559055118;
			mediaSize.Y *= 3.779527559055118;
			ticket.PageMediaSize = new PageMediaSize(mediaSizeName, mediaSize.X, mediaSize.Y);
		}

		/// <summary>
		/// Aligns orientation and media dimensions. Up sets landscape and swaps the sides so the
		/// width is not smaller than the height; for example 210x297 becomes 297x210. Right sets
		/// portrait with the width not larger than the height. Other orientations leave the ticket
		/// unchanged. A missing size is treated as 0x0.
		/// </summary>
		private void HackPrintCapabilitites(PageMediaSizeName mediaSizeName, SheetOrientation orientation)
		{
			var ticket = Properties.PrintTicket;
			double nextWidth;
			double nextHeight;
			if (ticket.PageMediaSize == null)
			{
				nextWidth = nextHeight = 0.0;
			}
			else
			{
				var width = ticket.PageMediaSize.Width;
				nextWidth = width != null ? width.GetValueOrDefault() : 0.0;
				var height = ticket.PageMediaSize.Height;
				nextHeight = (height != null) ? height.GetValueOrDefault() : 0.0;
			}
			switch (orientation)
			{
				case SheetOrientation.Up:
					ticket.PageOrientation = PageOrientation.Landscape;
					if (nextWidth < nextHeight)
					{
						ticket.PageMediaSize = new PageMediaSize(mediaSizeName, nextHeight, nextWidth);
					}
					break;
				case SheetOrientation.Right:
					ticket.PageOrientation = PageOrientation.Portrait;
					if (nextWidth > nextHeight)
					{
						ticket.PageMediaSize = new PageMediaSize(mediaSizeName, nextHeight, nextWidth);
					}
					break;
			}
		}

		/// <summary>
		/// PrintPropertiesに、Sheetの内容を反映させます。
		/// </summary>
		/// <param name="sheet">適用するSheet。</param>
		protected override void ApplySheetToProperties(Sheet sheet)
		{
			var mediaSizeName = sheet.MediaSizeName;
			var mediaSize = sheet.MediaSize;
			var orientation = sheet.Orientation;
			// Size must be applied before orientation, because the orientation step swaps whatever
			// dimensions the size step set.
			HackPrintCapabilitites(mediaSizeName, mediaSize);
			HackPrintCapabilitites(mediaSizeName, orientation);
			var queue = Properties.PrintQueue;
			// Read after both steps above, because the size step may have replaced the stored
			// ticket.
			var userPrintTicket = Properties.PrintTicket;
			var mergedTicket = queue.MergeAndValidatePrintTicket(queue.UserPrintTicket, userPrintTicket);
			Properties.PrintTicket = mergedTicket.ValidatedPrintTicket;
			// Validation against the queue can change the media size, so the size chosen above is
			// restored on the validated ticket.
			Properties.PrintTicket.PageMediaSize = userPrintTicket.PageMediaSize;
		}

		/// <summary>
		/// 印刷ダイアログを表示させます。ユーザ操作により印刷が承認された場合はtrue、キャンセルされた場合はfalseです。
		/// </summary>
		/// <returns>ユーザ操作により印刷が承認された場合はtrue、キャンセルされた場合はfalse。</returns>
		protected override bool ShowPrintDialog()
		{
			var printDialog = new wcd.PrintDialog();
			printDialog.PrintQueue = Properties.PrintQueue;
			printDialog.PrintTicket = Properties.PrintTicket;
			var window = CommonDialogUtility.GetActiveWindow();
			var nullable = CommonDialogUtility.SafeShowDialog(printDialog, window);
			// A null result is treated like a cancel, and the stored queue and ticket stay
			// unchanged.
			if (!nullable.GetValueOrDefault())
			{
				return false;
			}
			Properties.PrintQueue = printDialog.PrintQueue;
			Properties.PrintTicket = printDialog.PrintTicket;
			return true;
		}

		/// <summary>
		/// Returns the printable area in page units with a bottom-left origin, or Rect2D.Empty when
		/// capabilities or the page size are unavailable. For a page height of 1000, an imageable
		/// OriginHeight of 40 and an ExtentHeight of 900, Origin.Y becomes 1000 - 940 = 60.
		/// </summary>
		private Rect2D GetPrintableArea()
		{
			var queue = Properties.PrintQueue;
			var ticket = Properties.PrintTicket;
			var rect2D = Rect2D.Empty;
			try
			{
				var printCapabilities = GetPrintCapabilities(queue, ticket);
				if (printCapabilities != null)
				{
					if (printCapabilities.OrientedPageMediaWidth != null)
					{
						if (printCapabilities.OrientedPageMediaHeight != null)
						{
							rect2D.Origin = new Vector2(0.0, 0.0);
							rect2D.Size.X = printCapabilities.OrientedPageMediaWidth.Value;
							rect2D.Size.Y = printCapabilities.OrientedPageMediaHeight.Value;
							var pageImageableArea = printCapabilities.PageImageableArea;
							if (pageImageableArea != null)
							{
								rect2D.Origin.X = pageImageableArea.OriginWidth;
								rect2D.Origin.Y = rect2D.Size.Y - (pageImageableArea.OriginHeight + pageImageableArea.ExtentHeight);
								rect2D.Size.X = pageImageableArea.ExtentWidth;
								rect2D.Size.Y = pageImageableArea.ExtentHeight;
							}
						}
					}
				}
			}
			catch
			{
			}
			return rect2D;
		}

		/// <summary>
		/// 余白が適切かどうかを判定します。
		/// </summary>
		/// <param name="sheet">Sheet</param>
		/// <returns>余白が適切...true、余白設定が不適切...false</returns>
		protected override bool CheckImageableArea(Sheet sheet)
		{
			var printableArea = GetPrintableArea();
			// When the printable area is unknown, the margins are accepted.
			if (printableArea.IsEmpty)
			{
				return true;
			}
			var mediaPrintRect = sheet.MediaPrintRect;
			if (printableArea.Contains((Rect2D)mediaPrintRect))
			{
				return true;
			}
			return false;
		}

		sealed private class CollatorHolder
		{
			public readonly SerializerWriterCollator Collator;

			public CollatorHolder(SerializerWriterCollator collator)
			{
				Collator = collator;
			}
		}

		/// <summary>
		/// Loads a print schema XML stream with no XmlResolver, so external resources are not
		/// fetched. It keeps the document together with a namespace manager and the two prefixes
		/// that the XPath strings are formatted with.
		/// </summary>
		sealed private class PrintSchemaDocument
		{
			public readonly XmlDocument Document;
			public readonly XmlNamespaceManager NamespaceManager;
			public readonly string PsfPrefix;
			public readonly string PskPrefix;

			public PrintSchemaDocument(MemoryStream stream)
			{
				var document = new XmlDocument();
				document.XmlResolver = null;
				document.Load(stream);
				var defaultKeywordName = "psf";
				var lookupPrefix = defaultKeywordName + Guide.Xps_PageMediaSize;
				var texts = defaultKeywordName + Guide.Xps_PageMediaSize;
				var documentElement = document.DocumentElement;
				var lookupPrefix2 = documentElement.GetPrefixOfNamespace(lookupPrefix);
				var prefixOfNamespace = documentElement.GetPrefixOfNamespace(texts);
				var xmlNamespaceManager = new XmlNamespaceManager(document.NameTable);
				xmlNamespaceManager.AddNamespace(lookupPrefix2, lookupPrefix);
				xmlNamespaceManager.AddNamespace(prefixOfNamespace, texts);
				Document = document;
				NamespaceManager = xmlNamespaceManager;
				PsfPrefix = lookupPrefix2;
				PskPrefix = prefixOfNamespace;
			}

			public MemoryStream ToStream()
			{
				var memoryStream = new MemoryStream();
				Document.Save(memoryStream);
				// Rewinds the stream so a reader such as the PrintTicket constructor starts from
				// the beginning.
				memoryStream.Position = 0L;
				return memoryStream;
			}
		}
	}
}
