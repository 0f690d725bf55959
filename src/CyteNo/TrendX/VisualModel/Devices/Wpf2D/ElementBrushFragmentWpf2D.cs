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

		/// <summary>この断片が描画に使う資源を保持します。</summary>
		/// <returns>保持できた場合は <see langword="true"/>。</returns>
		public virtual bool KeepResources()
		{
			return true;
		}

		/// <summary><see cref="KeepResources"/> で保持した資源を手放します。</summary>
		public virtual void UnkeepResources()
		{
		}

		/// <summary>派生クラスで、ブラシを作成します。</summary>
		/// <param name="context">描画状態。</param>
		/// <param name="elementPosition">要素の位置。</param>
		/// <param name="translation">移動要素の変位。移動要素でなければ <see langword="null"/>。</param>
		public abstract ElementBrushWpf2D CreateBrush(ElementDrawFragmentContextWpf2D context, Vector2 elementPosition, Vector2? translation);
	}
}
