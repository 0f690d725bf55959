using System;

namespace CyteNo.TrendX.VisualModel
{
	/// <summary>
	/// 要素がデバイスのために作る、描画断片が共有する資源を表します。
	/// </summary>
	/// <remarks>
	/// 資源は使う側が <see cref="Keep"/> で保持し、<see cref="Unkeep"/> で手放します。
	/// 最後の保持が手放されると資源は破棄されます。
	/// </remarks>
	public abstract class ElementResource : IDisposable
	{
		readonly object syncRoot = new object();
		int keepCount;
		bool isDisposed;

		/// <summary>破棄されていない資源が破棄されずに回収されるとき、資源を解放します。</summary>
		~ElementResource()
		{
			this.Dispose(false);
		}

		/// <summary>資源を保持します。</summary>
		/// <returns>保持できた場合は <see langword="true"/>。資源がすでに破棄されている場合は <see langword="false"/>。</returns>
		public bool Keep()
		{
			lock (this.syncRoot)
			{
				if (this.isDisposed)
					return false;

				this.keepCount++;
				return true;
			}
		}

		/// <summary>保持を手放します。最後の保持が手放されると資源を破棄します。</summary>
		public void Unkeep()
		{
			lock (this.syncRoot)
			{
				if (this.isDisposed || this.keepCount == 0)
					return;
				if (--this.keepCount != 0)
					return;
			}
			this.Dispose();
		}

		/// <summary>保持されているかどうかにかかわらず、資源を破棄します。</summary>
		public void Dispose()
		{
			lock (this.syncRoot)
			{
				if (this.isDisposed)
					return;

				this.isDisposed = true;
			}
			this.Dispose(true);
			GC.SuppressFinalize(this);
		}

		/// <summary>派生クラスで、資源を解放します。</summary>
		/// <param name="disposing">マネージ リソースを解放する場合は <see langword="true"/>。</param>
		protected abstract void Dispose(bool disposing);
	}
}
