namespace CyteNo.TrendX.VisualModel
{
	using System;
	using System.Collections.Generic;
	using System.Globalization;
	using System.Xml;
	using CyteNo.TrendX.Data.UndoManager;
	using CyteNo.TrendX.Math.Geometry2D;

	/// <summary>
	/// 図形 (二次元の要素をまとめる座標系) の設定です。モデルの <see cref="FigureMap"/> が番号ごとに持ち、
	/// 図形の要素 (<see cref="IFigureElement"/>) が番号で参照します。
	/// </summary>
	public sealed class FigureItem : MapItemBase<FigureItem>, ISimpleUndoItem
	{
		/// <summary>図形に属さない要素のまとまり (根の図形) の名前です。</summary>
		public static readonly string RootName = "Root";

		private string name;
		private bool isVisible = true;
		private uint sectionKey;
		private CoordinateSystem2D coordinateSystem = CoordinateSystem2D.Identity;
		private FigureCoordinateSystemType coordinateSystemType;

		/// <summary>図形の名前を取得または設定します。</summary>
		public string Name
		{
			get { return this.name; }
			set
			{
				if (this.name == value)
					return;
				this.BeginChange();
				try {
					this.name = value;
				} finally {
					this.EndChange();
				}
			}
		}

		/// <summary>図形の要素を表示するかどうかを取得または設定します。</summary>
		public bool IsVisible
		{
			get { return this.isVisible; }
			set
			{
				if (this.isVisible == value)
					return;
				this.BeginChange(isMajor: true);
				try {
					this.isVisible = value;
				} finally {
					this.EndChange();
				}
			}
		}

		/// <summary>図形の属するセクションの番号を取得または設定します。</summary>
		public uint SectionKey
		{
			get { return this.sectionKey; }
			set
			{
				if (this.sectionKey == value)
					return;
				this.BeginChange();
				try {
					this.sectionKey = value;
				} finally {
					this.EndChange();
				}
			}
		}

		/// <summary>図形の座標系 (図形からセクションへ) を取得または設定します。</summary>
		public CoordinateSystem2D CoordinateSystem
		{
			get { return this.coordinateSystem; }
			set
			{
				if (this.coordinateSystem.Origin == value.Origin && this.coordinateSystem.Angle == value.Angle && this.coordinateSystem.Scaling == value.Scaling)
					return;
				this.BeginChange(isMajor: true);
				try {
					this.coordinateSystem = value;
				} finally {
					this.EndChange();
				}
			}
		}

		/// <summary>座標系の数値を表す座標を取得または設定します。</summary>
		public FigureCoordinateSystemType CoordinateSystemType
		{
			get { return this.coordinateSystemType; }
			set
			{
				if (this.coordinateSystemType == value)
					return;
				this.BeginChange();
				try {
					this.coordinateSystemType = value;
				} finally {
					this.EndChange();
				}
			}
		}

		internal void Store(XmlElement element)
		{
			if (!string.IsNullOrEmpty(this.name))
				element.SetAttribute("name", this.name);
			if (!this.isVisible)
				element.SetAttribute("visible", "false");
			if (this.sectionKey != 0)
				element.SetAttribute("section", this.sectionKey.ToString(CultureInfo.InvariantCulture));
			if (!this.coordinateSystem.IsIdentity)
				element.SetAttribute("coordinateSystem", this.coordinateSystem.ToString());
			if (this.coordinateSystemType != FigureCoordinateSystemType.Absolute)
				element.SetAttribute("coordinateSystemType", this.coordinateSystemType.ToString());
		}

		internal void Load(XmlElement element)
		{
			uint key;
			CoordinateSystem2D system;
			FigureCoordinateSystemType type;
			this.name = element.HasAttribute("name") ? element.GetAttribute("name") : null;
			this.isVisible = element.GetAttribute("visible") != "false";
			this.sectionKey = uint.TryParse(element.GetAttribute("section"), NumberStyles.None, CultureInfo.InvariantCulture, out key) ? key : 0;
			this.coordinateSystem = CoordinateSystem2D.TryParse(element.GetAttribute("coordinateSystem"), out system) ? system : CoordinateSystem2D.Identity;
			this.coordinateSystemType = Enum.TryParse(element.GetAttribute("coordinateSystemType"), out type) ? type : FigureCoordinateSystemType.Absolute;
		}

		bool ISimpleUndoItem.Backup(object id, bool reserved, List<object> data)
		{
			if (id != null)
				return false;
			data.Add(this.name);
			data.Add(this.isVisible);
			data.Add(this.sectionKey);
			data.Add(this.coordinateSystem);
			data.Add(this.coordinateSystemType);
			return true;
		}

		bool ISimpleUndoItem.Restore(object id, bool reserved, object[] data, ref int index)
		{
			if (id != null)
				return false;
			this.Name = (string)data[index++];
			this.IsVisible = (bool)data[index++];
			this.SectionKey = (uint)data[index++];
			this.CoordinateSystem = (CoordinateSystem2D)data[index++];
			this.CoordinateSystemType = (FigureCoordinateSystemType)data[index++];
			return true;
		}
	}
}
