namespace CyteNo.TrendX.VisualModel
{
	using System.Collections.Generic;

	/// <summary>
	/// 質感 (<see cref="MaterialFeel"/>) を値で比べます。どちらも null か、すべての割合が等しければ等しい質感です。
	/// </summary>
	public sealed class ObviousMaterialFeelEqualityComparer : IEqualityComparer<MaterialFeel>
	{
		/// <summary>二つの質感が等しいかどうかを返します。</summary>
		public bool Equals(MaterialFeel x, MaterialFeel y)
		{
			if (object.ReferenceEquals(x, y))
				return true;
			if (x == null || y == null)
				return false;
			return x.AmbientRatio == y.AmbientRatio && x.DiffuseRatio == y.DiffuseRatio && x.EmissiveRatio == y.EmissiveRatio
				&& x.SpecularRatio == y.SpecularRatio && x.SpecularPower == y.SpecularPower && x.Reflective == y.Reflective;
		}

		/// <summary>質感の割合から求めたハッシュ値を返します。null では 0。</summary>
		public int GetHashCode(MaterialFeel obj)
		{
			if (obj == null)
				return 0;
			int hash = obj.AmbientRatio.GetHashCode();
			hash = hash * 31 + obj.DiffuseRatio.GetHashCode();
			hash = hash * 31 + obj.EmissiveRatio.GetHashCode();
			hash = hash * 31 + obj.SpecularRatio.GetHashCode();
			hash = hash * 31 + obj.SpecularPower.GetHashCode();
			return hash * 31 + obj.Reflective.GetHashCode();
		}
	}
}
