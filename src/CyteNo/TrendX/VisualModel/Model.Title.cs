namespace CyteNo.TrendX.VisualModel
{
	using System.Collections.Generic;
	using CyteNo.TrendX.Data.UndoManager;

	/// <summary>
	/// 図面の表題です。
	/// </summary>
	public partial class Model
	{
		private readonly TitleHolder titleHolder = new TitleHolder();

		/// <summary>
		/// 図面の表題を取得または設定します。表題のない図面では null。設定と表題の変更はモデルの元に戻す記録に残り、
		/// 表題は文書と一緒に保存されます。
		/// </summary>
		public ModelTitle Title
		{
			get { return this.titleHolder.Title; }
			set
			{
				if (this.titleHolder.Title == value)
					return;
				this.undoEngine.RecordItem(this.titleHolder, null);
				if (value != null)
					value.UndoEngine = this.undoEngine;
				this.titleHolder.Title = value;
			}
		}

		/// <summary>モデルが持つ表題です。表題を置き換えた記録のために、モデルの設定と分けて持ちます。</summary>
		private sealed class TitleHolder : ISimpleUndoItem
		{
			public ModelTitle Title;

			bool ISimpleUndoItem.Backup(object id, bool reserved, List<object> data)
			{
				data.Add(this.Title);
				return true;
			}

			bool ISimpleUndoItem.Restore(object id, bool reserved, object[] data, ref int index)
			{
				this.Title = (ModelTitle)data[index++];
				return true;
			}
		}
	}
}
