/*
 * Converts 2D drawing elements (closed areas, holed areas, dots and markers) into binary records
 * written to the exporter's writer. Each Export method first checks the element's type and returns
 * null when the element is not its kind. It returns 0 when nothing can or need be written.
 * Otherwise it writes a header followed by arrays and material bytes, then returns its own nonzero
 * result. Pen thickness, dash and color are resolved to indices through the exporter's lookups,
 * and ToMarkerKind and ToTerminalFlags translate enumeration values into record flags.
 */
using System.Linq;
using System.Collections.Generic;
using CyteNo.TrendX.Math.Geometry2D;
using CyteNo.TrendX.VisualModel.Elements.Standard2D;

using CyteNo.TrendX.Math.Geometry;
using CyteNo.TrendX.Framework;
using CyteNo.TrendX.VisualModel.Base2D;
using CyteNo.TrendX.VisualModel.Elements.Materials;

namespace CyteNo.TrendX.VisualModel.FileConverters.ArenaX2D {
	public sealed partial class ArenaX2DModelExporter {
		///<summary>図形要素(閉領域)</summary>
		private ExportResult? ExportPolyCurveArea(Element element) {
			//領域輪郭線
			CurveBoundsSource bounds = new CurveBoundsSource();
			uint thickness; uint dashStyle; uint color;
			Material material;
			// TryGetPolyCurveArea writes the area straight into bounds.Area, so the bounds
			// delegate built below reads this same area; null means the element is not of this
			// kind, false means it is one that is not exported.
			bool? found = this.TryGetPolyCurveArea(element, out bounds.Area, out thickness, out dashStyle, out color, out material);
			if (found == null) return null; //[禁]記録対象オブジェクトでないのでここから抜ける
			if (found == false) return (ExportResult)0;
			//図形節点配列
			ArenaPoint[] points; byte[] sides;
			// On success points and sides are parallel arrays with one entry per node; on failure
			// the whole element is skipped.
			if (!this.ConvertCurvePoints(element, bounds.Area.Points, out points, out sides))
				return (ExportResult)0; //[禁]記録できないのでここから抜ける

			//図形スタイル
			var thicknessIndex = this.GetPenIndex(thickness, material);
			var dashIndex = this.ResolveColorIndexFromCache(dashStyle, material);
			var colorIndex = ResolveColorIndex(color, material);
			byte[] materialBytes = ExportMaterialBytes(material, new BoundsGetter(bounds.GetBounds));
			// Arrays compare by reference here, so this matches only when ExportMaterialBytes
			// returned the blankBytes array itself; the element is dropped only if it has neither
			// a color nor material data.
			if (colorIndex == 0xFFFF && materialBytes == blankBytes)
				return (ExportResult)0; //[禁]記録するものがないのでここから抜ける

			//図形ヘッダ書き込み
			IndexQuad4 header = new IndexQuad4();
			// Header order is node count, pen, dash, color; the points, sides and material bytes
			// follow in that order.
			header.First = (ushort)points.Length;
			header.Second = thicknessIndex;
			header.Third = dashIndex;
			header.Fourth = colorIndex;
			Write(writer, header);
			//図形節点配列
			Write(writer, points);
			//節点表裏配列
			Write(writer, sides);
			//詳細マテリアル
			Write(writer, materialBytes);
			return (ExportResult)85;
		}
		///<summary>図形要素(穴あき閉領域)</summary>
		private ExportResult? ExportHoledPolyCurveArea(Element element) {
			// The encoder carries the exporter, element and area that its pen callbacks and bounds
			// delegate use below.
			var encoder = new HolePenEncoder();
			encoder.Exporter = this;
			encoder.Element = element as HoledPolyCurveArea2DElement;
			if (encoder.Element == null) return null; //[禁]記録対象オブジェクトでないのでここから抜ける
			encoder.Area = encoder.Element.HoledPolyCurveArea;
			// Copying to an array gives each loop a stable position that keptLoops can record.
			var loops = encoder.Area.Loops.ToArray();
			var pointLists = new List<ArenaPoint[]>();
			var sideLists = new List<byte[]>();
			var keptLoops = new List<int>(); //記録する輪郭の番号
			for (int index = 0; index < loops.Length; ++index) {
				//領域輪郭線
				PolyCurveArea2D loop = loops[index];
				//図形節点配列
				ArenaPoint[] points; byte[] sides;
				// A loop that cannot be converted is skipped rather than failing the element, so
				// keptLoops may have gaps, for example {0, 2} when loop 1 fails.
				if (!this.ConvertCurvePoints(element, loop.Points, out points, out sides)) continue; //[禁]記録できないので無視して次へ
				pointLists.Add(points);
				sideLists.Add(sides);
				keptLoops.Add(index);
			}
			var loopCount = pointLists.Count;
			if (loopCount == 0)
				return (ExportResult)0; //[禁]記録するものがないのでここから抜ける
			// An error is reported when the loop count exceeds the 16-bit count field, and export
			// continues afterwards.
			if (loopCount > ushort.MaxValue)
				ReportError("データ記録枠からはみ出る．図形数をもっと減らせ．：", element);
			//輪郭線節点
			var allPoints = pointLists.SelectMany<ArenaPoint[], ArenaPoint>(AsPointSequence).ToArray();
			var allSides = sideLists.SelectMany<byte[], byte>(AsTypeSequence).ToArray();
			//各輪郭端点数
			var pointCounts = pointLists.Select<ArenaPoint[], ushort>(GetPointCount).ToArray();
			//ペン
			var thickness = this.GetPenIndex(encoder.Element.PenThickness, encoder.Element.Material);
			var dashStyle = this.ResolveColorIndexFromCache(encoder.Element.PenDashStyle, encoder.Element.Material);
			var color = ResolveColorIndex(encoder.Element.PenColor, encoder.Element.Material);
			// Used with the index overload of Where, so position i in the pen sequence is kept
			// only if loop i was kept. With keptLoops {0, 2} and pens [own, hole1, hole2], the
			// result is [own, hole2].
			System.Func<ushort, int, bool> isKept = (code, loop) => keptLoops.Contains(loop); //無視した輪郭のペンを除く
			IEnumerable<ushort> thicknesses;
			// Without hole pens, every kept loop gets the element's own pen, so the array length
			// equals loopCount.
			if (encoder.Element.HolePens == null) {
				thicknesses = Enumerable.Repeat(thickness, loopCount);
			}
			else {
				// The element's own pen is prepended so it sits at position 0, matching loop 0,
				// with the hole pens following in order.
				thicknesses = EnumerableUtility.Prepend(
					encoder.Element.HolePens.Select<HoledPolyCurveArea2DElement.HolePen, ushort>(encoder.GetThicknessCode),
					thickness).Where(isKept);
			}
			IEnumerable<ushort> dashStyles;
			if (encoder.Element.HolePens == null) {
				dashStyles = Enumerable.Repeat(dashStyle, loopCount);
			}
			else {
				dashStyles = EnumerableUtility.Prepend(
					encoder.Element.HolePens.Select<HoledPolyCurveArea2DElement.HolePen, ushort>(encoder.GetDashCode),
					dashStyle).Where(isKept);
			}
			IEnumerable<ushort> colors;
			if (encoder.Element.HolePens == null) {
				colors = Enumerable.Repeat(color, loopCount);
			}
			else {
				colors = EnumerableUtility.Prepend(
					encoder.Element.HolePens.Select<HoledPolyCurveArea2DElement.HolePen, ushort>(encoder.GetColorCode),
					color).Where(isKept);
			}
			var thicknessArray = thicknesses.ToArray(); //穴対応きめ細かペン太さ配列
			var dashStyleArray = dashStyles.ToArray(); //穴対応きめ細かペン線種類配列
			var colorArray = colors.ToArray(); //穴対応きめ細かペン色配列
			//詳細マテリアル
			byte[] materialBytes = ExportMaterialBytes(encoder.Element.Material, new BoundsGetter(encoder.GetBounds));
			// The element is dropped only if every kept loop's color is a none index and the
			// material bytes are the blankBytes array itself.
			if (colorArray.All(IsNoneIndex) && materialBytes == blankBytes) return (ExportResult)0; //[禁]記録するものがないのでここから抜ける
			{
				//輪郭セグメント数
				HoledHeader header = new HoledHeader();
				// Layout: loop count, per-loop point counts, per-loop thickness, dash and color
				// arrays, then flattened points, sides and material bytes.
				header.First = (ushort)loopCount;
				Write(writer, header);
				//各輪郭端点数
				Write(writer, pointCounts);
				//各輪郭線ペン太さ
				Write(writer, thicknessArray);
				//各輪郭線ペン線種類
				Write(writer, dashStyleArray);
				//各輪郭線ペン色
				Write(writer, colorArray);
				//各輪郭節点
				Write(writer, allPoints);
				//各輪郭節点表裏
				Write(writer, allSides);
				//詳細マテリアル
				Write(writer, materialBytes);
			}
			return (ExportResult)86;
		}

