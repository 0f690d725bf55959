using CyteNo.TrendX.Math.Geometry2D;
using CyteNo.TrendX.Math.Geometry3D;

namespace CyteNo.TrendX.VisualModel.Base2D
{
	/// <summary>
	/// 2D ビューの要素を少しずつ描画します。
	/// </summary>
	public class ElementsDrawer2D : ElementsDrawer
	{
		/// <summary>描く 2D ビューを指定して、新しいインスタンスを初期化します。</summary>
		/// <param name="view">描くビュー。</param>
		public ElementsDrawer2D(View2D view)
			: base(view)
		{
		}

		/// <summary>描く 2D ビューを取得します。</summary>
		public new View2D View
		{
			get { return (View2D)base.View; }
		}

		/// <summary>描く範囲（断面座標系）を取得または設定します。<see langword="null"/> ならビュー全体です。</summary>
		public new Rect2D? ClipRect
		{
			get { return base.ClipRect.HasValue ? (Rect2D?)(Rect2D)base.ClipRect.Value : null; }
			set { base.ClipRect = value.HasValue ? (Rect3D?)(Rect3D)value.Value : null; }
		}

		/// <summary>
		/// 隠された文字列の表から名前を取り出します。文字列は復号しないため、常に空の文字列を返します。
		/// </summary>
		/// <param name="table">表の番号。</param>
		/// <param name="index">表の中の位置。</param>
		public static string TargetName(int table, int index)
		{
			return string.Empty;
		}
	}
}
