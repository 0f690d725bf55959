// A stand-in for the Windows API Code Pack DirectX library: the bytes that a buffer or texture
// keeps, in memory of its own so that a mapped pointer stays put.
namespace Microsoft.WindowsAPICodePack.DirectX
{
	using System;
	using System.Runtime.InteropServices;

	/// <summary>Rows of bytes for each array slice; only the first mip level of a slice is kept.</summary>
	internal sealed class ResourceMemory
	{
		IntPtr memory;

		public ResourceMemory(uint rowPitch, uint rowCount, uint slices, uint elementSize, uint mipLevels)
		{
			this.RowPitch = rowPitch;
			this.RowCount = rowCount;
			this.ElementSize = elementSize;
			this.mipLevels = Math.Max(mipLevels, 1u);
			int size = (int)(rowPitch * rowCount * Math.Max(slices, 1u));
			this.memory = Marshal.AllocHGlobal(Math.Max(size, 1));
			Marshal.Copy(new byte[size], 0, this.memory, size);
		}

		~ResourceMemory() { this.Free(); }

		readonly uint mipLevels;

		public uint RowPitch { get; private set; }

		public uint RowCount { get; private set; }

		public uint ElementSize { get; private set; }

		public IntPtr Address(uint subresource)
		{
			if (this.memory == IntPtr.Zero) throw new ObjectDisposedException("resource");
			return new IntPtr(this.memory.ToInt64() + (long)(subresource / this.mipLevels) * this.RowPitch * this.RowCount);
		}

		/// <summary>Copies rows from source (sourcePitch bytes apart) into the region [left, right) x [top, bottom), in elements and rows.</summary>
		public void Write(uint subresource, IntPtr source, uint sourcePitch, uint left, uint top, uint right, uint bottom)
		{
			if (sourcePitch == 0) sourcePitch = (right - left) * this.ElementSize;
			var destination = this.Address(subresource);
			var row = new byte[(right - left) * this.ElementSize];
			for (uint y = top; y < bottom; y++)
			{
				Marshal.Copy(new IntPtr(source.ToInt64() + (long)(y - top) * sourcePitch), row, 0, row.Length);
				Marshal.Copy(row, 0, new IntPtr(destination.ToInt64() + (long)y * this.RowPitch + left * this.ElementSize), row.Length);
			}
		}

		public void WriteWhole(uint subresource, IntPtr source, uint sourcePitch)
		{
			this.Write(subresource, source, sourcePitch == 0 ? this.RowPitch : sourcePitch, 0, 0, this.RowPitch / this.ElementSize, this.RowCount);
		}

		/// <summary>Copies the region [left, right) x [top, bottom) of source's subresource to (x, y) of this one.</summary>
		public void CopyFrom(ResourceMemory source, uint sourceSubresource, uint left, uint top, uint right, uint bottom, uint destinationSubresource, uint x, uint y)
		{
			var start = new IntPtr(source.Address(sourceSubresource).ToInt64() + (long)top * source.RowPitch + left * source.ElementSize);
			this.Write(destinationSubresource, start, source.RowPitch, x, y, x + right - left, y + bottom - top);
		}

		public void Free()
		{
			if (this.memory == IntPtr.Zero) return;
			Marshal.FreeHGlobal(this.memory);
			this.memory = IntPtr.Zero;
			GC.SuppressFinalize(this);
		}
	}
}
