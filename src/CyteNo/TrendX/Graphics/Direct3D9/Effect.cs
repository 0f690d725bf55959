using System;
using System.IO;

namespace CyteNo.TrendX.Graphics.Direct3D9
{
    /// <summary>
    /// Managed wrapper for the ID3DXEffect interface: the calls that draw with an effect.
    /// </summary>
    public sealed unsafe class Effect : BaseEffect
    {
        private EffectTechnique technique;

        private Effect(ID3DXEffect* comPointer)
            : base(comPointer)
        {
        }

        /// <summary>
        /// Creates an effect from the compiled or source bytes that the stream holds
        /// (D3DXCreateEffect).
        /// </summary>
        public static Effect Create(Device device, Stream stream, FxFlags flags)
        {
            if (stream == null)
            {
                throw new ArgumentNullException("stream");
            }
            byte[] data;
            using (var memory = new MemoryStream())
            {
                stream.CopyTo(memory);
                data = memory.ToArray();
            }
            ID3DXEffect* effect;
            ID3DXBuffer* errors;
            int result;
            fixed (byte* bytes = data)
            {
                result = Direct3D9NativeMethods.D3DXCreateEffect(device.ComPointer, bytes, (uint)data.Length, IntPtr.Zero, IntPtr.Zero, (uint)flags, null, out effect, out errors);
            }
            if (errors != null)
            {
                new Buffer(errors).Dispose();
            }
            Direct3DException.Check(result);
            return new Effect(effect);
        }

        /// <summary>
        /// The technique that Begin draws with.
        /// </summary>
        public EffectTechnique Technique
        {
            get
            {
                return this.technique;
            }
            set
            {
                Direct3DException.Check(this.ComPointer->SetTechnique(value.Handle));
                this.technique = value;
            }
        }

        /// <summary>
        /// Starts drawing with the technique; returns the number of its passes.
        /// </summary>
        public int Begin()
        {
            uint passes;
            Direct3DException.Check(this.ComPointer->Begin(out passes, 0u));
            return (int)passes;
        }

        /// <summary>
        /// Hands the parameter values set since the pass began to the device.
        /// </summary>
        public void CommitChanges()
        {
            Direct3DException.Check(this.ComPointer->CommitChanges());
        }

        public void End()
        {
            Direct3DException.Check(this.ComPointer->End());
        }
    }
}
