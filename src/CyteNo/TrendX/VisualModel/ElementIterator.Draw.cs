namespace CyteNo.TrendX.VisualModel
{
	using System.Collections.Generic;
	using CyteNo.TrendX.Collections.Tree;

	public partial class ElementIterator
	{
		/// <summary>
		/// 現在の要素を描画コンテキストに描きます。レイヤーやペンの色を統一する祖先 (<see cref="IUniformElement"/>)
		/// があれば、最も外側のその祖先の値を、なければ要素自身のレイヤーをコンテキストの <c>ActualLayer</c> などに設定して描きます。
		/// </summary>
		/// <param name="context">描画コンテキスト。</param>
		/// <param name="enablesSelection">選択された状態を描くとき true。false なら選択されていないものとして描きます。</param>
		public void Draw(ElementDrawContext context, bool enablesSelection)
		{
			TreeItemNode<Element> node = this.CurrentNode;
			var ancestors = new Stack<IUniformElement>();
			for (TreeItemNode<Element> n = node.Parent; n != null && n.Depth != 0; n = n.Parent) {
				var uniform = n.Item as IUniformElement;
				if (uniform != null)
					ancestors.Push(uniform);
			}
			uint? layer = null, userLayer0 = null, userLayer1 = null, penColor = null;
			foreach (IUniformElement uniform in ancestors) {
				ElementHeader header = ((Element)uniform).Header;
				if (layer == null && (uniform.Uniform & ElementUniform.Layer) != 0)
					layer = header.Layer;
				if (userLayer0 == null && (uniform.Uniform & ElementUniform.UserLayer0) != 0)
					userLayer0 = header.UserLayer0;
				if (userLayer1 == null && (uniform.Uniform & ElementUniform.UserLayer1) != 0)
					userLayer1 = header.UserLayer1;
				if (penColor == null && (uniform.Uniform & ElementUniform.PenColor) != 0)
					penColor = uniform.PenColor;
			}
			Element element = node.Item;
			context.ActualLayer = layer ?? element.Header.Layer;
			context.ActualUserLayer0 = userLayer0 ?? element.Header.UserLayer0;
			context.ActualUserLayer1 = userLayer1 ?? element.Header.UserLayer1;
			context.UniformPenColor = penColor;
			ElementStates states = element.States;
			if (!enablesSelection)
				element.States &= ~ElementStates.Selected;
			try {
				element.Draw(context, this.GetModifier(node));
			} finally {
				element.States = states;
			}
		}
	}
}
