namespace CyteNo.TrendX.Framework
{
	using System;

	/// <summary>
	/// 複数のオブジェクトから集めた文字列がすべて等しいかどうかを表します。文字列は序数で比べます。
	/// </summary>
	public class UniformString : UniformValue<string>
	{
		/// <summary>値のないインスタンスを初期化します。</summary>
		public UniformString()
			: base(StringComparer.Ordinal)
		{
		}
	}
}
