namespace CyteNo.TrendX.Graphics.Direct3D11
{
	using System;
	using System.Runtime.InteropServices;
	using Microsoft.WindowsAPICodePack.DirectX.Direct3D11;

	/// <summary>リソースの更新と、このパーツのメッセージを提供します。</summary>
	public static class ResourceUtility
	{
		/// <summary>
		/// The message named key. The part ships no string table for it, so the key itself is the
		/// text.
		/// </summary>
		public static string GetText(string key, int number)
		{
			return key;
		}

		/// <summary>data（構造体または配列）のバイト列でサブリソースの全体を更新します。</summary>
		public static void UpdateSubresource<T>(DeviceContext context, D3DResource resource, T data, uint rowPitch, uint depthPitch)
		{
			var pinned = GCHandle.Alloc(data, GCHandleType.Pinned);
			try
			{
				context.UpdateSubresource(resource, 0, pinned.AddrOfPinnedObject(), rowPitch, depthPitch);
			}
			finally
			{
				pinned.Free();
			}
		}

		/// <summary>data（構造体または配列）のバイト列でサブリソースの box の範囲を更新します。</summary>
		public static void UpdateSubresource<T>(DeviceContext context, D3DResource resource, Box box, T data, uint rowPitch, uint depthPitch)
		{
			var pinned = GCHandle.Alloc(data, GCHandleType.Pinned);
			try
			{
				context.UpdateSubresource(resource, 0, pinned.AddrOfPinnedObject(), rowPitch, depthPitch, box);
			}
			finally
			{
				pinned.Free();
			}
		}
	}
}
