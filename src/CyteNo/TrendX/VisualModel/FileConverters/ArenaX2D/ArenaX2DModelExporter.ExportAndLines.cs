/*
 * Writes a model section to a binary file for the ArenaX2D format, and turns 2D line, Bezier,
 * polyline and polygon elements into fixed-layout records. Export first clears the warnings and
 * fixes the sheet bounds. ExportToFile then writes the header and a placeholder location block,
 * followed by the description, element-type and layer sections. It then seeks back and rewrites
 * that block with the offsets it collected. The shape helpers share a three-state result: null
 * when the element is not their kind, ExportResult.None when nothing is written, and a record type
 * after a record has been written through the writer field.
 */
using System;
using System.IO;
using CyteNo.TrendX.VisualModel.Elements.Standard2D;
using CyteNo.TrendX.VisualModel.Elements.Materials;
using CyteNo.TrendX.Math.Geometry;
using CyteNo.TrendX.Math.Geometry2D;

using CyteNo.TrendX;

using System.Windows;
using CyteNo.TrendX.VisualModel.FileConverters.ArenaX2D.Properties;
using CyteNo.TrendX.Controls;

using System.Linq;

namespace CyteNo.TrendX.VisualModel.FileConverters.ArenaX2D
{
    /// <summary>
    /// ArenaX2DModelExporter 。
    /// </summary>
    public sealed partial class ArenaX2DModelExporter
    {
        /// <summary>
        /// シートの矩形を取得する。
        /// </summary>
        /// <returns>シートの矩形。</returns>
        private Rect2D GetSheetRect()
        {
            // Starts empty so the first Unite takes the first element's bounds; with no elements
            // the size stays zero and the tiny-margin branch below replaces it.
            Rect2D result = Rect2D.Empty;


            // One bounds operation is reused for every element; the cast value is passed through
            // as it stands.
            GetBoundsElementOperation gbeo = new GetBoundsElementOperation(this.Model, null, (ElementBoundsType)18);
            foreach (ElementOperationRunner runner in new SectionElements(this.Section, false))
            {
                // Infinite lines are measured from the segment GetLine gives instead of being run
                // through the bounds operation.
                InfiniteLine2DElement infiniteLine2DElement = runner.CurrentElement as InfiniteLine2DElement;
                if (infiniteLine2DElement != null)
                {
                    Line2D halfline = infiniteLine2DElement.InfiniteLine.GetLine();
                    result.Unite(halfline.Bounds);
                }
                else if (runner.Run(gbeo, true))
                {
                    // Only elements whose Run returned true add to the rectangle, so elements the
                    // operation cannot handle do not affect it.
                    result.Unite((Rect2D)gbeo.ResultBounds);
                }
            }

            // The margin is a twentieth of the larger side. For a 200 by 100 extent it is 200 / 10
            // / 2 = 10, and the rectangle is inflated by 10.
            double margin = System.Math.Max(result.Size.X, result.Size.Y) / 10.0 / 2.0;

            // An empty or degenerate extent gives a near-zero margin, so a fixed 2 by 2 square
            // around the origin is used instead.
            if (RealType.IsTiny(margin))
                result = new Rect2D(-1.0, -1.0, 2.0, 2.0);
            else
                result.Inflate(margin);

            return result;
        }
        /// <summary>
        /// シートの矩形を設定する。
        /// </summary>
        private void SetSheetRect()
        {
            // A section's sheet rectangle takes precedence; the bounds are only computed from the
            // elements when there is no section or no sheet.
            Sheet sheet = (this.Section != null ? this.Section.Sheet : null);

            // The bounds field set here is what TryGetLine clips infinite lines against, so this
            // must run before any line is converted.
            if (sheet != null)
                this.bounds = sheet.ContentSheetRect;
            else
                this.bounds = GetSheetRect();
        }
        /// <summary>
        /// ファイルに出力する。
        /// </summary>
        /// <param name="path">パス。</param>
        public void Export(String path)
        {
            // Warnings from a previous export are dropped so each call reports only its own.
            this.warnings.Clear();
            // Bounds are fixed before writing begins because the converters read them during the
            // write.
            this.SetSheetRect();

            try
            {
                ExportToFile(path);
            }
            catch (System.IO.IOException)
            {
                // I/O failures propagate to the caller unchanged.
                throw;
            }
            catch (System.IO.FileFormatException)
            {
                // Format failures also propagate unchanged; only other exception types go to
                // ReportError with the invalid_file key.
                throw;
            }
            catch (Exception exception)
            {
                ReportError("M:CyteNo.TrendX.VisualModel.FileConverters.ArenaX2D.ArenaX2DModelExporter.invalid_file", exception);
            }
        }

