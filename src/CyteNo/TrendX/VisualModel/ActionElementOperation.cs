namespace CyteNo.TrendX.VisualModel
{
	using System;

	/// <summary>
	/// 要素ごとに動作を呼ぶ操作です。要素の型によらず、<see cref="Element"/> がこの操作を受けて動作に自身を渡します。
	/// 動作は要素を受け付けたとき true を返します。
	/// </summary>
	public class ActionElementOperation : ElementOperation
	{
		private readonly Func<Element, ElementOperation, OperationElementModifier, bool> action;

		/// <summary>操作の性質と動作を指定して操作を初期化します。</summary>
		/// <param name="operatesEnying">要素の実体を扱う動作のとき true。</param>
		/// <param name="operatesDatum">要素のデータを書き換える動作のとき true (元に戻すための記録が取られます)。</param>
		/// <param name="operatesMarker">動作の後で要素の表示を更新するとき true。</param>
		/// <param name="action">要素、この操作と要素の修正を受け取る動作。</param>
		public ActionElementOperation(bool operatesEnying, bool operatesDatum, bool operatesMarker, Func<Element, ElementOperation, OperationElementModifier, bool> action)
			: base(operatesEnying, operatesDatum, operatesMarker)
		{
			if (action == null)
				throw new ArgumentNullException("action");
			this.action = action;
		}

		/// <summary>要素に動作を呼びます。</summary>
		/// <returns>動作が要素を受け付けたとき true。</returns>
		public bool Act(Element element, OperationElementModifier modifier)
		{
			return this.action(element, this, modifier);
		}
	}
}
