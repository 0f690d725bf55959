namespace CyteNo.TrendX.VisualModel
{
	using System.Collections.ObjectModel;

	/// <summary>
	/// モデルを表示するビューです。加えたビューはモデルにつながり、取り除いたビューはモデルから離れます。
	/// </summary>
	public sealed class ViewCollection : Collection<View>
	{
		private readonly Model model;

		internal ViewCollection(Model model)
		{
			this.model = model;
		}

		protected override void InsertItem(int index, View item)
		{
			base.InsertItem(index, item);
			item.AttachModel(this.model);
		}

		protected override void SetItem(int index, View item)
		{
			View old = this[index];
			base.SetItem(index, item);
			old.DetachModel();
			item.AttachModel(this.model);
		}

		protected override void RemoveItem(int index)
		{
			View old = this[index];
			base.RemoveItem(index);
			old.DetachModel();
		}

		protected override void ClearItems()
		{
			var views = new View[this.Count];
			this.CopyTo(views, 0);
			base.ClearItems();
			foreach (View view in views)
				view.DetachModel();
		}
	}
}
