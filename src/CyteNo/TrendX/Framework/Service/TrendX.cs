namespace CyteNo.TrendX.Framework.Service
{
	/// <summary>
	/// 027 (PlanMap) が文書に書く名前です。PlanMap はこの名前空間を取り込み、<c>TrendX.PlanItem</c> で引きます。
	/// </summary>
	internal static class TrendX
	{
		/// <summary>計画の項目の XML 要素の名前です。</summary>
		internal const string PlanItem = "plan";
	}
}
