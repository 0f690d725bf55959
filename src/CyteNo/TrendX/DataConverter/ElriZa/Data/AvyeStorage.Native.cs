using System.Collections.Generic;
using System.Linq;

namespace CyteNo.TrendX.DataConverter.ElriZa.Data
{
	/// <summary>
	/// The tables of the native drawing. Records: layer (16 bytes) name +0, colour +4, flags +8 (1
	/// visible, 2 frozen, 4 touchable, 8 used); line type (88) name +0, segment count +4, flags +8,
	/// length +16, segments +24; pen width (16) width +0, flags +8; pen colour (8) colour +0, flags +4.
	/// </summary>
	public sealed partial class AvyeStorage
	{
		private const int LayerRecord = 16, LinetypeRecord = 88, PenWidthRecord = 16, PenColorRecord = 8;

		private unsafe AvyeStorage(global::AvyeData* data)
		{
			this.data = data;
			supplement = (global::AvySupplement*)data->Supplement;
			layers = new List<AvyeLayer>();
			linetypes = new List<AvyeLineType>();
			penWidths = new List<AvyePenWidthInfo>();
			penColors = new List<AvyePenColorInfo>();
			for (int i = 0; i < data->LayerCount; i++)
			{
				byte* record = (byte*)data->Layers + i * LayerRecord;
				int flags = *(int*)(record + 8);
				layers.Add(new AvyeLayer
				{
					Name = Module1.ReadString(*(int*)record),
					Color = *(uint*)(record + 4),
					IsVisible = (flags & 1) != 0,
					IsFrozen = (flags & 2) != 0,
					IsTouchable = (flags & 4) != 0,
					IsCoverage = (flags & NativeMetaObject.CoverageFlag) != 0,
				});
			}
			for (int i = 0; i < data->LinetypeCount; i++)
			{
				byte* record = (byte*)data->Linetypes + i * LinetypeRecord;
				var linetype = new AvyeLineType();
				linetype.Name = Module1.ReadString(*(int*)record);
				linetype.Number = *(int*)(record + 4);
				linetype.IsCoverage = (*(int*)(record + 8) & NativeMetaObject.CoverageFlag) != 0;
				linetype.Length = *(double*)(record + 16);
				for (int j = 0; j < linetype.Segment.Length; j++)
					linetype.Segment[j] = ((double*)(record + 24))[j];
				linetypes.Add(linetype);
			}
			for (int i = 0; i < data->PenWidthCount; i++)
			{
				byte* record = (byte*)data->PenWidths + i * PenWidthRecord;
				penWidths.Add(new AvyePenWidthInfo { Width = *(double*)record, IsCoverage = (*(int*)(record + 8) & NativeMetaObject.CoverageFlag) != 0 });
			}
			for (int i = 0; i < data->PenColorCount; i++)
			{
				byte* record = (byte*)data->PenColors + i * PenColorRecord;
				penColors.Add(new AvyePenColorInfo { Color = *(uint*)record, IsCoverage = (*(int*)(record + 4) & NativeMetaObject.CoverageFlag) != 0 });
			}
		}

		/// <summary>
		/// The drawing at the path read through the native reader, or null when it can't be opened.
		/// </summary>
		internal static unsafe AvyeStorage Open(string path)
		{
			global::AvyeData* drawing = global::NativeModule.Open(path);
			return drawing == null ? null : new AvyeStorage(drawing);
		}

		/// <summary>
		/// Writes the tables of the model into a new drawing in key order, so that an entry's position
		/// is the number of smaller keys (what _Export writes in the element headers): every entry as
		/// used, layers visible when visible, frozen when not snappable, touchable when searchable; at
		/// most eight dash segments.
		/// </summary>
		internal static unsafe void WriteTables(global::AvyeData* drawing, dcModel model)
		{
			drawing->LayerCount = model.LayerMap.Count;
			byte* layer = (byte*)Module1.Allocate((uint)(model.LayerMap.Count * LayerRecord));
			drawing->Layers = (int)layer;
			foreach (dcLayerItem item in model.LayerMap.OrderBy(entry => entry.Key).Select(entry => entry.Value))
			{
				*(int*)layer = Module1.WriteString(item.Name);
				*(uint*)(layer + 4) = item.Color;
				*(int*)(layer + 8) = (item.IsVisible ? 1 : 0) | (item.IsSnappable ? 0 : 2) | (item.IsSearchable ? 4 : 0) | NativeMetaObject.CoverageFlag;
				layer += LayerRecord;
			}
			drawing->LinetypeCount = model.PenDashStyleMap.Count;
			byte* linetype = (byte*)Module1.Allocate((uint)(model.PenDashStyleMap.Count * LinetypeRecord));
			drawing->Linetypes = (int)linetype;
			foreach (dcPenDashStyleItem item in model.PenDashStyleMap.OrderBy(entry => entry.Key).Select(entry => entry.Value))
			{
				int number = item.DashStyle == null ? 0 : System.Math.Min(item.DashStyle.Length, 8);
				*(int*)(linetype + 4) = number;
				*(int*)(linetype + 8) = NativeMetaObject.CoverageFlag;
				*(double*)(linetype + 16) = item.DashStyleLength;
				for (int j = 0; j < number; j++)
					((double*)(linetype + 24))[j] = item.DashStyle[j];
				linetype += LinetypeRecord;
			}
			drawing->PenWidthCount = model.PenThicknessMap.Count;
			byte* penWidth = (byte*)Module1.Allocate((uint)(model.PenThicknessMap.Count * PenWidthRecord));
			drawing->PenWidths = (int)penWidth;
			foreach (dcPenThicknessItem item in model.PenThicknessMap.OrderBy(entry => entry.Key).Select(entry => entry.Value))
			{
				*(double*)penWidth = item.Thickness;
				*(int*)(penWidth + 8) = NativeMetaObject.CoverageFlag;
				penWidth += PenWidthRecord;
			}
			drawing->PenColorCount = model.PenColorMap.Count;
			byte* penColor = (byte*)Module1.Allocate((uint)(model.PenColorMap.Count * PenColorRecord));
			drawing->PenColors = (int)penColor;
			foreach (dcPenColorItem item in model.PenColorMap.OrderBy(entry => entry.Key).Select(entry => entry.Value))
			{
				*(uint*)penColor = item.Color;
				*(int*)(penColor + 4) = NativeMetaObject.CoverageFlag;
				penColor += PenColorRecord;
			}
		}

		/// <summary>
		/// Lets go of the drawing and the tables; the native memory stays with the reader.
		/// </summary>
		private unsafe void ReleaseResources()
		{
			data = null;
			supplement = null;
			if (linetypes != null)
				linetypes.ForEach(linetype => linetype.Dispose());
			layers = null;
			linetypes = null;
			penWidths = null;
			penColors = null;
		}
	}
}
