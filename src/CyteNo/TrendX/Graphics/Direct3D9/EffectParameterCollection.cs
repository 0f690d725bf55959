using System;

namespace CyteNo.TrendX.Graphics.Direct3D9
{
    /// <summary>
    /// The parameters of an effect, or the members of one parameter.
    /// </summary>
    public sealed unsafe class EffectParameterCollection
    {
        private readonly BaseEffect effect;
        private readonly EffectParameter parent;

        /// <summary>
        /// parent is null for the top-level parameters of the effect.
        /// </summary>
        internal EffectParameterCollection(BaseEffect effect, EffectParameter parent)
        {
            this.effect = effect;
            this.parent = parent;
        }

        /// <summary>
        /// The parameter of the name, or null where the effect has none.
        /// </summary>
        public EffectParameter this[string name]
        {
            get
            {
                var handle = this.effect.ComPointer->GetParameterByName(this.parent == null ? IntPtr.Zero : this.parent.Handle, name);
                return handle == IntPtr.Zero ? null : new EffectParameter(this.effect, handle);
            }
        }
    }
}
