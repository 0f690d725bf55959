namespace CyteNo.TrendX.VisualModel
{
	using System.Collections.Generic;
	using CyteNo.TrendX.Collections.Extended;
	using CyteNo.TrendX.Data.UndoManager;

	/// <summary>
	/// レイヤーセット (<see cref="LayerSet"/>) に含まれる一つのレイヤーです。
	/// </summary>
	public sealed class LayerSetItem : ObservableObjectCollectionItem<LayerSetItem>, ISimpleUndoItem
	{
		private uint layer;

		/// <summary>レイヤー 0 の項目を初期化します。</summary>
		public LayerSetItem()
		{
		}

		/// <summary>指定したレイヤーの項目を初期化します。</summary>
		public LayerSetItem(uint layer)
		{
			this.layer = layer;
		}

		/// <summary>レイヤーの番号を取得または設定します。</summary>
		public uint Layer
		{
			get { return this.layer; }
			set
			{
				if (this.layer == value)
					return;
				this.BeginChange(null);
				try {
					this.layer = value;
				} finally {
					this.EndChange();
				}
			}
		}

		bool ISimpleUndoItem.Backup(object id, bool reserved, List<object> data)
		{
			if (id != null)
				return false;
			data.Add(this.layer);
			return true;
		}

		bool ISimpleUndoItem.Restore(object id, bool reserved, object[] data, ref int index)
		{
			if (id != null)
				return false;
			this.Layer = (uint)data[index++];
			return true;
		}
	}
}
