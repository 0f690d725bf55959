using System;

namespace CyteNo.TrendX.VisualModel
{
	/// <summary>
	/// 描画コンテキストが集めた描画断片（フラグメント）をデバイスへ描くときの状態を表します。
	/// </summary>
	public abstract class ElementDrawFragmentContext : IDisposable
	{
		/// <summary>破棄されたかどうかを取得します。</summary>
		public bool IsDisposed { get; private set; }

		/// <summary>描画状態が持つ資源を解放します。</summary>
		public void Dispose()
		{
			if (this.IsDisposed)
				return;

			this.Dispose(true);
			this.IsDisposed = true;
			GC.SuppressFinalize(this);
		}

		/// <summary>派生クラスで、描画状態が持つ資源を解放します。</summary>
		protected virtual void Dispose(bool disposing)
		{
		}
	}
}
