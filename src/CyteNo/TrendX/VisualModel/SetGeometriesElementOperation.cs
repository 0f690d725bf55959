namespace CyteNo.TrendX.VisualModel
{
	using System.Collections.Generic;

	/// <summary>
	/// 要素に形状を戻す操作です。要素は訪れた順に <see cref="Geometries"/> の先頭から自身の形状の数だけ取り、
	/// 取ったものを取り除きます。形状が要素の種類で表せないとき、要素は代わりの要素を
	/// <see cref="ConvertedElement"/> に置き、走査 (<see cref="ElementIterator"/>) が要素をそれに置き換えます。
	/// </summary>
	public class SetGeometriesElementOperation : ElementOperation
	{
		private readonly List<object> geometries;

		/// <summary>戻す形状を指定して操作を初期化します。</summary>
		public SetGeometriesElementOperation(IEnumerable<object> geometries)
			: base(true, true, true)
		{
			if (geometries == null)
				throw new System.ArgumentNullException("geometries");
			this.geometries = new List<object>(geometries);
		}

		/// <summary>まだ要素に戻していない形状を取得します。</summary>
		public List<object> Geometries
		{
			get { return this.geometries; }
		}
	}
}
