namespace CyteNo.TrendX.VisualModel
{
	using System.Collections.Generic;
	using System.Globalization;
	using System.Linq;
	using System.Xml;
	using CyteNo.TrendX.Data.UndoManager;
	using CyteNo.TrendX.Framework;

	/// <summary>
	/// ペンの線種の番号が表す点線の定義 (線と間の長さの並び) と、線種を見分ける表示の色です。モデルの
	/// <see cref="PenDashStyleMap"/> が番号ごとに持ちます。
	/// </summary>
	public sealed class PenDashStyleItem : MapItemBase<PenDashStyleItem>, ISimpleUndoItem
	{
		private double[] dashStyle;
		private uint color = PenColorMap.DefaultColor;

		/// <summary>線と間の長さ (ミリメートル) の並びを取得または設定します。null か空なら実線です。</summary>
		public double[] DashStyle
		{
			get { return this.dashStyle; }
			set
			{
				if (this.dashStyle == value)
					return;
				this.BeginChange(isMajor: true);
				try {
					this.dashStyle = value;
				} finally {
					this.EndChange();
				}
			}
		}

		/// <summary>線種を見分ける表示の色 (ARGB) を取得または設定します。既定は黒です。</summary>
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

		/// <summary>線と間の長さを画面 (96 dpi) の画素で取得します。実線なら null。</summary>
		public double[] DeviceDashStyle
		{
			get { return this.dashStyle != null ? this.dashStyle.Select(length => length * 96.0 / 25.4).ToArray() : null; }
		}

		/// <summary>一周期の長さを取得します。</summary>
		public double DashStyleLength
		{
			get { return GetDashStyleLength(this.dashStyle); }
		}

		/// <summary>
		/// 点線の一周期の長さを返します。並びの数が奇数なら、線と間が入れ替わって二回りで一周期です。
		/// </summary>
		public static double GetDashStyleLength(double[] dashStyle)
		{
			if (dashStyle == null)
				return 0;
			double length = dashStyle.Sum();
			return dashStyle.Length % 2 != 0 ? length * 2 : length;
		}

		/// <summary>マップに属さない複製を作ります。</summary>
		public PenDashStyleItem Clone()
		{
			return new PenDashStyleItem { dashStyle = this.dashStyle != null ? (double[])this.dashStyle.Clone() : null, color = this.color };
		}

		internal void Store(XmlElement element)
		{
			if (this.dashStyle != null)
				element.SetAttribute("dashStyle", DoubleCollectionType.ToString(this.dashStyle));
			element.SetAttribute("color", this.color.ToString(CultureInfo.InvariantCulture));
		}

		internal void Load(XmlElement element)
		{
			double[] values = null;
			uint color;
			this.dashStyle = element.HasAttribute("dashStyle") && DoubleCollectionType.TryParse(element.GetAttribute("dashStyle"), ref values) ? values : null;
			this.color = uint.TryParse(element.GetAttribute("color"), NumberStyles.None, CultureInfo.InvariantCulture, out color) ? color : PenColorMap.DefaultColor;
		}

		bool ISimpleUndoItem.Backup(object id, bool reserved, List<object> data)
		{
			if (id != null)
				return false;
			data.Add(this.dashStyle);
			data.Add(this.color);
			return true;
		}

		bool ISimpleUndoItem.Restore(object id, bool reserved, object[] data, ref int index)
		{
			if (id != null)
				return false;
			this.DashStyle = (double[])data[index++];
			this.Color = (uint)data[index++];
			return true;
		}
	}
}
