using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace CyteNo.TrendX.VisualModel.UI
{
	/// <summary>
	/// <see cref="CommandUI"/> の項目の並びを表します。
	/// </summary>
	public sealed class CommandUIItemCollection : Collection<ICommandUIItem>
	{
		/// <summary>項目の並びを指定した位置に順に挿入します。<see langword="null"/> の並びは項目がないものとして扱います。</summary>
		/// <param name="index">挿入する位置。</param>
		/// <param name="items">挿入する項目の並び。</param>
		public void InsertRange(int index, IEnumerable<ICommandUIItem> items)
		{
			if (items == null)
				return;

			foreach (var item in items)
				this.Insert(index++, item);
		}
	}
}
