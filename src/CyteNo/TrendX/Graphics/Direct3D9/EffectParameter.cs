using System;

namespace CyteNo.TrendX.Graphics.Direct3D9
{
    /// <summary>
    /// One parameter of an effect.
    /// </summary>
    public sealed unsafe class EffectParameter
    {
        private readonly BaseEffect effect;

        internal EffectParameter(BaseEffect effect, IntPtr handle)
        {
            this.effect = effect;
            this.Handle = handle;
        }

        internal IntPtr Handle { get; private set; }

        /// <summary>
        /// Sets a value of plain data: a number, a vector, a colour or a matrix.
        /// </summary>
        public void SetValue<T>(T value) where T : unmanaged
        {
            Direct3DException.Check(this.effect.ComPointer->SetValue(this.Handle, &value, (uint)sizeof(T)));
        }

        /// <summary>
        /// Sets a boolean, which an effect holds in four bytes.
        /// </summary>
        public void SetValue(bool value)
        {
            this.SetValue(value ? 1 : 0);
        }

        public void SetValue(Texture value)
        {
            Direct3DException.Check(this.effect.ComPointer->SetTexture(this.Handle, value == null ? null : (IDirect3DTexture9*)value.ComPointer));
        }
    }
}
