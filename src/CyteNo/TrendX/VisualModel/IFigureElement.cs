namespace CyteNo.TrendX.VisualModel
{
	using CyteNo.TrendX.Math.Geometry2D;

	/// <summary>
	/// モデルの図形マップの図形を参照し、座標系を持つ要素を表します。
	/// </summary>
	public interface IFigureElement
	{
		/// <summary>図形マップのキーを取得または設定します。</summary>
		uint Key { get; set; }

		/// <summary>図形の座標系を取得または設定します。</summary>
		CoordinateSystem2D CoordinateSystem { get; set; }
	}
}
