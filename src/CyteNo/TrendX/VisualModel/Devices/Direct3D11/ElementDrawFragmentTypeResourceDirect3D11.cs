namespace CyteNo.TrendX.VisualModel.Devices.Direct3D11
{
	/// <summary>
	/// 同じ型の描画フラグメントが共有する、Direct3D 11 のデバイスに依存する資源を表します。
	/// <see cref="ElementDrawFragmentContextDirect3D11.GetElementTypeResource{T}"/> が作成して保持します。
	/// </summary>
	public abstract class ElementDrawFragmentTypeResourceDirect3D11 : ElementResource
	{
		ElementDrawFragmentContextDirect3D11 context;

		/// <summary>資源を作成した描画フラグメントのコンテキストを取得します。</summary>
		protected ElementDrawFragmentContextDirect3D11 Context
		{
			get { return this.context; }
		}

		internal void Attach(ElementDrawFragmentContextDirect3D11 context)
		{
			this.context = context;
		}

		/// <summary>派生クラスで、デバイスに依存する資源を破棄します。</summary>
		protected abstract void DestroyResource();

		/// <summary>デバイスに依存する資源を破棄します。</summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
				this.DestroyResource();
		}
	}
}
