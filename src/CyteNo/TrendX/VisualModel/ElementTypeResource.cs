namespace CyteNo.TrendX.VisualModel
{
	/// <summary>
	/// 要素の型ごとに一つ、モデルが持つ描画の資源 (画像、シェーダーなど) の基底クラスです。
	/// <see cref="ElementTypeResourceCollection.GetItem{T}"/> が初めて求められたときに作ります。
	/// </summary>
	public abstract class ElementTypeResource
	{
		/// <summary>派生クラスで、指定した描画先の資源を解放します。既定では何もしません。</summary>
		/// <param name="context">資源を解放する描画先。null ならすべて。</param>
		protected virtual void OnResourceDispose(ResourceDisposeContext context)
		{
		}

		/// <summary>派生クラスで、指定した描画先の資源を解放します。既定では何もしません。</summary>
		/// <param name="context">資源を解放する描画先。null ならすべて。</param>
		protected virtual void ReleaseResources(ResourceDisposeContext context)
		{
		}

		internal void DisposeResources(ResourceDisposeContext context)
		{
			this.OnResourceDispose(context);
			this.ReleaseResources(context);
		}
	}
}
