namespace CyteNo.TrendX.VisualModel.Devices.Direct3D11
{
	/// <summary>
	/// 要素が Direct3D 11 の描画コンテキストへ渡す描画フラグメントを表します。
	/// </summary>
	public abstract class ElementDrawFragmentDirect3D11 : ElementDrawFragment
	{
		/// <summary>派生クラスで、フラグメントを描画します。</summary>
		/// <param name="context">描画に使うコンテキスト。</param>
		public abstract void Draw(ElementDrawFragmentContextDirect3D11 context);

		/// <summary>フラグメントが使う資源を保持します。既定では保持する資源はなく、成功を返します。</summary>
		public virtual bool KeepResources()
		{
			return true;
		}

		/// <summary><see cref="KeepResources"/> で保持した資源を手放します。既定では何もしません。</summary>
		public virtual void UnkeepResources()
		{
		}
	}
}
