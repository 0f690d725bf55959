using System.IO;
using System.Windows.Media.Imaging;
using CyteNo.TrendX.Graphics.Direct3D9;

namespace CyteNo.TrendX.VisualModel.Devices.Direct3D9
{
	/// <summary>
	/// 符号化された画像のバイト列から、描画するデバイスごとにテクスチャを作る画像を表します。
	/// </summary>
	public sealed class DeviceImageDirect3D9 : DeviceImage
	{
		readonly object syncRoot = new object();
		readonly byte[] bits;
		Texture texture;
		Device textureDevice;

		/// <summary>元の画像と、その符号化されたバイト列を指定して初期化します。テクスチャはバイト列から作ります。</summary>
		public DeviceImageDirect3D9(BitmapSource source, byte[] bits)
		{
			this.bits = bits;
		}

		/// <summary>
		/// デバイスのテクスチャを取得します。まだないか、別のデバイスのものなら、バイト列から作ります。
		/// デバイスを作り直しても作れるよう、バイト列は保持します。画像がない場合は <see langword="null"/> です。
		/// </summary>
		public Texture GetTexture(Device device)
		{
			lock (this.syncRoot)
			{
				if (this.texture != null && this.textureDevice == device)
					return this.texture;
				this.ReleaseTexture();
				if (this.bits == null)
					return null;
				using (var stream = new MemoryStream(this.bits, false))
					this.texture = Texture.CreateFromFileInMemory(device, stream);
				this.textureDevice = device;
				return this.texture;
			}
		}

		void ReleaseTexture()
		{
			if (this.texture != null)
			{
				this.texture.Dispose();
				this.texture = null;
			}
			this.textureDevice = null;
		}

		/// <summary>テクスチャを解放します。</summary>
		protected override void Dispose(bool disposing)
		{
			lock (this.syncRoot)
				this.ReleaseTexture();
			base.Dispose(disposing);
		}
	}
}
