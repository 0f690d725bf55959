namespace CyteNo.TrendX.Graphics.Direct3D9
{
    /// <summary>
    /// One pass of the technique an effect draws with, between Effect.Begin and Effect.End.
    /// </summary>
    public sealed unsafe class EffectPass
    {
        private readonly BaseEffect effect;
        private readonly uint index;

        internal EffectPass(BaseEffect effect, uint index)
        {
            this.effect = effect;
            this.index = index;
        }

        public void Begin()
        {
            Direct3DException.Check(this.effect.ComPointer->BeginPass(this.index));
        }

        public void End()
        {
            Direct3DException.Check(this.effect.ComPointer->EndPass());
        }
    }
}
