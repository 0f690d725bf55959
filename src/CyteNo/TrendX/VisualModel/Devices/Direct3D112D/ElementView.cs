using System.Linq;
using CyteNo.TrendX.VisualModel.Base2D;

namespace CyteNo.TrendX.VisualModel.Devices.Direct3D112D
{
	/// <summary>モデルの見える要素ブロックを、選択の状態も含めてまとめて集めて描く単位です。</summary>
	internal sealed class ElementView : ElementModel
	{
		/// <summary>画面へ描く描画先を指定して初期化します。</summary>
		public ElementView(ControlRenderTargetDirect3D112D renderTarget)
			: base(renderTarget)
		{
		}

		/// <summary>集めるときに見えている要素ブロックを、その時点の並びで返します。</summary>
		protected override ElementBlock[] GetBlocks()
		{
			return this.RenderTarget.Model.ElementBlocks.Visibles.ToArray();
		}

		/// <summary>選択された要素を選択の色で描かせます。</summary>
		protected override void Configure(ElementsDrawer2D drawer)
		{
			drawer.EnablesSelection = true;
		}
	}
}
