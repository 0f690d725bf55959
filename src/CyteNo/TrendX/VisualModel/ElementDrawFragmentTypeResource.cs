namespace CyteNo.TrendX.VisualModel
{
	/// <summary>
	/// 描画の状態ごとに、要素の種類で一つ作られる描画の資源（シェーダーやバッファなど）を表します。
	/// </summary>
	/// <remarks>
	/// 資源は描画の状態（<see cref="ElementDrawFragmentContext"/>）が初めて求められたときに作って渡し、状態が資源を手放すときに破棄します。
	/// </remarks>
	public abstract class ElementDrawFragmentTypeResource
	{
		ElementDrawFragmentContext context;

		/// <summary>資源を持つ描画の状態を取得します。</summary>
		protected ElementDrawFragmentContext Context
		{
			get { return this.context; }
		}

		internal void Attach(ElementDrawFragmentContext context)
		{
			this.context = context;
		}

		internal void Destroy()
		{
			this.DestroyResource();
			this.context = null;
		}

		/// <summary>派生クラスで、資源が持つデバイスの資源を解放します。</summary>
		protected virtual void DestroyResource()
		{
		}
	}
}
