using CyteNo.TrendX.VisualModel.Base2D;

namespace CyteNo.TrendX.VisualModel.Devices.Wpf2D
{
	/// <summary>
	/// WPF の要素の描画で使用されるブラシのパラメータを表します。
	/// このクラスは継承できません。
	/// </summary>
	public sealed class ElementBrushParameterWpf2D : ElementBrushParameter2D
	{
		/// <summary>新しいインスタンスを初期化します。</summary>
		/// <param name="context">要素の描画コンテキスト。プレビューでは <see langword="null"/>。</param>
		/// <param name="modifier">要素の操作修飾子。</param>
		/// <param name="states">要素の状態。</param>
		/// <param name="stateColor">0xAARRGGBB 形式の状態色。</param>
		/// <param name="getBounds">要素の境界を求めるデリゲート。</param>
		public ElementBrushParameterWpf2D(ElementDrawContextWpf2D context, OperationElementModifier modifier, ElementStates states, uint stateColor, Material.GetElementBounds2D getBounds)
			: base(context, modifier, states, stateColor, getBounds)
		{
		}

		/// <summary>要素の描画コンテキストを取得します。</summary>
		public new ElementDrawContextWpf2D Context
		{
			get { return (ElementDrawContextWpf2D)base.Context; }
		}
	}
}
