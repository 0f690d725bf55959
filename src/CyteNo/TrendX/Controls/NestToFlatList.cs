namespace CyteNo.TrendX.Controls
{
	using System.Collections;

	/// <summary>
	/// Shows a list of items and nested lists as one flat sequence: each nested list (any
	/// enumerable but a string) stands in the sequence by its items, at any depth.
	/// </summary>
	public sealed class NestToFlatList : IEnumerable
	{
		private readonly ArrayList source = new ArrayList();

		/// <summary>
		/// Gets the nested list that this sequence flattens.
		/// </summary>
		public IList Source
		{
			get { return this.source; }
		}

		public IEnumerator GetEnumerator()
		{
			return Flatten(this.source).GetEnumerator();
		}

		private static IEnumerable Flatten(IEnumerable items)
		{
			foreach (object item in items)
			{
				var nested = item as IEnumerable;
				if (nested == null || item is string)
				{
					yield return item;
					continue;
				}
				foreach (object inner in Flatten(nested))
				{
					yield return inner;
				}
			}
		}
	}
}