		///<summary>記録可能ならマーカータイプ</summary>
		private static LineFlags ToMarkerKind(MarkerType markerType) {
			// Values 0 to 6 map one to one; any other value leaves None.
			LineFlags kind = LineFlags.None;
			switch (markerType) {
				case (MarkerType)0: kind = LineFlags.None; break;
				case (MarkerType)1: kind = LineFlags.Solid; break;
				case (MarkerType)2: kind = LineFlags.Dotted; break;
				case (MarkerType)3: kind = LineFlags.Dashed; break;
				case (MarkerType)4: kind = LineFlags.DashDot; break;
				case (MarkerType)5: kind = LineFlags.LongDash; break;
				case (MarkerType)6: kind = LineFlags.Custom; break;
			}
			return kind;
		}
		///<summary>点要素</summary>
		private ExportResult? ExportDot(Element element) {
			var dot = element as Dot2DElement;
			if (dot == null) return null; //[禁]記録対象オブジェクトでないのでここから抜ける
			// Dots and markers resolve color without a material; a 0xFFFF result means nothing is
			// written.
			var color = ResolveColorIndex(dot.PenColor, null);
			if (color == 0xFFFF) return (ExportResult)0; //[禁]記録するものがないのでここから抜ける
			var kind = ToMarkerKind(dot.MarkerType);
			var record = new MarkerRecord();
			// In this record Brush holds the position and Width holds the color index.
			record.Brush = ToArenaPoint(dot.Point);
			record.Width = color;
			record.Kind = kind;
			Write(writer, record);
			return (ExportResult)16;
		}
		///<summary>マーカ―要素</summary>
		private ExportResult? ExportMarker(Element element) {
			var marker = element as Marker2DElement;
			if (marker == null) return null; //[禁]記録対象オブジェクトでないのでここから抜ける
			var color = ResolveColorIndex(marker.PenColor, null);
			if (color == 0xFFFF) return (ExportResult)0; //[禁]記録するものがないのでここから抜ける
			// The size comes from the model; Width stores the size and Height the angle as floats,
			// while Target holds the color index.
			var size = marker.GetSize(this.Model, null);
			var kind = ToMarkerKind(marker.MarkerType);
			var record = new LinkRecord();
			record.Origin = ToArenaPoint(marker.Point);
			record.Width = ToFloat(size);
			record.Height = ToFloat(marker.Angle);
			record.Target = color;
			record.Kind = kind;
			Write(writer, record);
			return (ExportResult)17;
		}

