namespace CyteNo.TrendX.VisualModel.FileConverters.ArenaX2D
{
	/// <summary>
	/// An item and the index it takes in a table of the exporter (an element id, an image key or an image's
	/// slot), for building the table's map with <c>ToDictionary</c>.
	/// </summary>
	internal sealed class IndexedItem<TItem, TIndex>
	{
		private readonly TItem item;
		private readonly TIndex index;

		public IndexedItem(TItem item, TIndex index)
		{
			this.item = item;
			this.index = index;
		}

		public TItem Item
		{
			get { return this.item; }
		}

		public TIndex Index
		{
			get { return this.index; }
		}
	}
}
