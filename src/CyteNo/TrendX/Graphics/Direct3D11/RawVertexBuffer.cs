/*
 * Wraps a Direct3D 11 vertex buffer sized as item size times item count and writes typed values or
 * arrays into it. The first constructor makes a writable buffer whose usage follows
 * optimizesForCpu, while the array constructor makes an immutable buffer filled once from pinned
 * memory. Writes on CPU-optimised buffers go through UpdateResource or Map/Unmap, and a shared
 * dirty flag decides whether those calls request no-overwrite; other writes go through the private
 * write helper, which uses UpdateSubresource with a box when only part of the buffer changes.
 */
using System;
using System.Runtime.InteropServices;
using Microsoft.WindowsAPICodePack.DirectX.Direct3D11;

namespace CyteNo.TrendX.Graphics.Direct3D11
{
    public class RawVertexBuffer : IDisposable
    {
        readonly uint _bufferSize;
        readonly bool _isDynamic;
        readonly bool _optimises4cpu;

        readonly VertexBuffer _buffer;

        /// <summary>
        /// Set after each CPU-optimised write or Unmap and cleared only by Discard; while set,
        /// dynamic or keeping writes pass true for no-overwrite.
        /// </summary>
        bool _isDirty;
        bool _isDisposed;

        public RawVertexBuffer(D3DDevice device, uint itemSize, uint bufferLength,
            bool isDynamic, bool optimizesForCpu)
        {
            // Example: 32-byte vertices with bufferLength 1000 give 32000 bytes. isDynamic has no
            // effect on the usage chosen below; only optimizesForCpu does, and isDynamic is read
            // later when picking the no-overwrite flag.
            _bufferSize = itemSize * bufferLength;
            _isDynamic = isDynamic;
            _optimises4cpu = optimizesForCpu;

            var desc = new BufferDescription();
            desc.ByteWidth = _bufferSize;
            desc.BindingOptions = BindingOptions.VertexBuffer;

            if (optimizesForCpu)
            {
                desc.Usage = Usage.Dynamic;
                desc.CpuAccessOptions = CpuAccessOptions.Write;
            }
            else
            {
                desc.Usage = Usage.Default;
                desc.CpuAccessOptions = CpuAccessOptions.None;
            }

            var raw = device.CreateBuffer(desc);
            _buffer = new VertexBuffer(raw, itemSize, 0);
        }
        public RawVertexBuffer(D3DDevice device, uint itemSize, Array data)
        {
            // Byte width is itemSize times the element count of data; _isDynamic and
            // _optimises4cpu keep their default false here.
            _bufferSize = itemSize * (uint)data.Length;

            var desc = new BufferDescription();
            var subRes = new SubresourceData();

            desc.ByteWidth = _bufferSize;
            desc.BindingOptions = BindingOptions.VertexBuffer;
            desc.Usage = Usage.Immutable;
            desc.CpuAccessOptions = CpuAccessOptions.None;

            // The array is pinned so its address stays fixed while CreateBuffer reads the initial
            // contents; the finally frees the handle even if creation throws.
            var pinnedData = GCHandle.Alloc(data, GCHandleType.Pinned);

            try
            {
                subRes.SystemMemory = pinnedData.AddrOfPinnedObject();
                var raw = device.CreateBuffer(desc, new SubresourceData[] { subRes });

                _buffer = new VertexBuffer(raw, itemSize, 0);
            }
            finally
            {
                pinnedData.Free();
            }
        }

        #region - Properties -
        public VertexBuffer Buffer
        {
            get { return _buffer; }
        }
        #endregion

        /// <summary>
        /// Clears only the dirty flag, so the next CPU-optimised write or Map passes false for
        /// no-overwrite.
        /// </summary>
        public void Discard()
        {
            _isDirty = false;
        }

