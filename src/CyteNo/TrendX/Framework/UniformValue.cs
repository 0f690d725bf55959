namespace CyteNo.TrendX.Framework
{
	using System.Collections.Generic;

	/// <summary>
	/// 複数のオブジェクトから集めた値が、一つもない (None)、すべて等しい (Singular)、異なるものがある
	/// (Plural) のいずれであるかを表します。
	/// </summary>
	/// <typeparam name="T">値の型。</typeparam>
	public class UniformValue<T>
	{
		private readonly IEqualityComparer<T> comparer;
		private int count;
		private bool isPlural;
		private T value;

		/// <summary>既定の比較で値を比べる、値のないインスタンスを初期化します。</summary>
		public UniformValue()
			: this(null)
		{
		}

		/// <summary>指定した比較で値を比べる、値のないインスタンスを初期化します。</summary>
		public UniformValue(IEqualityComparer<T> comparer)
		{
			this.comparer = comparer ?? EqualityComparer<T>.Default;
		}

		/// <summary>値が一つも加えられていないかどうかを取得します。</summary>
		public bool IsNone
		{
			get { return this.count == 0; }
		}

		/// <summary>加えられた値がすべて等しいかどうかを取得します。</summary>
		public bool IsSingular
		{
			get { return this.count != 0 && !this.isPlural; }
		}

		/// <summary>加えられた値に異なるものがあるかどうかを取得します。</summary>
		public bool IsPlural
		{
			get { return this.isPlural; }
		}

		/// <summary>加えられた値の数を取得します。</summary>
		public int Count
		{
			get { return this.count; }
		}

		/// <summary>
		/// 値がすべて等しいときはその値を、そうでなければ型の既定値を取得します。
		/// </summary>
		public T SingularValue
		{
			get { return this.IsSingular ? this.value : default(T); }
		}

		/// <summary><see cref="SingularValue"/> と同じ値を取得します。</summary>
		public T Value
		{
			get { return this.SingularValue; }
		}

		/// <summary>値を加えます。</summary>
		public void Add(T item)
		{
			if (this.count == 0) {
				this.value = item;
			} else if (!this.isPlural && !this.comparer.Equals(this.value, item)) {
				this.isPlural = true;
			}
			this.count++;
		}

		/// <summary>値のない状態に戻します。</summary>
		public void Reset()
		{
			this.count = 0;
			this.isPlural = false;
			this.value = default(T);
		}
	}
}
