namespace CyteNo.TrendX.VisualModel
{
	/// <summary>
	/// 形状の検索で探す範囲の基底クラスです。検索は空間を面 (<see cref="GeometryQueryPartition"/>) で分けながら、
	/// 範囲と要素の範囲 (<see cref="GeometryQueryBounds"/>) を比べます。
	/// </summary>
	public abstract class GeometryQueryRange
	{
		/// <summary>派生クラスで、要素の範囲が検索する範囲に収まらないかどうかを返します。</summary>
		/// <param name="bounds">要素の範囲。</param>
		/// <param name="value">範囲の内外を入れ替えて調べるとき true。</param>
		protected abstract bool CheckContains(GeometryQueryBounds bounds, bool value);

		/// <summary>派生クラスで、要素の範囲が検索する範囲と重ならないかどうかを返します。</summary>
		/// <param name="bounds">要素の範囲。</param>
		/// <param name="value">範囲の内外を入れ替えて調べるとき true。</param>
		protected abstract bool CheckIntersectsWith(GeometryQueryBounds bounds, bool value);

		/// <summary>派生クラスで、範囲を面の後ろと前に分けます。</summary>
		protected abstract void Section(GeometryQueryPartition partition, out GeometryQueryRange back, out GeometryQueryRange front);

		/// <summary>要素の範囲が検索する範囲とまったく重ならないかどうかを返します。</summary>
		internal bool IsApartFrom(GeometryQueryBounds bounds)
		{
			return this.CheckIntersectsWith(bounds, false);
		}

		/// <summary>要素の範囲が検索する範囲にすべて収まるかどうかを返します。</summary>
		internal bool Encloses(GeometryQueryBounds bounds)
		{
			return !this.CheckContains(bounds, false);
		}

		/// <summary>範囲を面の後ろと前に分けます。その側に範囲がなければ null です。</summary>
		internal void Split(GeometryQueryPartition partition, out GeometryQueryRange back, out GeometryQueryRange front)
		{
			this.Section(partition, out back, out front);
		}
	}
}