        void write(DeviceContext context, uint itemSize, D3DResource resource,
            uint bufferIndex, object data, uint dataIndex, uint count)
        {
            var pinnedData = GCHandle.Alloc(data, GCHandleType.Pinned);

            try
            {
                // Offsets are in bytes: bufferIndex places the destination and dataIndex skips
                // source items. Example: itemSize 16, bufferIndex 2, dataIndex 1, count 3 moves
                // the source pointer 16 bytes in and gives a box from 32 to 80.
                var byteOffset = itemSize * bufferIndex;
                var byteRegion = itemSize * dataIndex;
                var byteTotal = itemSize * count;

                var ptr = pinnedData.AddrOfPinnedObject();

                if (byteRegion != 0)
                {
                    ptr = new IntPtr(ptr.ToInt64() + byteRegion);
                }

                // A write that starts at item 0 and covers exactly the whole buffer updates it
                // without a box.
                if (bufferIndex == 0)
                {
                    if (byteTotal == _bufferSize)
                    {
                        context.UpdateSubresource(resource, 0, ptr, 0, 0);
                        return;
                    }
                }

                var box = new Box();

                box.Left = byteOffset;
                box.Right = byteOffset + byteTotal;
                // A buffer is one-dimensional, so the box spans a single row and slice; Right is
                // exclusive, so Left plus the byte total marks its end.
                box.Top = 0;
                box.Bottom = 1;
                box.Front = 0;
                box.Back = 1;

                context.UpdateSubresource(resource, 0, ptr, 0, 0, box);
            }
            finally
            {
                pinnedData.Free();
            }
        }
        public void SetData<T>(DeviceContext context, uint bufferIndex, T data, bool keeps) where T : struct
        {
            if (_optimises4cpu)
            {
                bool useNoOverwrite;

                // No-overwrite is requested only once the buffer holds written data and either the
                // buffer is dynamic or the caller keeps existing contents; the first write after
                // construction or Discard always passes false.
                if (_isDynamic || keeps)
                {
                    useNoOverwrite = _isDirty;
                }
                else
                {
                    useNoOverwrite = false;
                }

                DeviceContextExtensions.UpdateResource<T>(context, _buffer.Buffer, bufferIndex, data, useNoOverwrite);
                _isDirty = true;
            }
            else
            {
                // Writes a single item of T's marshalled size at item position bufferIndex.
                write(context, (uint)Marshal.SizeOf(typeof(T)), _buffer.Buffer,
                    bufferIndex, data, 0, 1);
            }
        }
        public void SetData<T>(DeviceContext context, T data, bool keeps) where T : struct
        {
            SetData<T>(context, 0, data, keeps);
        }
        public void SetData<T>(DeviceContext context, uint bufferIndex, T[] data,
            uint dataIndex, uint count, bool keeps) where T : struct
        {
            if (_optimises4cpu)
            {
                bool useNoOverwrite;

                if (_isDynamic || keeps)
                {
                    useNoOverwrite = _isDirty;
                }
                else
                {
                    useNoOverwrite = false;
                }

                DeviceContextExtensions.UpdateResource<T>(context, _buffer.Buffer, bufferIndex, data, dataIndex, count, useNoOverwrite);
                _isDirty = true;
            }
            else
            {
                write(context, (uint)Marshal.SizeOf(typeof(T)), _buffer.Buffer,
                    bufferIndex, data, dataIndex, count);
            }
        }
        /// <summary>
        /// These overloads forward with bufferIndex 0 and/or the whole array as the source range.
        /// </summary>
        public void SetData<T>(DeviceContext context, uint bufferIndex, T[] data, bool keeps) where T : struct
        {
            SetData<T>(context, bufferIndex, data, 0, (uint)data.Length, keeps);
        }
        public void SetData<T>(DeviceContext context, T[] data, uint dataIndex,
            uint count, bool keeps) where T : struct
        {
            SetData<T>(context, 0, data, dataIndex, count, keeps);
        }
        public void SetData<T>(DeviceContext context, T[] data, bool keeps) where T : struct
        {
            SetData<T>(context, 0, data, 0, (uint)data.Length, keeps);
        }

        public IntPtr Map(DeviceContext context, bool keeps)
        {
            bool useNoOverwrite;

            if (_isDynamic || keeps)
            {
                useNoOverwrite = _isDirty;
            }
            else
            {
                useNoOverwrite = false;
            }

            // The pointer is usable until Unmap, which must follow and marks the buffer dirty.
            return DeviceContextExtensions.MapResource(context, _buffer.Buffer, useNoOverwrite);
        }
        public void Unmap(DeviceContext context)
        {
            DeviceContextExtensions.UnmapResource(context, _buffer.Buffer);
            _isDirty = true;
        }

        void _dispose(bool disposing)
        {
            if (disposing)
            {
                // Only the inner Direct3D buffer is disposed, because _buffer itself is readonly
                // and cannot be cleared.
                if (_buffer.Buffer != null)
                {
                    _buffer.Buffer.Dispose();
                }
            }
        }

        public void Dispose()
        {
            if (_isDisposed)
            {
                return;
            }

            _isDisposed = true;

            _dispose(true);

            GC.SuppressFinalize(this);
        }
    }
}
