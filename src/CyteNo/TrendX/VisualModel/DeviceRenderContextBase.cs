namespace CyteNo.TrendX.VisualModel
{
	/// <summary>
	/// 描画デバイスが描画先のあいだで共有する資源（デバイス、キャッシュ）をまとめる描画コンテキストの基底を表します。
	/// </summary>
	public abstract class DeviceRenderContextBase
	{
		/// <summary>派生クラスで、描画に使用される資源を作成します。</summary>
		public abstract void CreateResources();

		/// <summary>派生クラスで、<see cref="CreateResources"/> で作成された資源を破棄します。</summary>
		public abstract void DestroyResources();
	}
}
