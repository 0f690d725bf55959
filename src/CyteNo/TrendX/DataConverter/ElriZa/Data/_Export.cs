using System;

namespace CyteNo.TrendX.DataConverter.ElriZa.Data
{
	/// <summary>
	/// Writes a drawing through the native writer: Open lays out the model's tables, each element
	/// goes through Module1.WriteElement, Close saves the drawing at the target path.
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
			global::NativeModule.AddEntry(this.drawing, type, (byte*)this.writer + 4, Module1.WriterBodySize, (byte*)this.writer + Module1.WriterHeaderOffset, 12, elm.ElementDepth);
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
