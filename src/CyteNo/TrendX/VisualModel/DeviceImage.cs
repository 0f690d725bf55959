using System;

namespace CyteNo.TrendX.VisualModel
{
	/// <summary>
	/// デバイスが描画に使う画像を表します。デバイスごとの派生クラスが、元の画像からデバイスの画像を作ります。
	/// </summary>
	public abstract class DeviceImage : IDisposable
	{
		/// <summary>破棄されずに回収されるとき、デバイスの画像を解放します。</summary>
		~DeviceImage()
		{
			this.Dispose(false);
		}

		/// <summary>デバイスの画像を解放します。</summary>
		public void Dispose()
		{
			this.Dispose(true);
			GC.SuppressFinalize(this);
		}

		/// <summary>派生クラスで、デバイスの画像を解放します。</summary>
		/// <param name="disposing">マネージ リソースを解放する場合は <see langword="true"/>。</param>
		protected virtual void Dispose(bool disposing)
		{
		}
	}
}
