namespace CyteNo.TrendX.VisualModel.Devices.Direct3D112D
{
	/// <summary>一つの要素ブロックの描画断片を集めて描く単位です。</summary>
	internal sealed class BlockView : ElementModel
	{
		private readonly ElementBlock block;

		/// <summary>画面へ描く描画先と要素ブロックを指定して初期化します。</summary>
		public BlockView(ControlRenderTargetDirect3D112D renderTarget, ElementBlock block)
			: base(renderTarget)
		{
			this.block = block;
		}

		/// <summary>この単位の要素ブロックだけを返します。</summary>
		protected override ElementBlock[] GetBlocks()
		{
			return new[] { this.block };
		}
	}
}
