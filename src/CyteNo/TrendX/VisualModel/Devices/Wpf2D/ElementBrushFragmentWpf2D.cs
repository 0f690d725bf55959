using CyteNo.TrendX.Math.Geometry;
using CyteNo.TrendX.VisualModel.Base2D;

namespace CyteNo.TrendX.VisualModel.Devices.Wpf2D
{
	/// <summary>
	/// WPF の要素の描画で使用されるブラシの断片を表すアブストラクトクラスです。
	/// </summary>
	public abstract class ElementBrushFragmentWpf2D : ElementBrushFragment2D
	{
		/// <summary>状態色を指定して、新しい断片を初期化します。</summary>
		/// <param name="stateColor">0xAARRGGBB 形式の状態色。</param>
		protected ElementBrushFragmentWpf2D(uint stateColor)
			: base(stateColor)
		{
		}

		/// <summary>派生クラスで、ブラシを作成します。</summary>
		/// <param name="context">描画状態。</param>
		/// <param name="elementPosition">要素の位置。</param>
		/// <param name="translation">移動要素の変位。移動要素でなければ <see langword="null"/>。</param>
		public abstract ElementBrushWpf2D CreateBrush(ElementDrawFragmentContextWpf2D context, Vector2 elementPosition, Vector2? translation);

		/// <summary>派生クラスで、素材の見本を塗るブラシを作成します。</summary>
		/// <param name="model">見本を描くモデル。</param>
		/// <returns>見本のブラシ。見本を塗れない場合は <see langword="null"/>。</returns>
		public abstract ElementPreviewBrush CreatePreviewBrush(Model model);
	}
}
