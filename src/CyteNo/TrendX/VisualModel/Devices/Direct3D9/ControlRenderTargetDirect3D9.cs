namespace CyteNo.TrendX.VisualModel.Devices.Direct3D9
{
	/// <summary>
	/// ビューコントロールへ Direct3D 9 で描画する描画先を表します。要素は背景、編集ツールとスナップの上に、
	/// 別のスレッドで描画面へ描かれます。
	/// </summary>
	public sealed class ControlRenderTargetDirect3D9 : RenderTargetDirect3D9
	{
		RenderTargetProvider elements;

		/// <summary>要素を描画面へ描く描画先を取得します。初めて求められたときに作ります。</summary>
		internal ElementRenderTarget Elements
		{
			get
			{
				if (this.elements == null)
					this.elements = new RenderTargetProvider(this, true, true, true);
				return this.elements.Buffer;
			}
		}

		/// <summary>
		/// 要素ブロックを描画するコンテキストを返します。要素の上に重ねる描画 (<see cref="ElementDrawMethod.TopBound"/>) は
		/// すぐに描画の列へ加え、それ以外は要素の描画が済むまで溜めます。
		/// </summary>
		protected override ElementDrawContext GetElementDrawContextCore(ElementDrawMethod method, ElementBlock referentialBlock)
		{
			if (method == ElementDrawMethod.TopBound)
				return this.Elements.CreateAlternateDrawContext();
			return this.Elements.GetOrCreateDrawContext();
		}

		/// <summary>同じ型の新しい描画先を作成します。</summary>
		public override RenderTarget CreateInstance()
		{
			return new ControlRenderTargetDirect3D9();
		}

		/// <summary>デバイスに依存する資源 (描画面へ描く描画先の資源) を解放します。デバイスを作り直す前に呼ばれます。</summary>
		internal void ReleaseDeviceResources()
		{
			if (this.elements != null && this.elements.CachedBuffer != null)
				this.elements.CachedBuffer.DisposeDeviceResources();
		}

		/// <summary>描画先の資源を解放します。</summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && this.elements != null && this.elements.CachedBuffer != null)
			{
				this.elements.CachedBuffer.DisposeRenderer();
				this.elements.CachedBuffer = null;
			}
			base.Dispose(disposing);
		}
	}
}
