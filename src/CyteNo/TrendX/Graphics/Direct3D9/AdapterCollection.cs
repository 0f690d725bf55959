using System.Collections;
using System.Collections.Generic;

namespace CyteNo.TrendX.Graphics.Direct3D9
{
    /// <summary>
    /// The adapters of a <see cref="Direct3D"/> object, in their ordinal order.
    /// </summary>
    public sealed unsafe class AdapterCollection : IEnumerable<Adapter>
    {
        private readonly Direct3D direct3D;

        internal AdapterCollection(Direct3D direct3D)
        {
            this.direct3D = direct3D;
        }

        public int Count
        {
            get { return (int)this.direct3D.ComPointer->GetAdapterCount(); }
        }

        public Adapter this[int index]
        {
            get { return new Adapter(this.direct3D, (uint)index); }
        }

        public IEnumerator<Adapter> GetEnumerator()
        {
            for (var i = 0; i < this.Count; i++)
            {
                yield return this[i];
            }
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return this.GetEnumerator();
        }
    }
}
