using System.Threading;
using System.Windows.Media.Imaging;
using CyteNo.TrendX.Graphics.Direct3D11;
using Microsoft.WindowsAPICodePack.DirectX.Direct3D11;

namespace CyteNo.TrendX.VisualModel.Devices.Direct3D11
{
	/// <summary>
	/// 符号化された画像のバイト列から、初めて求められたときにテクスチャを作る画像を表します。
	/// </summary>
	public sealed class DeviceImageDirect3D11 : DeviceImage
	{
		BitmapSource source;
		byte[] bits;
		ShaderResourceView texture;

		/// <summary>元の画像と、その符号化されたバイト列を指定して初期化します。</summary>
		public DeviceImageDirect3D11(BitmapSource source, byte[] bits)
		{
			this.source = source;
			this.bits = bits;
		}

		/// <summary>
		/// テクスチャを取得します。まだなければバイト列から作り、元の画像とバイト列を手放します。作れなかった場合は <see langword="null"/> です。
		/// </summary>
		public ShaderResourceView GetTexture(D3DDevice device)
		{
			if (this.texture != null)
				return this.texture;
			if (this.source == null)
				return null;

			// Another thread may have dropped the bytes after the source check.
			var bits = this.bits;
			if (bits == null)
				return this.texture;

			var loadInformation = TextureUtility.GetSupportedImageLoadInformation(device, bits, 1);
			var created = ShaderResourceViewFactory.CreateFromMemory(device, bits, loadInformation);
			this.source = null;
			this.bits = null;
			if (created == null)
				return null;

			// Two threads may build the texture at once; the first stored one is kept.
			if (Interlocked.CompareExchange(ref this.texture, created, null) != null)
				created.Dispose();
			return this.texture;
		}

		/// <summary>テクスチャを解放します。</summary>
		protected override void Dispose(bool disposing)
		{
			if (this.texture != null)
			{
				this.texture.Dispose();
				this.texture = null;
			}
			base.Dispose(disposing);
		}
	}
}
