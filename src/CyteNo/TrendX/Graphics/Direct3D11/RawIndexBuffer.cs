using System;
using System.Runtime.InteropServices;
using Microsoft.WindowsAPICodePack.DirectX.Direct3D11;
using Microsoft.WindowsAPICodePack.DirectX.Graphics;

namespace CyteNo.TrendX.Graphics.Direct3D11
{
    /// <summary>
    /// An immutable index buffer filled from an array of indices, the counterpart of
    /// RawVertexBuffer.
    /// </summary>
    public class RawIndexBuffer : IDisposable
    {
        readonly IndexBuffer _buffer;

        bool _isDisposed;

        public RawIndexBuffer(D3DDevice device, Format format, uint itemSize, Array data)
        {
            var desc = new BufferDescription();
            var subRes = new SubresourceData();

            desc.ByteWidth = itemSize * (uint)data.Length;
            desc.BindingOptions = BindingOptions.IndexBuffer;
            desc.Usage = Usage.Immutable;
            desc.CpuAccessOptions = CpuAccessOptions.None;

            var pinnedData = GCHandle.Alloc(data, GCHandleType.Pinned);

            try
            {
                subRes.SystemMemory = pinnedData.AddrOfPinnedObject();
                var raw = device.CreateBuffer(desc, new SubresourceData[] { subRes });

                _buffer = new IndexBuffer(raw, format, 0);
            }
            finally
            {
                pinnedData.Free();
            }
        }

        #region - Properties -
        public IndexBuffer Buffer
        {
            get { return _buffer; }
        }
        #endregion

        public void Dispose()
        {
            if (_isDisposed)
            {
                return;
            }

            _isDisposed = true;

            if (_buffer.Buffer != null)
            {
                _buffer.Buffer.Dispose();
            }

            GC.SuppressFinalize(this);
        }
    }
}
