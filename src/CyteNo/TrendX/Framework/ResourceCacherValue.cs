using System;

namespace CyteNo.TrendX.Framework
{
	/// <summary>
	/// <see cref="ResourceCacher{TKey, TValue}"/> が保持する、破棄の必要な資源の値を表します。
	/// </summary>
	public abstract class ResourceCacherValue : IDisposable
	{
		/// <summary>値が保持する資源を解放します。</summary>
		public void Dispose()
		{
			this.Dispose(true);
			GC.SuppressFinalize(this);
		}

		/// <summary>派生クラスで、値が保持する資源を解放します。</summary>
		/// <param name="disposing">マネージ リソースを解放する場合は <see langword="true"/>。</param>
		protected abstract void Dispose(bool disposing);
	}
}
