namespace CyteNo.TrendX.VisualModel
{
	/// <summary>
	/// 素材や要素が持つ、デバイスの画像を保持する資源を表します。
	/// </summary>
	public abstract class DeviceImageResource : ElementResource
	{
		/// <summary>新しいインスタンスを初期化します。</summary>
		internal DeviceImageResource()
		{
		}
	}

	/// <summary>
	/// 型の決まったデバイスの画像を保持する資源を表します。資源が破棄されると画像も破棄されます。
	/// </summary>
	/// <typeparam name="T">デバイスの画像の型。</typeparam>
	public sealed class DeviceImageResource<T> : DeviceImageResource
		where T : DeviceImage
	{
		T image;

		/// <summary>画像を指定して、新しいインスタンスを初期化します。</summary>
		/// <param name="image">保持する画像。</param>
		public DeviceImageResource(T image)
		{
			this.image = image;
		}

		/// <summary>保持している画像を取得します。破棄された後は <see langword="null"/>。</summary>
		public T Image
		{
			get { return this.image; }
		}

		/// <summary>保持している画像を破棄します。</summary>
		/// <param name="disposing">マネージ リソースを解放する場合は <see langword="true"/>。</param>
		protected override void Dispose(bool disposing)
		{
			if (disposing && this.image != null)
			{
				this.image.Dispose();
				this.image = null;
			}
		}
	}
}