        /// <summary>
        /// ファイルダイアログ経由で、出力先ファイルパスを確認する。
        /// </summary>
        /// <param name="ownderWindow">ファイルダイアログオーナーウィンドウ。</param>
        /// <param name="fileName">ファイル名。</param>
        /// <returns>新しいファイルパス</returns>
        public String ShowFileDialog(Window ownderWindow, String fileName)
        {
            // The last used directory is read from the persisted settings and written back after a
            // successful choice.
            Settings s = Settings.Default;

            String directory = s.FileDirectory;
            String filter = String.Format("M:CyteNo.TrendX.VisualModel.FileConverters.ArenaX2D.ArenaX2DModelExporter.export_filter", FileFilterName, FileExtension);


            // With no stored directory, the dialog opens in the user's Personal folder.
            if (String.IsNullOrEmpty(directory))
                directory = Environment.GetFolderPath(Environment.SpecialFolder.Personal);

            SaveFileDialog sfd = new SaveFileDialog();

            // Set title
            sfd.Title = commandName;
            // Set directory
            sfd.InitialDirectory = directory;
            // Set file name
            sfd.FileName = fileName;
            // Set filter
            sfd.Filter = filter;

            // Shortcut files are resolved to their targets, and the process working directory is
            // restored once the dialog closes.
            sfd.DereferenceLinks = true;
            sfd.RestoreDirectory = true;

            // Display save file dialog box
            bool? dialogResult = sfd.ShowDialog(ownderWindow);

            // A cancelled or closed dialog yields false or null, and both return null without
            // touching the settings.
            if (!dialogResult.GetValueOrDefault())
                return null;

            String result = sfd.FileName;

            // The directory of the chosen file is saved so the next dialog opens there.
            s.FileDirectory = Path.GetDirectoryName(result);
            s.Save();

            return result;
        
        }
        /// <summary>
        /// ヘッダを書き込む。
        /// </summary>
        private void WriteHeader()
        {
            // The tag bytes are filled from the HeaderFormat type by ConvertStringToByteArray; the
            // version comes from the formatVersion field and the second version field is written
            // as zero.
            HeaderFormat header = new HeaderFormat();
            Type headerType = header.GetType();

            ConvertStringToByteArray("Tag", headerType, "Tag", out header.Tag);
            header.FormatVersion = formatVersion;
            header.FormatVersion01000103 = 0;

            // The header goes through writer3, so this only works while ExportToFile has that
            // writer open.
            Write<HeaderFormat>(writer3, header);
        }

