namespace CyteNo.TrendX.VisualModel
{
	using System.Collections.Generic;
	using System.Globalization;
	using System.Xml;
	using CyteNo.TrendX.Data.UndoManager;
	using CyteNo.TrendX.Framework;

	/// <summary>
	/// ペンの太さの番号が表す太さ (印刷でのミリメートル) と、太さを見分ける表示の色です。モデルの
	/// <see cref="PenThicknessMap"/> が番号ごとに持ちます。
	/// </summary>
	public sealed class PenThicknessItem : MapItemBase<PenThicknessItem>, ISimpleUndoItem
	{
		private double thickness;
		private uint color = PenColorMap.DefaultColor;

		/// <summary>太さ (ミリメートル) を取得または設定します。0 は最も細い線です。</summary>
		public double Thickness
		{
			get { return this.thickness; }
			set
			{
				if (this.thickness == value)
					return;
				this.BeginChange(isMajor: true);
				try {
					this.thickness = value;
				} finally {
					this.EndChange();
				}
			}
		}

		/// <summary>太さを見分ける表示の色 (ARGB) を取得または設定します。既定は黒です。</summary>
		public uint Color
		{
			get { return this.color; }
			set
			{
				if (this.color == value)
					return;
				this.BeginChange(isMajor: true);
				try {
					this.color = value;
				} finally {
					this.EndChange();
				}
			}
		}

		/// <summary>太さを画面 (96 dpi) の画素で取得します。1 画素より細くはなりません。</summary>
		public double DeviceThickness
		{
			get { return PenThicknessMap.GetPreviewThickness(this.thickness); }
		}

		/// <summary>マップに属さない複製を作ります。</summary>
		public PenThicknessItem Clone()
		{
			return new PenThicknessItem { thickness = this.thickness, color = this.color };
		}

		internal void Store(XmlElement element)
		{
			element.SetAttribute("thickness", DoubleType.ToString(this.thickness));
			element.SetAttribute("color", this.color.ToString(CultureInfo.InvariantCulture));
		}

		internal void Load(XmlElement element)
		{
			double value = 0;
			uint color;
			this.thickness = DoubleType.TryParse(element.GetAttribute("thickness"), ref value) ? value : 0;
			this.color = uint.TryParse(element.GetAttribute("color"), NumberStyles.None, CultureInfo.InvariantCulture, out color) ? color : PenColorMap.DefaultColor;
		}

		bool ISimpleUndoItem.Backup(object id, bool reserved, List<object> data)
		{
			if (id != null)
				return false;
			data.Add(this.thickness);
			data.Add(this.color);
			return true;
		}

		bool ISimpleUndoItem.Restore(object id, bool reserved, object[] data, ref int index)
		{
			if (id != null)
				return false;
			this.Thickness = (double)data[index++];
			this.Color = (uint)data[index++];
			return true;
		}
	}
}
