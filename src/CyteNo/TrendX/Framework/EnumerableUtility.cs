namespace CyteNo.TrendX.Framework
{
	using System.Collections.Generic;
	using System.Linq;

	/// <summary>
	/// 列挙に要素や列を継ぎ足す操作を提供します。どれも遅延して列挙します。
	/// </summary>
	public static class EnumerableUtility
	{
		/// <summary>列の最後に要素を一つ加えた列を返します。</summary>
		public static IEnumerable<T> Append<T>(IEnumerable<T> source, T item)
		{
			foreach (T element in source)
				yield return element;

			yield return item;
		}

		/// <summary>列の後ろに別の列を続けた列を返します。</summary>
		public static IEnumerable<T> Append<T>(IEnumerable<T> source, IEnumerable<T> items)
		{
			return source.Concat(items);
		}

		/// <summary>列の前に要素を一つ置いた列を返します。</summary>
		public static IEnumerable<T> Prepend<T>(IEnumerable<T> source, T item)
		{
			yield return item;

			foreach (T element in source)
				yield return element;
		}

		/// <summary>列が要素を一つも持たないかどうかを取得します。</summary>
		public static bool IsEmpty<T>(IEnumerable<T> source)
		{
			return !source.Any();
		}
	}
}