        /// <summary>
        /// パスに出力する。
        /// </summary>
        /// <param name="path">パス。</param>
        private void ExportToFile(String path)
        {
            try
            {
                // FileMode.Create truncates any existing file at the path.
                using (FileStream fileStream = new FileStream(path, FileMode.Create))
                using (BinaryWriter writer = (this.writer3 = new BinaryWriter(fileStream)))
                {
                    // The header must come first: the location block written next is placed right
                    // after it, at a position that is recorded for the rewrite.
                    this.WriteHeader();

                    // All-zero arguments write a placeholder location block at the current
                    // position and return that position for the later rewrite.
                    UInt32 locationHeader = this.Locate(0, 0, 0, 0, 0, 0);
                    UInt32 description = this.WriteDescription();
                    UInt32 elementTypes = this.WriteElementTypes();
                    UInt32 layers = this.WriteLayers();
                    // Each section writer returns the stream position it started at; these
                    // positions become the fields of the location block.
                    UInt32 streamLength = this.VisitStreamLength();

                    // Flushing makes BaseStream.Position reflect every buffered byte before the
                    // end offset is taken.
                    this.writer3.Flush();
                    UInt32 endPosition = (UInt32)this.writer3.BaseStream.Position;

                    // A nonzero offset makes Locate seek back and overwrite the placeholder in
                    // place, so the file length does not change.
                    this.Locate(locationHeader, description, elementTypes, layers, streamLength, endPosition);
                }
            }
            catch
            {
                // On any failure the partial file is deleted; errors from the delete are swallowed
                // so the original exception is rethrown.
                try
                {
                    File.Delete(path);
                }
                catch { }

                throw;
            }
            finally
            {
                // writer3 is cleared on every exit so no helper can write through a disposed
                // writer after the export.
                this.writer3 = null;
            }
        }

        private void VisitNotImpleneted()
        {
        }
        /// <summary>
        /// ストリームの長さを取得する。
        /// </summary>
        /// <returns>ストリームの長さ。</returns>
        private UInt32 VisitStreamLength()
        {
            // Flush first so Position counts buffered bytes, because BinaryWriter buffers ahead of
            // the stream.
            writer3.Flush();
            UInt32 position = (UInt32)this.writer3.BaseStream.Position;

            this.VisitNotImpleneted();

            return position;
        }

