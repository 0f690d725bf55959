using System;
using System.Collections.Generic;

namespace CyteNo.TrendX.Graphics.Direct3D9
{
    /// <summary>
    /// One technique of an effect.
    /// </summary>
    public sealed unsafe class EffectTechnique
    {
        private readonly BaseEffect effect;
        private EffectPass[] passes;

        internal EffectTechnique(BaseEffect effect, IntPtr handle)
        {
            this.effect = effect;
            this.Handle = handle;
        }

        internal IntPtr Handle { get; private set; }

        /// <summary>
        /// The passes of the technique, in the order they are drawn.
        /// </summary>
        public IList<EffectPass> Passes
        {
            get
            {
                if (this.passes == null)
                {
                    D3DXTECHNIQUE_DESC description;
                    Direct3DException.Check(this.effect.ComPointer->GetTechniqueDesc(this.Handle, out description));
                    var passes = new EffectPass[description.Passes];
                    for (var i = 0u; i < passes.Length; i++)
                    {
                        passes[i] = new EffectPass(this.effect, i);
                    }
                    this.passes = passes;
                }
                return Array.AsReadOnly(this.passes);
            }
        }
    }
}
