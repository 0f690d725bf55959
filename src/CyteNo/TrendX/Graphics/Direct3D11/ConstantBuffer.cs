/*
 * Creates a Direct3D 11 constant buffer sized exactly to the marshalled layout of T and uploads
 * whole values of T into it. One flag chooses dynamic, CPU-writable usage or default usage in the
 * constructor, and SetData reads the same stored flag to pick the matching upload route, so the
 * two always agree.
 */
using System;
using System.Runtime.InteropServices;
using Microsoft.WindowsAPICodePack.DirectX.Direct3D11;

namespace CyteNo.TrendX.Graphics.Direct3D11
{
    public sealed class ConstantBuffer<T> : IDisposable where T : struct
    {
        readonly bool _optimises4cpu;
        bool _isDisposed;

        D3DBuffer _buffer;

        public ConstantBuffer(D3DDevice device, bool optimizesForCpu)
        {
            _optimises4cpu = optimizesForCpu;

            var dataSize = (uint)Marshal.SizeOf(typeof(T));

            // The marshalled size must be a multiple of 16 bytes and no larger than the
            // constant-buffer element count times 16; a 64-byte struct passes, a 20-byte one
            // throws.
            if (dataSize > Direct3DConstants.ReqConstantBufferElementCount * 16 || dataSize % 16 != 0)
            {
                throw new ArgumentException(ResourceUtility.GetText(@"ConstantBufferDataSizeLimit", 1));
            }

            var desc = new BufferDescription();

            desc.ByteWidth = dataSize;
            desc.BindingOptions = BindingOptions.ConstantBuffer;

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

            Buffer = device.CreateBuffer(desc);
        }

        #region - Properties -
        public D3DBuffer Buffer
        {
            get { return _buffer; }
            private set { _buffer = value; }
        }
        #endregion

        public void SetData(DeviceContext context, T data)
        {
            // Dynamic buffers are written through UpdateResource with a false final flag;
            // default-usage buffers have no CPU access, so they take the UpdateSubresource route.
            if (_optimises4cpu)
            {
                DeviceContextExtensions.UpdateResource<T>(context, Buffer, data, false);
            }
            else
            {
                ResourceUtility.UpdateSubresource<T>(context, Buffer, data, 0, 0);
            }
        }

        void _dispose(bool disposing)
        {
            if (disposing)
            {
                if (Buffer != null)
                {
                    Buffer.Dispose();
                    Buffer = null;
                }
            }
        }

        public void Dispose()
        {
            if (_isDisposed)
            {
                return;
            }

            // The flag is set before releasing, so repeated calls return early and the buffer is
            // disposed only once.
            _isDisposed = true;

            _dispose(true);

            GC.SuppressFinalize(this);
        }
    }
}
