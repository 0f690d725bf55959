namespace CyteNo.TrendX.VisualModel
{
	using System.Collections.Generic;
	using System.Globalization;
	using System.Xml;
	using CyteNo.TrendX.Data.UndoManager;

	/// <summary>
	/// ペンの色の番号が表す色です。モデルの <see cref="PenColorMap"/> が番号ごとに持ちます。
	/// </summary>
	public sealed class PenColorItem : MapItemBase<PenColorItem>, ISimpleUndoItem
	{
		private uint color = PenColorMap.DefaultColor;

		/// <summary>色 (ARGB) を取得または設定します。既定は黒です。</summary>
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

		/// <summary>色を WPF の色で取得します。</summary>
		public System.Windows.Media.Color DeviceColor
		{
			get { return CyteNo.TrendX.Framework.ColorType.ArgbToColor(this.color); }
		}

		/// <summary>マップに属さない複製を作ります。</summary>
		public PenColorItem Clone()
		{
			return new PenColorItem { color = this.color };
		}

		internal void Store(XmlElement element)
		{
			element.SetAttribute("color", this.color.ToString(CultureInfo.InvariantCulture));
		}

		internal void Load(XmlElement element)
		{
			uint value;
			this.color = uint.TryParse(element.GetAttribute("color"), NumberStyles.None, CultureInfo.InvariantCulture, out value) ? value : PenColorMap.DefaultColor;
		}

		bool ISimpleUndoItem.Backup(object id, bool reserved, List<object> data)
		{
			if (id != null)
				return false;
			data.Add(this.color);
			return true;
		}

		bool ISimpleUndoItem.Restore(object id, bool reserved, object[] data, ref int index)
		{
			if (id != null)
				return false;
			this.Color = (uint)data[index++];
			return true;
		}
	}
}
