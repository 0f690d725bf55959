namespace CyteNo.TrendX.VisualModel
{
	using System;
	using System.Collections.Generic;
	using System.Globalization;
	using System.Xml;
	using CyteNo.TrendX.Data.UndoManager;

	/// <summary>
	/// レイヤーの設定を表します。モデルの <see cref="LayerMap"/> がレイヤー番号ごとに持ち、変更は元に戻す
	/// 記録に残ります。
	/// </summary>
	public sealed class LayerItem : MapItemBase<LayerItem>, ISimpleUndoItem
	{
		private string name;
		private uint color;
		private bool isVisible = true;
		private bool isSearchable = true;
		private bool isSnappable = true;
		private LayerPurpose purpose;
		private uint regularPenColor;
		private uint regularPenDashStyle;
		private uint regularPenThickness;
		private uint renderOrder;

		/// <summary>レイヤーの名前を取得または設定します。</summary>
		public string Name
		{
			get { return this.name; }
			set
			{
				if (EqualityComparer<string>.Default.Equals(this.name, value))
					return;
				this.BeginChange();
				try {
					this.name = value;
				} finally {
					this.EndChange();
				}
			}
		}

		/// <summary>レイヤーの色 (ARGB)を取得または設定します。</summary>
		public uint Color
		{
			get { return this.color; }
			set
			{
				if (EqualityComparer<uint>.Default.Equals(this.color, value))
					return;
				this.BeginChange();
				try {
					this.color = value;
				} finally {
					this.EndChange();
				}
			}
		}

		/// <summary>レイヤーの要素を表示するかどうかを取得または設定します。</summary>
		public bool IsVisible
		{
			get { return this.isVisible; }
			set
			{
				if (EqualityComparer<bool>.Default.Equals(this.isVisible, value))
					return;
				this.BeginChange();
				try {
					this.isVisible = value;
				} finally {
					this.EndChange();
				}
			}
		}

		/// <summary>レイヤーの要素を検索 (選択、編集) できるかどうかを取得または設定します。</summary>
		public bool IsSearchable
		{
			get { return this.isSearchable; }
			set
			{
				if (EqualityComparer<bool>.Default.Equals(this.isSearchable, value))
					return;
				this.BeginChange();
				try {
					this.isSearchable = value;
				} finally {
					this.EndChange();
				}
			}
		}

		/// <summary>レイヤーの要素にスナップできるかどうかを取得または設定します。</summary>
		public bool IsSnappable
		{
			get { return this.isSnappable; }
			set
			{
				if (EqualityComparer<bool>.Default.Equals(this.isSnappable, value))
					return;
				this.BeginChange();
				try {
					this.isSnappable = value;
				} finally {
					this.EndChange();
				}
			}
		}

		/// <summary>レイヤーの用途を取得または設定します。</summary>
		public LayerPurpose Purpose
		{
			get { return this.purpose; }
			set
			{
				if (EqualityComparer<LayerPurpose>.Default.Equals(this.purpose, value))
					return;
				this.BeginChange();
				try {
					this.purpose = value;
				} finally {
					this.EndChange();
				}
			}
		}

		/// <summary>レイヤーのペンで描くときのペンの色の番号を取得または設定します。</summary>
		public uint RegularPenColor
		{
			get { return this.regularPenColor; }
			set
			{
				if (EqualityComparer<uint>.Default.Equals(this.regularPenColor, value))
					return;
				this.BeginChange();
				try {
					this.regularPenColor = value;
				} finally {
					this.EndChange();
				}
			}
		}

		/// <summary>レイヤーのペンで描くときのペンの線種の番号を取得または設定します。</summary>
		public uint RegularPenDashStyle
		{
			get { return this.regularPenDashStyle; }
			set
			{
				if (EqualityComparer<uint>.Default.Equals(this.regularPenDashStyle, value))
					return;
				this.BeginChange();
				try {
					this.regularPenDashStyle = value;
				} finally {
					this.EndChange();
				}
			}
		}

		/// <summary>レイヤーのペンで描くときのペンの太さの番号を取得または設定します。</summary>
		public uint RegularPenThickness
		{
			get { return this.regularPenThickness; }
			set
			{
				if (EqualityComparer<uint>.Default.Equals(this.regularPenThickness, value))
					return;
				this.BeginChange();
				try {
					this.regularPenThickness = value;
				} finally {
					this.EndChange();
				}
			}
		}

		/// <summary>レイヤーを描く順を取得または設定します。</summary>
		public uint RenderOrder
		{
			get { return this.renderOrder; }
			set
			{
				if (EqualityComparer<uint>.Default.Equals(this.renderOrder, value))
					return;
				this.BeginChange();
				try {
					this.renderOrder = value;
				} finally {
					this.EndChange();
				}
			}
		}

		/// <summary>レイヤーを XML 要素の属性に保存します。既定の値は書きません。</summary>
		internal void Store(XmlElement element)
		{
			if (!string.IsNullOrEmpty(this.name))
				element.SetAttribute("name", this.name);
			if (this.color != 0)
				element.SetAttribute("color", this.color.ToString(CultureInfo.InvariantCulture));
			if (!this.isVisible)
				element.SetAttribute("visible", "false");
			if (!this.isSearchable)
				element.SetAttribute("searchable", "false");
			if (!this.isSnappable)
				element.SetAttribute("snappable", "false");
			if (this.purpose != default(LayerPurpose))
				element.SetAttribute("purpose", this.purpose.ToString());
			if (this.regularPenColor != 0)
				element.SetAttribute("penColor", this.regularPenColor.ToString(CultureInfo.InvariantCulture));
			if (this.regularPenDashStyle != 0)
				element.SetAttribute("penDashStyle", this.regularPenDashStyle.ToString(CultureInfo.InvariantCulture));
			if (this.regularPenThickness != 0)
				element.SetAttribute("penThickness", this.regularPenThickness.ToString(CultureInfo.InvariantCulture));
			if (this.renderOrder != 0)
				element.SetAttribute("renderOrder", this.renderOrder.ToString(CultureInfo.InvariantCulture));
		}

		/// <summary>レイヤーを XML 要素から読み込みます。属性のない値は既定の値になります。</summary>
		internal void Load(DocumentLoader loader, XmlElement element)
		{
			this.name = null;
			this.color = this.regularPenColor = this.regularPenDashStyle = this.regularPenThickness = this.renderOrder = 0;
			this.isVisible = this.isSearchable = this.isSnappable = true;
			this.purpose = default(LayerPurpose);
			object nameName = loader.GetAtomizedName("name");
			object colorName = loader.GetAtomizedName("color");
			object visibleName = loader.GetAtomizedName("visible");
			object searchableName = loader.GetAtomizedName("searchable");
			object snappableName = loader.GetAtomizedName("snappable");
			object purposeName = loader.GetAtomizedName("purpose");
			object penColorName = loader.GetAtomizedName("penColor");
			object penDashStyleName = loader.GetAtomizedName("penDashStyle");
			object penThicknessName = loader.GetAtomizedName("penThickness");
			object renderOrderName = loader.GetAtomizedName("renderOrder");
			foreach (XmlAttribute attribute in element.Attributes) {
				object name = attribute.Name;
				string value = attribute.Value;
				uint number;
				bool flag;
				LayerPurpose purpose;
				if (object.ReferenceEquals(name, nameName))
					this.name = value;
				else if (object.ReferenceEquals(name, purposeName) && Enum.TryParse(value, out purpose))
					this.purpose = purpose;
				else if (bool.TryParse(value, out flag)) {
					if (object.ReferenceEquals(name, visibleName))
						this.isVisible = flag;
					else if (object.ReferenceEquals(name, searchableName))
						this.isSearchable = flag;
					else if (object.ReferenceEquals(name, snappableName))
						this.isSnappable = flag;
				} else if (uint.TryParse(value, NumberStyles.None, CultureInfo.InvariantCulture, out number)) {
					if (object.ReferenceEquals(name, colorName))
						this.color = number;
					else if (object.ReferenceEquals(name, penColorName))
						this.regularPenColor = number;
					else if (object.ReferenceEquals(name, penDashStyleName))
						this.regularPenDashStyle = number;
					else if (object.ReferenceEquals(name, penThicknessName))
						this.regularPenThickness = number;
					else if (object.ReferenceEquals(name, renderOrderName))
						this.renderOrder = number;
				}
			}
		}

		/// <summary>マップに属さない複製を作ります。</summary>
		public LayerItem Clone()
		{
			return new LayerItem {
				name = this.name, color = this.color, isVisible = this.isVisible, isSearchable = this.isSearchable,
				isSnappable = this.isSnappable, purpose = this.purpose, regularPenColor = this.regularPenColor,
				regularPenDashStyle = this.regularPenDashStyle, regularPenThickness = this.regularPenThickness,
				renderOrder = this.renderOrder,
			};
		}

		bool ISimpleUndoItem.Backup(object id, bool reserved, List<object> data)
		{
			if (id != null)
				return false;
			data.Add(this.name);
			data.Add(this.color);
			data.Add(this.isVisible);
			data.Add(this.isSearchable);
			data.Add(this.isSnappable);
			data.Add(this.purpose);
			data.Add(this.regularPenColor);
			data.Add(this.regularPenDashStyle);
			data.Add(this.regularPenThickness);
			data.Add(this.renderOrder);
			return true;
		}

		bool ISimpleUndoItem.Restore(object id, bool reserved, object[] data, ref int index)
		{
			if (id != null)
				return false;
			this.Name = (string)data[index++];
			this.Color = (uint)data[index++];
			this.IsVisible = (bool)data[index++];
			this.IsSearchable = (bool)data[index++];
			this.IsSnappable = (bool)data[index++];
			this.Purpose = (LayerPurpose)data[index++];
			this.RegularPenColor = (uint)data[index++];
			this.RegularPenDashStyle = (uint)data[index++];
			this.RegularPenThickness = (uint)data[index++];
			this.RenderOrder = (uint)data[index++];
			return true;
		}
	}
}
