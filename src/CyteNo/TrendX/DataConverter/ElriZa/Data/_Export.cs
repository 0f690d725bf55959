using System;
using System.Linq;

namespace CyteNo.TrendX.DataConverter.ElriZa.Data
{
	/// <summary>
	/// Writes a drawing through the native writer: Open lays out the model's tables, each element
	/// goes through Module1.WriteElement with its header's keys swapped for table positions, Close
	/// saves the drawing at the target path.
	/// </summary>
	internal sealed unsafe class _Export : ExportTools
	{
		private AvyeCommandBase command;

		private global::AvyeData* drawing;

		private bp* writer;

		public _Export(AvyeCommandBase command)
		{
			this.command = command;
		}

		bool ExportTools.Open()
		{
			this.drawing = global::NativeModule.Create();
			this.writer = (bp*)Module1.Allocate((uint)sizeof(bp));
			ConverterParameters parameters = this.command.Parameters;
			AvyeStorage.WriteTables(this.drawing, parameters.Model);
			global::AvySupplement* supplement = (global::AvySupplement*)this.drawing->Supplement;
			supplement->Scale = parameters.ConvertScale;
			double[] area = parameters.EffectiveArea2DRect;
			if (area != null && area.Length >= 4)
			{
				supplement->AreaX = area[0];
				supplement->AreaY = area[1];
				supplement->AreaWidth = area[2];
				supplement->AreaHeight = area[3];
			}
			return true;
		}

		/// <summary>
		/// Elements of a kind the drawing has no place for (and empty point lists) are left out.
		/// </summary>
		void ExportTools.AddElement(dcElement elm)
		{
			p* type = Module1.WriteElement(this.writer, elm);
			if (type == null)
			{
				return;
			}
			// The writers lay out the model's keys, and the import reads the header's layer, colour,
			// line type and width as positions in the tables: the header is laid out again with the
			// positions (the high bits of line type and width were kept in the extension at +7).
			byte* header = (byte*)this.writer + Module1.WriterHeaderOffset;
			uint extension = *(uint*)(header + 7);
			dcModel model = this.command.Parameters.Model;
			dcElementHeader positions = elm.Header;
			positions.Layer = Position(model.LayerMap, positions.Layer);
			Module1.WriteHeader(this.writer, positions, Position(model.PenColorMap, header[4]), Position(model.PenDashStyleMap, header[5] + (extension >> 16) * 64), Position(model.PenThicknessMap, header[6] + ((extension & 0xFFFF) >> 8) * 32));
			global::NativeModule.AddEntry(this.drawing, type, (byte*)this.writer + 4, Module1.WriterBodySize, header, 12, elm.ElementDepth);
		}

		/// <summary>
		/// The position of the key in the table that WriteTables lays out in key order; a key that
		/// the table doesn't hold stays as it is.
		/// </summary>
		private static uint Position<T>(dcMap<T> map, uint key) where T : class
		{
			return map.ContainsKey(key) ? (uint)map.Keys.Count(other => other < key) : key;
		}

		bool ExportTools.Close()
		{
			if (this.drawing == null)
			{
				return false;
			}
			global::NativeModule.Save(this.drawing, this.command.Parameters.TargetPath);
			this.drawing = null;
			return true;
		}

		public void Dispose()
		{
			this.drawing = null;
			this.writer = null;
			this.command = null;
		}
	}
}
