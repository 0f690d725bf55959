using System;
using System.Runtime.InteropServices;
using Microsoft.Win32.SafeHandles;

/// <summary>
/// DIB セクションの描画先が使う Win32 の関数と構造体です。
/// </summary>
sealed partial class DibRenderTarget
{
	/// <summary>GDI の描画面は取得のたびに作り直さず、同じものを使い続けます。</summary>
	internal override bool RecreatesGraphics
	{
		get
		{
			return false;
		}
	}

	/// <summary>
	/// DIB は下から上へ並ぶため、WPF へ見せる画像と上下をそろえる反転の高さにビットマップの高さを使います。
	/// </summary>
	internal override int DeviceTransformHeight
	{
		get
		{
			return this.Height;
		}
	}

	[StructLayout(LayoutKind.Sequential)]
	struct BitmapInfoHeader
	{
		public uint biSize;
		public int biWidth;
		public int biHeight;
		public short biPlanes;
		public short biBitCount;
		public uint biCompression;
		public uint biSizeImage;
		public int biXPelsPerMeter;
		public int biYPelsPerMeter;
		public uint biClrUsed;
		public uint biClrImportant;
	}

	/// <summary>
	/// カーネル オブジェクト（ファイル マッピング）のハンドルを保持し、解放するときに閉じます。
	/// </summary>
	sealed class SafeKernelObjectHandle : SafeHandleZeroOrMinusOneIsInvalid
	{
		public SafeKernelObjectHandle(IntPtr handle)
			: base(true)
		{
			this.SetHandle(handle);
		}

		public IntPtr Handle
		{
			get
			{
				return this.handle;
			}
		}

		protected override bool ReleaseHandle()
		{
			return CloseHandle(this.handle);
		}
	}

	[DllImport("kernel32.dll", SetLastError = true)]
	static extern bool CloseHandle(IntPtr handle);

	[DllImport("kernel32.dll", SetLastError = true, CharSet = CharSet.Unicode)]
	static extern IntPtr CreateFileMapping(IntPtr file, IntPtr attributes, uint protect, uint maximumSizeHigh, uint maximumSizeLow, string name);

	[DllImport("gdi32.dll", SetLastError = true)]
	static extern IntPtr CreateDIBSection(IntPtr hdc, ref BitmapInfoHeader header, uint usage, out IntPtr bits, IntPtr section, uint offset);

	[DllImport("gdi32.dll")]
	static extern IntPtr SelectObject(IntPtr hdc, IntPtr gdiObject);

	[DllImport("gdi32.dll", SetLastError = true)]
	static extern bool BitBlt(IntPtr hdcDest, int xDest, int yDest, int width, int height, IntPtr hdcSource, int xSource, int ySource, uint rasterOperation);
}
