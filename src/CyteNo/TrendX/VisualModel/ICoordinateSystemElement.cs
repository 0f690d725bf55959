namespace CyteNo.TrendX.VisualModel
{
	using CyteNo.TrendX.Math.Geometry;
	using CyteNo.TrendX.Math.Geometry2D;

	/// <summary>
	/// 子の要素に対して自身の座標系を与える要素を表します。要素の走査は、祖先のこの行列を合成して
	/// 子の要素の <see cref="OperationElementModifier"/> を作ります。
	/// </summary>
	public interface ICoordinateSystemElement
	{
		/// <summary>三次元の座標系の行列 (子からこの要素の親へ) を取得します。ない場合は null。</summary>
		MatrixPair4? Matrix3D { get; }

		/// <summary>二次元の座標系の行列 (子からこの要素の親へ) を取得します。ない場合は null。</summary>
		MatrixPair2D? Matrix2D { get; }
	}
}
