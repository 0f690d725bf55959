namespace CyteNo.TrendX.Math.Geometry
{
	using System.Collections.Generic;

	/// <summary>
	/// クリッピングの結果を表現します。
	/// </summary>
	public sealed class ClipResult<T>
	{
		/// <summary>
		/// The list is created once and never replaced, so Remains is never null and callers add to
		/// it in place.
		/// </summary>
		private readonly List<T> remains = new List<T>();

		/// <summary>
		/// クリッピング対象の始点側が残るかどうかを取得または設定します。
		/// </summary>
		public bool StartRemains { get; set; }

		/// <summary>
		/// クリッピング対象の終点側が残るかどうかを取得または設定します。
		/// </summary>
		public bool EndRemains { get; set; }

		/// <summary>
		/// クリッピング対象の全体が残るかどうかを取得または設定します。
		/// </summary>
		public bool AllRemains { get; set; }

		/// <summary>
		/// クリッピングされずに残った対象を取得します。
		/// </summary>
		public List<T> Remains
		{
			get { return remains; }
		}
	}
}
