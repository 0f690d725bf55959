namespace CyteNo.TrendX.VisualModel
{
	using System.Collections.Generic;

	/// <summary>
	/// 要素の形状 (点、線、曲線、面など) を、要素の座標のまま訪れた順に集める操作です。
	/// <see cref="SetGeometriesElementOperation"/> は同じ順で要素に形状を戻します。
	/// </summary>
	public class GetGeometriesElementOperation : ElementOperation
	{
		private readonly List<object> geometries = new List<object>();

		/// <summary>操作を初期化します。</summary>
		public GetGeometriesElementOperation()
			: base(true, false, false)
		{
		}

		/// <summary>集めた形状を取得します。</summary>
		public List<object> Geometries
		{
			get { return this.geometries; }
		}
	}
}
