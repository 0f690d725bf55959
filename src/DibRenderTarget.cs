/*
 * Gives GDI and WPF one shared pixel buffer. Initialize allocates a memory section, builds a
 * top-down 32-bit DIB on it and a WPF InteropBitmap over the same memory, and selects the DIB into
 * a memory DC. Drawing goes through the Graphics from GetGraphics, then Invalidate lets WPF reread
 * the pixels, and Bitmap exposes the result. CopyVisibleRegion shifts already drawn pixels by an
 * offset inside the buffer, and DestroyResources tears everything down.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Media;
using System.Windows.Interop;
using CyteNo.TrendX.Framework;
using CyteNo.TrendX.Math.Geometry;
using CyteNo.TrendX.Math.Geometry2D;
using CyteNo.TrendX.Graphics.Gdi;
using CyteNo.TrendX.VisualModel.Devices.Gdi2D;

sealed partial class DibRenderTarget : DeviceRenderTargetContext
{
	public DibRenderTarget(int width, int height)
	{
		this.width = width;
		this.height = height;

		// Sizes are clamped to at least 1, so the section is never zero bytes.
		if (this.width < 1)
			this.width = 1;
		if (this.height < 1)
			this.height = 1;

		Initialize();
	}

	internal int Width
	{
		get
		{
			return this.width;
		}
	}

	internal int Height
	{
		get
		{
			return this.height;
		}
	}

	void Initialize()
	{
		var pf = PixelFormats.Pbgra32;
		int bpp = pf.BitsPerPixel;

		// Bytes per row, rounded up to whole bytes; with Pbgra32 (32 bits) a width of 100 gives
		// (3200+7)/8 = 400.
		int stride = (Width * bpp + 7) / 8;
		this.sectionSize = unchecked((uint)(stride * Height));
		{
			// new InteropBitmapがメモリを100%食われると仮定してつじつまを合わせるための小細工
			const int assumeManagedSide = 1024;	// 適当
			// The amount added here must match what Uninitialize removes, so both use sectionSize
			// plus the same constant.
			if (this.sectionSize > 0)
				GC.AddMemoryPressure(this.sectionSize + assumeManagedSide);
			#region 共有メモリを作る
			var mapping = CreateFileMapping(
				invalidFileHandle,
				IntPtr.Zero,
				pageProtection,
				0,
				this.sectionSize,
				null);
			this.sectionHandle = new SafeKernelObjectHandle(mapping);
			#endregion
			#region DIBSectionを作る
			BitmapInfoHeader bmi = new BitmapInfoHeader();
			bmi.biSize = unchecked((uint)Marshal.SizeOf(bmi.GetType()));
			bmi.biWidth = Width;
			// A negative height makes the DIB top-down, matching the row order the WPF bitmap reads.
			bmi.biHeight = -Height;
			bmi.biPlanes = 1;
			bmi.biBitCount = (short)bpp;
			bmi.biCompression = bitmapCompression;
			bmi.biSizeImage = this.sectionSize;

			// The DIB is built on the section handle, so its pixels and the WPF bitmap created
			// below share one block of memory; bitsPointer receives its address.
			var dib = CreateDIBSection(IntPtr.Zero, ref bmi, colorUsage, out bitsPointer, sectionHandle.Handle, 0);
			this.dibHandle = new SafeGdiObjectHandle(dib);
			#endregion
			#region DCを作る
			this.memoryDc = SafeDCHandle.CreateCompatibleDC(IntPtr.Zero);
			// Selecting the DIB into the memory DC makes any Graphics from GetGraphics draw into
			// the shared pixels; a nonzero previousBitmap tells Uninitialize a selection was made.
			this.previousBitmap = SelectObject(memoryDc.Handle, dibHandle.Handle);
			#endregion
			this.bitmap = Imaging.CreateBitmapSourceFromMemorySection(sectionHandle.Handle, Width, Height, pf, stride, 0) as InteropBitmap;
		}
	}

	void Uninitialize()
	{
		// Releases in reverse order of creation: the DC before the DIB selected into it, the DIB
		// before the section it is built on, then the memory pressure.
		this.bitmap = null;

		if (previousBitmap != IntPtr.Zero)
		{
			SelectObject(memoryDc.Handle, IntPtr.Zero);
			this.previousBitmap = IntPtr.Zero;
		}

		if (memoryDc != null)
		{
			this.memoryDc.Dispose();
			this.memoryDc = null;
		}

		if (dibHandle != null)
		{
			this.dibHandle.Dispose();
			this.dibHandle = null;
		}

		if (this.sectionHandle != null)
		{
			this.sectionHandle.Dispose();
			this.sectionHandle = null;
		}

		if (this.sectionSize > 0)
		{
			const int assumeManagedSide = 1024;	// 適当
			GC.RemoveMemoryPressure(this.sectionSize + assumeManagedSide);
		}
	}

	internal void PrepareFrame()
	{
	}

	/// <summary>
	/// デバイス リソースを解放します。
	/// </summary>
	internal override void DestroyResources()
	{
		Uninitialize();
	}

	internal override bool IsAvailable()
	{
		return false;	// Gdiレンダラでは必要外
	}

	internal override System.Drawing.Graphics GetGraphics()
	{
		// Returns null once resources are destroyed, so callers must check before drawing.
		if (memoryDc == null)
			return null;
		return System.Drawing.Graphics.FromHdc(memoryDc.Handle);
	}

	internal override void ReleaseGraphics()
	{
	}

	public void ClearTransparent(System.Drawing.Graphics g)
	{
		g.Clear(System.Drawing.Color.Transparent);
	}

	public void Invalidate()
	{
		// WPF does not pick up changes written into the section memory until this is called, so
		// call it after each round of GDI drawing.
		bitmap.Invalidate();
	}

	public ImageSource Bitmap
	{
		get
		{
			return bitmap;
		}
	}

	/// <summary>
	/// Shifts the pixels inside visibleR by delta within the same DC, returning false when nothing
	/// is copied. visibleR uses an upward y axis, hence the conversion to DIB rows below; it is
	/// widened by one pixel per side and clipped to the bitmap.
	/// </summary>
	public bool CopyVisibleRegion(Rect2D visibleR, Vector2 delta)
	{
		int left = (int)Math.Floor(visibleR.Left) - 1;
		int right = (int)Math.Ceiling(visibleR.Right) + 1;
		int bottom = (int)Math.Floor(visibleR.Bottom) - 1;
		int top = (int)Math.Ceiling(visibleR.Top) + 1;

		if (left < 0)
			left = 0;
		if (bottom < 0)
			bottom = 0;
		if (right > Width)
			right = Width;
		if (top > Height)
			top = Height;

		if (right <= left)
			return false;
		if (top <= bottom)
			return false;

		// Example with Width 100, Height 50, visibleR Left 10.2, Right 40.5, Bottom 5, Top 30:
		// bounds become 9, 42, 4, 31, so x 9, y 19, w 33, h 27.
		int x = left;
		int y = Height - top;
		int w = right - left;
		int h = top - bottom;

		int dstOffsetX = (int)Math.Round(delta.X);
		// Y is negated because delta points up while DIB rows run downward.
		int dstOffsetY = (int)Math.Round(-delta.Y);

		if (dstOffsetX == 0 && dstOffsetY == 0)
			return false;

		// The copied area shrinks by the offset so the destination stays inside the region; a
		// negative offset moves the source start instead. With delta (3, -2) from the example, w
		// becomes 30 and h 25, and BitBlt copies from (9,19) to (12,21).
		if (dstOffsetX < 0)
		{
			x -= dstOffsetX;
			w += dstOffsetX;
		}
		else if (dstOffsetX > 0)
		{
			w -= dstOffsetX;
		}

		if (dstOffsetY < 0)
		{
			y -= dstOffsetY;
			h += dstOffsetY;
		}
		else if (dstOffsetY > 0)
		{
			h -= dstOffsetY;
		}

		if (w <= 0)
			return false;
		if (h <= 0)
			return false;

		BitBlt(
			this.memoryDc.Handle, x + dstOffsetX, y + dstOffsetY, w, h,
			this.memoryDc.Handle, x, y, copyRasterOp);
		return true;
	}

	static readonly uint bitmapCompression = 0;
	static readonly uint colorUsage = 0;
	static readonly IntPtr invalidFileHandle = new IntPtr(-1);
	static readonly uint pageProtection = 4;
	static readonly uint copyRasterOp = 0x00CC0020;

	int width;
	int height;

	IntPtr bitsPointer;
	SafeKernelObjectHandle sectionHandle;
	SafeGdiObjectHandle dibHandle;
	uint sectionSize;
	SafeDCHandle memoryDc;
	IntPtr previousBitmap;
	/// <summary>
	/// WPF view of the section memory; null after Uninitialize, which Bitmap then returns.
	/// </summary>
	InteropBitmap bitmap;
}
