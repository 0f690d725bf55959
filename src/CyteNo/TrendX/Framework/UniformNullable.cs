namespace CyteNo.TrendX.Framework
{
	/// <summary>
	/// 複数のオブジェクトから集めた、null を取りうる値が、一つもない、null でない値がすべて等しい、異なるもの
	/// がある、のいずれであるかと、null が加えられたかどうかを表します。
	/// </summary>
	/// <typeparam name="T">値の型。</typeparam>
	public class UniformNullable<T> where T : struct
	{
		private readonly UniformValue<T> values = new UniformValue<T>();
		private bool hasNull;

		/// <summary>null が加えられたかどうかを取得します。</summary>
		public bool HasNull
		{
			get { return this.hasNull; }
		}

		/// <summary>値が一つも (null も) 加えられていないかどうかを取得します。</summary>
		public bool IsNone
		{
			get { return !this.hasNull && this.values.IsNone; }
		}

		/// <summary>null でない値が加えられ、それらがすべて等しいかどうかを取得します。</summary>
		public bool IsSingular
		{
			get { return this.values.IsSingular; }
		}

		/// <summary>null でない値がすべて等しいときはその値を、そうでなければ null を取得します。</summary>
		public T? Value
		{
			get { return this.values.IsSingular ? this.values.Value : (T?)null; }
		}

		/// <summary>値を加えます。</summary>
		public void Add(T? value)
		{
			if (value.HasValue)
				this.values.Add(value.Value);
			else
				this.hasNull = true;
		}
	}
}
