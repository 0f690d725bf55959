namespace CyteNo.TrendX.VisualModel
{
	public partial class ElementIterator
	{
		/// <summary>
		/// 現在の位置から条件に合う要素を順に調べ、最初に当たった要素で止まります。
		/// </summary>
		/// <returns>当たった要素があれば true で、走査はその要素の位置になります。</returns>
		public bool HitTest(HitTestElementOperation operation)
		{
			while (this.SeekNext()) {
				operation.IsMatched = false;
				this.Operate(operation);
				if (operation.IsMatched)
					return true;
			}
			return false;
		}
	}
}
