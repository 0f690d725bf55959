using System;

namespace CyteNo.TrendX.Graphics.Direct3D9
{
    /// <summary>
    /// The techniques of an effect.
    /// </summary>
    public sealed unsafe class EffectTechniqueCollection
    {
        private readonly BaseEffect effect;

        internal EffectTechniqueCollection(BaseEffect effect)
        {
            this.effect = effect;
        }

        /// <summary>
        /// The technique of the name, or null where the effect has none.
        /// </summary>
        public EffectTechnique this[string name]
        {
            get { return this.Wrap(this.effect.ComPointer->GetTechniqueByName(name)); }
        }

        public EffectTechnique this[int index]
        {
            get { return this.Wrap(this.effect.ComPointer->GetTechnique((uint)index)); }
        }

        private EffectTechnique Wrap(IntPtr handle)
        {
            return handle == IntPtr.Zero ? null : new EffectTechnique(this.effect, handle);
        }
    }
}