        /// <summary>
        /// 位置情報ブロックを書き込む。
        /// </summary>
        /// <param name="offset">識別位置。</param>
        /// <param name="locationEndNext">終了位置次の識別子。</param>
        /// <param name="locationNextEnd">次終了の識別子。</param>
        /// <param name="locationNext01000700">次0107:00の識別子。</param>
        /// <param name="locationNextData">次のデータOPの識別子。</param>
        /// <param name="locationInsideNext">次の内側位置。</param>
        /// <returns>書き込み前の位置。</returns>
        private UInt32 Locate(UInt32 offset, UInt32 locationEndNext, UInt32 locationNextEnd, UInt32 locationNext01000700, UInt32 locationNextData, UInt32 locationInsideNext)
        {
            // Flushing before reading Position keeps the returned offset in step with what has
            // actually been written.
            writer3.Flush();
            UInt32 position = (UInt32)writer3.BaseStream.Position;

            // A zero offset means the block is written where the stream currently is; any other
            // value is an absolute position from the start of the file.
            if (offset != 0)
            {
                writer3.Seek((int)offset, SeekOrigin.Begin);
            }

            HeaderBlock block = new HeaderBlock();
            block.A = locationEndNext;
            block.B = locationNextEnd;
            block.C = locationNext01000700;
            block.D = locationNextData;
            block.E = locationInsideNext;
            // The block's five fields take the section offsets in argument order, A through E.
            Write<HeaderBlock>(writer3, block);

            // The position taken before any seek is returned, so the first call hands back the
            // block's own location.
            return position;
        }
        /// <summary>
        /// 直線。
        /// </summary>
        /// <param name="element">対象のelement。</param>
        /// <returns>結果。</returns>
        private Boolean? TryGetLine(Element element, out Line2D line, out UInt32 penThickness, out UInt32 penDashStyle, out UInt32 penColor)
        {
            InfiniteLine2D infiniteline;

            // The out values are defaulted first because the null and false paths return without
            // filling them.
            line = default(Line2D);
            penThickness = 0;
            penDashStyle = 0;
            penColor = 0;

            Line2DElement line2DElement = element as Line2DElement;
            InfiniteLine2DElement infiniteline2DElement = element as InfiniteLine2DElement;

            // Finite line elements are always accepted as they are; only infinite lines depend on
            // the sheet bounds.
            if (line2DElement != null)
            {
                line = line2DElement.Line;
                penThickness = line2DElement.PenThickness;
                penDashStyle = line2DElement.PenDashStyle;
                penColor = line2DElement.PenColor;
                return true;
            }
            else if( infiniteline2DElement != null)
            {
                infiniteline = infiniteline2DElement.InfiniteLine;
                // An infinite line is cut to the sheet bounds; a line that misses the bounds gives
                // false, so nothing is written for it.
                if (infiniteline.ClipWith(this.bounds))
                {
                    line = infiniteline.GetLine();
                    penThickness = infiniteline2DElement.PenThickness;
                    penDashStyle = infiniteline2DElement.PenDashStyle;
                    penColor = infiniteline2DElement.PenColor;
                    return true;
                }
                else
                    return false;
            }
            else
                return null;
        }
        /// <summary>
        /// 直線の書き出し。
        /// </summary>
        /// <param name="element">対象。</param>
        /// <returns>構造体型。</returns>
        private ExportResult? GetLine(Element element)
        {
            // TryGetLine returns null for elements that are not lines, which is passed on as null
            // so the caller can tell an unsupported kind from a skipped one.
            Boolean? tryGetLine = TryGetLine(element, out Line2D line, out UInt32 penThickness, out UInt32 penDashStyle, out UInt32 penColor);

            if (!tryGetLine.HasValue)
                return default(ExportResult?);
            else if (tryGetLine.GetValueOrDefault() != true)
                return ExportResult.None;

            // The pen, dash and color indices are resolved in that order, each by its own lookup
            // method.
            UInt16 pen = GetPenIndex(penThickness, null);
            UInt16 dash = ResolveColorIndexFromCache(penDashStyle, null);
            UInt16 color = ResolveColorIndex(penColor, null);

            // A color index of UInt16.MaxValue means the color could not be resolved, so the
            // element is skipped instead of being written with an invalid index.
            if (color == UInt16.MaxValue) return ExportResult.None;


            GradientRecord lineFormat = new GradientRecord();
            lineFormat.Start = ToArenaPoint(line.Origin);
            // Origin and Vector are both converted by ToArenaPoint and stored as the start and end
            // fields.
            lineFormat.End = ToArenaPoint(line.Vector);
            lineFormat.Left = pen;
            lineFormat.Top = dash;
            lineFormat.Right = color;

            Write<GradientRecord>(writer, lineFormat);

            return ExportResult.Line;
        }
        /// <summary>
        /// ベジエ曲線の書き出し。
        /// </summary>
        /// <param name="element">対象。</param>
        /// <returns>構造体型。</returns>
        private ExportResult? GetBezier(Element element)
        {
            // Only Bezier2DElement is handled; anything else returns null.
            Bezier2DElement bezier2DElement = element as Bezier2DElement;

            if (bezier2DElement == null)
                return null;

            ushort pen = GetPenIndex(bezier2DElement.PenThickness, null);
            ushort dash = ResolveColorIndexFromCache(bezier2DElement.PenDashStyle, null);
            ushort color = ResolveColorIndex(bezier2DElement.PenColor, null);

            // An unresolved color skips the curve, as it does for lines.
            if (color == ushort.MaxValue)
                return ExportResult.None;


            QuadRecord bezierFormat = new QuadRecord();
            // The four points are written in the order origin, vector, first control vector,
            // second control vector.
            bezierFormat.P1 = ToArenaPoint(bezier2DElement.Bezier.Origin);
            bezierFormat.P2 = ToArenaPoint(bezier2DElement.Bezier.Vector);
            bezierFormat.P3 = ToArenaPoint(bezier2DElement.Bezier.ControlVector0);
            bezierFormat.P4 = ToArenaPoint(bezier2DElement.Bezier.ControlVector1);
            bezierFormat.Flags1 = pen;
            bezierFormat.Flags2 = dash;
            bezierFormat.Flags3 = color;

            Write<QuadRecord>(writer, bezierFormat);

            return ExportResult.Bezier;

        }

