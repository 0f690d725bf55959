/*
 * Holds what the renderer needs to build grid vertices: the grid, its matrix pair, the bounds the
 * lines must cover, and a flag that forces a rebuild. Clone gives a separate instance with the
 * same member values.
 */
using CyteNo.TrendX.Math.Geometry;
using CyteNo.TrendX.Math.Geometry3D;
using CyteNo.TrendX.VisualModel;

partial class GraduationRenderer
{
	/// <summary>
	/// 描画に必要なビジュアルのデータを表します。
	/// </summary>
	public sealed class GridLayoutState
	{
		#region プロパティ

		// 頂点の再構築が必要かどうか
		public bool NeedsRebuild;
		// ワールド変換行列の組
		public MatrixPair4 Transform;
		// グリッド
		public Grid Grid;
		// ビューポート矩形
		public Rect3D Bounds;

		#endregion

		#region メソッド

		/// <summary>
		/// メンバーの値をコピーしたインスタンスを作成します。
		/// </summary>
		/// <returns>メンバーの値をコピーしたインスタンス。</returns>
		public GridLayoutState Clone()
		{
			return new GridLayoutState
			{
				NeedsRebuild = NeedsRebuild,
				Transform = Transform,
				Grid = Grid,
				Bounds = Bounds,
			};
		}

		#endregion
	}
}
