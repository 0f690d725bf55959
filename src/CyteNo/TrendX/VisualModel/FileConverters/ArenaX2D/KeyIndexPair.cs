namespace CyteNo.TrendX.VisualModel.FileConverters.ArenaX2D
{
	/// <summary>
	/// A key of the model (a layer's or a symbol's) and the index of its record in the exported file.
	/// </summary>
	internal sealed class KeyIndexPair<TKey, TIndex>
	{
		/// <summary>The key.</summary>
		public readonly TKey b_;

		/// <summary>The index.</summary>
		public readonly TIndex c_;

		public KeyIndexPair(TKey key, TIndex index)
		{
			this.b_ = key;
			this.c_ = index;
		}
	}
}