        /// <summary>
        /// PolyCurve の情報を取得する。
        /// </summary>
        /// <param name="element">The element of object.</param>
        /// <param name="polyline">The object of polyline.</param>
        /// <param name="penThickness">The object of pen thickness.</param>
        /// <param name="penDashStyle">The object of pen dash style.</param>
        /// <param name="penColor">The object of pen color.</param>
        /// <returns><c>true</c> if true; otherwise <c>false</c>; <c>null</c> if not supported.</returns>
        private Boolean? TryGetPolyline(Element element, out Polyline2D polyline, out UInt32 penThickness, out UInt32 penDashStyle, out UInt32 penColor)
        {
            PolyCurve2D frameCurve;
            PolyBezier2D bezier;

            polyline = default(Polyline2D);
            penThickness = 0;
            penDashStyle = 0;
            penColor = 0;

            Polyline2DElement polyline2DElement = element as Polyline2DElement;
            PolyCurve2DElement polyCurve2DElement = element as PolyCurve2DElement;

            if (polyline2DElement != null)
            {
                polyline = polyline2DElement.Polyline;
                penThickness = polyline2DElement.PenThickness;
                penDashStyle = polyline2DElement.PenDashStyle;
                penColor = polyline2DElement.PenColor;
            }
            else if (polyCurve2DElement != null)
            {
                frameCurve = polyCurve2DElement.PolyCurve;

                // A PolyCurve is accepted only when Optimize returns zero; any other result makes
                // the element unsupported, with the outputs left at their defaults.
                if (frameCurve.Optimize(out polyline, out bezier) == 0)
                {
                    penThickness = polyCurve2DElement.PenThickness;
                    penDashStyle = polyCurve2DElement.PenDashStyle;
                    penColor = polyCurve2DElement.PenColor;
                }
                else
                    return null;
            }
            else
                return null;

            // Missing points, or fewer than two, give false, so no record is written for such a
            // degenerate polyline.
            if (polyline.Points == null)
                return false;
            if (polyline.Points.Length < 2)
                return false;
            // More than 65535 points cannot fit the UInt16 count field, so the element is passed
            // to ReportError with the Ignored key.
            if (polyline.Points.Length > ushort.MaxValue)
                ReportError("M:CyteNo.TrendX.VisualModel.FileConverters.ArenaX2D.ArenaX2DModelExporter.Ignored", element);

            return true;
        }
        /// <summary>
        /// 折れ線から構造体に書き出しを行う。
        /// </summary>
        /// <param name="element">対象。</param>
        /// <returns>構造体型。</returns>
        private ExportResult? GetPolyline(Element element)
        {
            Boolean? tryGetPolyline = TryGetPolyline(element, out Polyline2D polyline, out UInt32 penThickness, out UInt32 penDashStyle, out UInt32 penColor);

            // Null and false map to null and None, in the same way as in GetLine.
            if (!tryGetPolyline.HasValue)
                return default(ExportResult?);
            else if (tryGetPolyline.GetValueOrDefault() != true)
                return ExportResult.None;

            UInt16 pen = GetPenIndex(penThickness, null);
            UInt16 dash = ResolveColorIndexFromCache(penDashStyle, null);
            UInt16 color = ResolveColorIndex(penColor, null);

            if (color == UInt16.MaxValue)
                return ExportResult.None;

            Vector2[] points = polyline.Points;
            // The conversion delegate is created once and cached in the pointConverter field for
            // later calls; it uses ToPointA rather than ToArenaPoint.
            if (pointConverter == null)
                pointConverter = new Func<Vector2, ArenaPoint>(ToPointA);
            ArenaPoint[] positions = points.Select(pointConverter).ToArray();

            UShortQuad polylineFormat = new UShortQuad();
            // The record header holds the point count followed by pen, dash and color. For three
            // points it is written as 3, pen, dash, color.
            polylineFormat.A = (UInt16)positions.Length;
            polylineFormat.B = pen;
            polylineFormat.C = dash;
            polylineFormat.D = color;

            Write<UShortQuad>(writer, polylineFormat);

            // The points follow the header directly, so a reader uses the count in A to know how
            // many ArenaPoint values come next.
            Write<ArenaPoint>(writer, positions);

            return ExportResult.Polyline;
        }
        /// <summary>
        /// 多角形情報を作る。
        /// </summary>
        /// <param name="element">要素情報。</param>
        /// <param name="polygon">ポリゴン。</param>
        /// <param name="penThickness">ペンの太さ。</param>
        /// <param name="penDashStyle">点線模様。</param>
        /// <param name="penColor">色。</param>
        /// <param name="material">材料情報。</param>
        /// <returns></returns>
        private Boolean? TryGetPolygon(Element element, out Polygon2D polygon, out UInt32 penThickness, out UInt32 penDashStyle, out UInt32 penColor, out Material material)
        {
            PolyCurveArea2D frameArea;
            HoledPolyCurveArea2D frameExArea;
            PolyBezierArea2D bezier;
            PolyBezierArea2D holedBezier;

            // Material defaults to null along with the other outputs, for the paths that return
            // early.
            polygon = default(Polygon2D);
            penThickness = 0;
            penDashStyle = 0;
            penColor = 0;
            material = null;

            Polygon2DElement polygon2DElement = element as Polygon2DElement;
            PolyCurveArea2DElement polyCurveArea2DElement = element as PolyCurveArea2DElement;
            HoledPolyCurveArea2DElement holedPolyCurveArea2DElement = element as HoledPolyCurveArea2DElement;

            if (polygon2DElement != null)
            {
                polygon = polygon2DElement.Polygon;
                penThickness = polygon2DElement.PenThickness;
                penDashStyle = polygon2DElement.PenDashStyle;
                penColor = polygon2DElement.PenColor;
                material = polygon2DElement.Material;
            }
            else if (polyCurveArea2DElement != null)
            {
                frameArea = polyCurveArea2DElement.PolyCurveArea;
                // As with polylines, only an area whose Optimize returns zero is converted to a
                // polygon.
                if (frameArea.Optimize(out polygon, out bezier) == 0)
                {
                    penThickness = polyCurveArea2DElement.PenThickness;
                    penDashStyle = polyCurveArea2DElement.PenDashStyle;
                    penColor = polyCurveArea2DElement.PenColor;
                    material = polyCurveArea2DElement.Material;
                }
                else
                    return default(bool?); // No support.
            }
            else if (holedPolyCurveArea2DElement != null)
            {
                frameExArea = holedPolyCurveArea2DElement.HoledPolyCurveArea;

                // Areas with holes cannot be written as one polygon, so any non-empty Holes array
                // makes the element unsupported.
                if (frameExArea.Holes != null && frameExArea.Holes.Length != 0)
                    return default(bool?); // No support.

                // Only the outer frame is optimized, since the holes were excluded just above.
                if (frameExArea.Frame.Optimize(out polygon, out holedBezier) == 0)
                {
                    penThickness = holedPolyCurveArea2DElement.PenThickness;
                    penDashStyle = holedPolyCurveArea2DElement.PenDashStyle;
                    penColor = holedPolyCurveArea2DElement.PenColor;
                    material = holedPolyCurveArea2DElement.Material;
                }
                else
                    return default(bool?); // No support.
            }
            else
                return default(bool?); // No support.

            // Missing points or fewer than two give false, following the same rules as
            // TryGetPolyline.
            if (polygon.Points == null) return false;

            if (polygon.Points.Length < 2) return false;

            if (polygon.Points.Length > ushort.MaxValue)
                ReportError("M:CyteNo.TrendX.VisualModel.FileConverters.ArenaX2D.ArenaX2DModelExporter.Ignored", element);

            return true;
        }
    }
}
