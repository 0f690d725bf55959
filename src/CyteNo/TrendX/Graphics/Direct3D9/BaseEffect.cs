/*
 * Holds a native effect pointer and hands out parameter and technique collections. Each collection
 * is created from this object on first access and reused after that. Dispose runs the disposing
 * cleanup path, then suppresses finalization.
 */
using System;

namespace CyteNo.TrendX.Graphics.Direct3D9
{
    /// <summary>
    /// Managed wrapper for the ID3DXEffect interface.
    /// </summary>
    public unsafe abstract partial class BaseEffect : IDisposable
    {
        /// <summary>
        /// Not wrapped.
        /// </summary>
        #region Internal Stuff
        private ID3DXEffect* native;

        internal unsafe ID3DXEffect* ComPointer { get { return native; } }
        internal unsafe BaseEffect(ID3DXEffect* comPointer)
        {
            // The pointer is stored as given, with no null check.
            this.native = comPointer;
        }
        #endregion

        private EffectParameterCollection parameterCollection;
        private EffectTechniqueCollection techniqueCollection;
        #region Properties

        /// <summary>
        /// Access the parameters.
        /// </summary>
        public EffectParameterCollection Parameters
        {
            get
            {
                if (parameterCollection == null)
                {
                    // The collection is built once and cached, so every read of Parameters after
                    // the first returns the same instance.
                    parameterCollection = new EffectParameterCollection(this, null);
                }
                return parameterCollection;
            }
        }


        /// <summary>
        /// Access the effects techniques.
        /// </summary>
        public EffectTechniqueCollection Techniques
        {
            get
            {
                if (techniqueCollection == null)
                {
                    // The collection is bound to this effect; later reads reuse the cached object
                    // instead of building a new one.
                    techniqueCollection = new EffectTechniqueCollection(this);
                }
                return techniqueCollection;
            }
        }
        #endregion

        /// <summary>
        /// Cleans up any resources being used.
        /// </summary>
        #region Dispose
        public void Dispose()
        {
            // Cleanup runs with disposing set to true, and then the finalizer is skipped because
            // the work is already done.
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }
        #endregion
    }
}
