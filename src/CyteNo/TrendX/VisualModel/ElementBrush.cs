namespace CyteNo.TrendX.VisualModel
{
	/// <summary>
	/// 素材が要素の塗りのために作るブラシを表します。
	/// </summary>
	/// <remarks>
	/// 同じ型のブラシは等しいものとして扱われ、派生クラスはそれぞれの値を比べて等しさを絞り込みます。
	/// </remarks>
	public abstract class ElementBrush
	{
		/// <summary>指定されたオブジェクトが同じ型のブラシかどうかを調べます。</summary>
		/// <param name="obj">比べるオブジェクト。</param>
		public override bool Equals(object obj)
		{
			return obj != null && obj.GetType() == this.GetType();
		}

		/// <summary>ブラシの型によるハッシュ値を返します。</summary>
		public override int GetHashCode()
		{
			return this.GetType().GetHashCode();
		}
	}
}