		///<summary>記録可能なら特殊記述ターミナル記録列挙子</summary>
		private static TerminalFlags ToTerminalFlags(TerminalType terminalType, int shift) {
			// Each listed value sets one flag or a fixed combination; unlisted values, including
			// 0, leave None.
			TerminalFlags flags = TerminalFlags.None;
			switch (terminalType) {
				case (TerminalType)1: flags |= TerminalFlags.Visible; break;
				case (TerminalType)2: flags |= TerminalFlags.Locked; break;
				case (TerminalType)3: flags |= TerminalFlags.Solid; break;
				case (TerminalType)4: flags |= TerminalFlags.Selected; break;
				case (TerminalType)5: flags |= TerminalFlags.Bold; break;
				case (TerminalType)6: flags |= TerminalFlags.Italic; break;
				case (TerminalType)7: flags |= TerminalFlags.Underline; break;
				case (TerminalType)8: flags |= TerminalFlags.Hidden; break;
				case (TerminalType)9: flags |= TerminalFlags.Shadow; break;
				case (TerminalType)10: flags |= TerminalFlags.Glow; break;
				case (TerminalType)11: flags |= TerminalFlags.Mesh; break;
				case (TerminalType)12: flags |= TerminalFlags.Frame; break;
				case (TerminalType)13:
					flags |= TerminalFlags.Visible | TerminalFlags.Selected | TerminalFlags.Hidden;
					break;
				case (TerminalType)14:
					flags |= TerminalFlags.Locked | TerminalFlags.Selected | TerminalFlags.Hidden;
					break;
				case (TerminalType)15:
					flags |= TerminalFlags.Visible | TerminalFlags.Locked | TerminalFlags.Selected | TerminalFlags.Hidden;
					break;
				case (TerminalType)16: flags |= TerminalFlags.Printable; break;
				case (TerminalType)17:
					flags |= TerminalFlags.Visible | TerminalFlags.Printable;
					break;
				case (TerminalType)18:
					flags |= TerminalFlags.Locked | TerminalFlags.Printable;
					break;
				case (TerminalType)19:
					flags |= TerminalFlags.Visible | TerminalFlags.Locked | TerminalFlags.Printable;
					break;
				case (TerminalType)20:
					flags |= TerminalFlags.Selected | TerminalFlags.Printable;
					break;
			}
			// The flag bits are moved left by shift bits in unsigned arithmetic; with shift 0 they
			// are returned unchanged, and bits moved past the top of the 32-bit value are lost.
			return (TerminalFlags)((uint)flags << shift);
		}
	}
}
