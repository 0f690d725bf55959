namespace CyteNo.TrendX.VisualModel
{
	using System.Collections.Generic;
	using System.Linq;
	using CyteNo.TrendX.Collections.Extended;
	using CyteNo.TrendX.Data.UndoManager;

	/// <summary>
	/// 名前の付いたレイヤーの組です。利用者は組ごとにレイヤーを表示し、書き出します。名前とレイヤーの変更は
	/// モデルの元に戻す記録に残ります。
	/// </summary>
	public sealed class LayerSet : ObservableObjectCollectionItem<LayerSet>, ISimpleUndoItem, ISimpleUndoItemNode
	{
		private const string ItemsId = "items";
		private readonly UndoableObjectList<LayerSetItem> items = new UndoableObjectList<LayerSetItem>();
		private string name;

		/// <summary>名前のないレイヤーセットを初期化します。</summary>
		public LayerSet()
		{
		}

		/// <summary>名前を指定してレイヤーセットを初期化します。</summary>
		public LayerSet(string name)
		{
			this.name = name;
		}

		/// <summary>名前を取得または設定します。</summary>
		public string Name
		{
			get { return this.name; }
			set
			{
				if (this.name == value)
					return;
				this.BeginChange(null);
				try {
					this.name = value;
				} finally {
					this.EndChange();
				}
			}
		}

		/// <summary>組のレイヤーを取得します。</summary>
		public UndoableObjectList<LayerSetItem> Items
		{
			get { return this.items; }
		}

		/// <summary>項目の変更を、モデルの元に戻す記録に残すようにします (レイヤーセットが一覧に入るときに呼ばれます)。</summary>
		internal void SetupUndo(SimpleUndoEngine undoEngine)
		{
			this.items.SetupUndo(null, null);
			if (undoEngine != null)
				this.items.SetupUndo(undoEngine, this);
		}

		ISimpleUndoItemNode ISimpleUndoItemNode.Parent
		{
			get { return this.Collection as ISimpleUndoItemNode; }
		}

		object ISimpleUndoItemNode.GetNodeId(object item)
		{
			if (!object.ReferenceEquals(item, this.items))
				throw new System.InvalidOperationException();
			return ItemsId;
		}

		object ISimpleUndoItemNode.GetItem(object nodeId)
		{
			return ItemsId.Equals(nodeId) ? this.items : null;
		}

		// 一覧から取り除かれて戻されるとき (reserved) は、レイヤーも記録し、戻します。
		bool ISimpleUndoItem.Backup(object id, bool reserved, List<object> data)
		{
			if (id != null)
				return false;
			data.Add(this.name);
			if (reserved)
				data.Add(this.items.Select(item => item.Layer).ToArray());
			return true;
		}

		bool ISimpleUndoItem.Restore(object id, bool reserved, object[] data, ref int index)
		{
			if (id != null)
				return false;
			this.Name = (string)data[index++];
			if (reserved) {
				this.items.Clear();
				foreach (uint layer in (uint[])data[index++])
					this.items.Add(new LayerSetItem(layer));
			}
			return true;
		}
	}
}
