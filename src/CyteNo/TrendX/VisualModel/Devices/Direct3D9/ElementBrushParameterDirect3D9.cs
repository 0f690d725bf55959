using CyteNo.TrendX.VisualModel.Base3D;

namespace CyteNo.TrendX.VisualModel.Devices.Direct3D9
{
	/// <summary>
	/// 素材が Direct3D 9 のブラシのフラグメントを作るときに参照する値を表します。
	/// </summary>
	public sealed class ElementBrushParameterDirect3D9 : ElementBrushParameter3D
	{
		readonly double opacity;

		/// <summary>描画コンテキスト、操作修飾子、要素の状態、不透明度と境界を求めるメソッドを指定して初期化します。</summary>
		public ElementBrushParameterDirect3D9(ElementDrawContextDirect3D9 context, OperationElementModifier modifier, ElementStates states, double opacity, Material.GetElementBounds2D getElementBounds)
			: base(context, modifier, states, getElementBounds)
		{
			this.opacity = opacity;
		}

		/// <summary>Direct3D 9 の描画コンテキストを取得します。</summary>
		public new ElementDrawContextDirect3D9 Context
		{
			get { return (ElementDrawContextDirect3D9)base.Context; }
		}

		/// <summary>ブラシの不透明度を取得します。</summary>
		public double Opacity
		{
			get { return this.opacity; }
		}
	}
}
