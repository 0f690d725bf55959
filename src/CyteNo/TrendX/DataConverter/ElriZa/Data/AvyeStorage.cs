/*
 * Owns two native pointers and four managed lists of layers, line types, pen widths and pen
 * colors, and returns each list and pointer unchanged through getters. The lists feed the import
 * enumerators that turn table entries into converter objects.
 */
using System;
using System.Collections.Generic;
using CyteNo.TrendX.DataConverter.ElriZa;

namespace CyteNo.TrendX.DataConverter.ElriZa.Data
{
	/// <summary>
	/// データストレージクラス
	/// </summary>
	public sealed partial class AvyeStorage : IDisposable
	{
		private unsafe global::AvyeData* data;
		private unsafe global::AvySupplement* supplement;

		private List<AvyeLayer> layers;
		private List<AvyeLineType> linetypes;
		private List<AvyePenWidthInfo> penWidths;
		private List<AvyePenColorInfo> penColors;

		public List<AvyeLayer> Layers { get { return layers; } }
		public List<AvyeLineType> Linetypes { get { return linetypes; } }
		public List<AvyePenWidthInfo> PenWidths { get { return penWidths; } }
		public List<AvyePenColorInfo> PenColors { get { return penColors; } }

		public unsafe global::AvyeData* Data()
		{
			return data;
		}

		public unsafe global::AvySupplement* Supplement()
		{
			return supplement;
		}

		/// <summary>
		/// Only the disposing path does work; a call with false leaves both pointers and all lists
		/// untouched here.
		/// </summary>
		protected void Dispose(bool disposing)
		{
			if (disposing)
			{
				ReleaseResources();
			}
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}
	}
}
