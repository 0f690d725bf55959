namespace CyteNo.TrendX.VisualModel
{
	using System;
	using System.Collections.Generic;
	using System.Xml;
	using CyteNo.TrendX.Data.UndoManager;
	using CyteNo.TrendX.Math.Geometry3D;

	/// <summary>
	/// モデルの区画 (セクション) を表します。要素の二次元の座標はセクションの座標で表され、セクションの座標系が
	/// それをワールドに置きます。モデルの <see cref="SectionMap"/> が番号ごとに持ちます。
	/// </summary>
	public sealed class Section : MapItemBase<Section>, ISimpleUndoItem
	{
		private CoordinateSystem3D coordinateSystem = CoordinateSystem3D.Identity;
		private Sheet sheet = new Sheet();
		private EventHandler coordinateSystemChanged;

		/// <summary>セクションの座標系 (セクションからワールドへ) が変わったときに発生します。</summary>
		public event EventHandler CoordinateSystemChanged
		{
			add { this.coordinateSystemChanged += value; }
			remove { this.coordinateSystemChanged -= value; }
		}

		/// <summary>セクションの属するマップを取得します。マップに属さないときは null。</summary>
		public SectionMap Map
		{
			get { return this.Collection as SectionMap; }
		}

		/// <summary>セクションの属するモデルを取得します。モデルに属さないときは null。</summary>
		public Model Model
		{
			get { return this.Map != null ? this.Map.Model : null; }
		}

		/// <summary>マップでのセクションの番号を取得します。</summary>
		/// <exception cref="InvalidOperationException">セクションがマップに属さないとき。</exception>
		public uint Key
		{
			get
			{
				SectionMap map = this.Map;
				if (map != null) {
					foreach (var pair in map) {
						if (pair.Value == this)
							return pair.Key;
					}
				}
				throw new InvalidOperationException("The section belongs to no section map.");
			}
		}

		/// <summary>セクションの座標系 (セクションからワールドへ) を取得または設定します。</summary>
		public CoordinateSystem3D CoordinateSystem
		{
			get { return this.coordinateSystem; }
			set
			{
				if (this.coordinateSystem.Origin == value.Origin && this.coordinateSystem.Scaling == value.Scaling)
					return;
				this.BeginChange(isMajor: true);
				try {
					this.coordinateSystem = value;
				} finally {
					this.EndChange();
				}
				EventHandler handler = this.coordinateSystemChanged;
				if (handler != null)
					handler(this, EventArgs.Empty);
			}
		}

		/// <summary>セクションの図面を印刷する用紙を取得または設定します。</summary>
		public Sheet Sheet
		{
			get { return this.sheet; }
			set
			{
				if (value == null)
					throw new ArgumentNullException("value");
				if (this.sheet == value)
					return;
				this.BeginChange(isMajor: true);
				try {
					this.sheet = value;
				} finally {
					this.EndChange();
				}
			}
		}

		/// <summary>
		/// モデルの本体のブロックに、選択されていて編集できない要素があるかどうかを返します。
		/// </summary>
		public bool HasUneditableSelections()
		{
			Model model = this.Model;
			return model != null && model.HasUneditableSelections();
		}

		internal void Store(XmlElement element)
		{
			if (this.coordinateSystem.Origin != CoordinateSystem3D.Identity.Origin || this.coordinateSystem.Scaling != CoordinateSystem3D.Identity.Scaling)
				element.SetAttribute("coordinateSystem", this.coordinateSystem.ToString());
			this.sheet.Store(element);
		}

		internal void Load(XmlElement element)
		{
			CoordinateSystem3D system;
			this.coordinateSystem = CoordinateSystem3D.TryParse(element.GetAttribute("coordinateSystem"), out system) ? system : CoordinateSystem3D.Identity;
			this.sheet = new Sheet();
			this.sheet.Load(element);
		}

		bool ISimpleUndoItem.Backup(object id, bool reserved, List<object> data)
		{
			if (id != null)
				return false;
			data.Add(this.coordinateSystem);
			data.Add(this.sheet);
			return true;
		}

		bool ISimpleUndoItem.Restore(object id, bool reserved, object[] data, ref int index)
		{
			if (id != null)
				return false;
			this.CoordinateSystem = (CoordinateSystem3D)data[index++];
			this.Sheet = (Sheet)data[index++];
			return true;
		}
	}
}
