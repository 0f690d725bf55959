using System;

namespace CyteNo.TrendX.Graphics.Direct3D9
{
    /// <summary>
    /// Managed wrapper for the IDirect3DDevice9 interface.
    /// </summary>
    public unsafe partial class Device : IDisposable
    {
        /// <summary>
        /// Not wrapped.
        /// </summary>
        #region Internal Stuff

        private IDirect3DDevice9* native;
        private bool freeOnRelease;

        private LightCollection __lightCollection;		// Private field to store Lights.
        private ClipPlaneCollection __clipCollection;		// Private field to store ClipPlanes.
        private RenderState __renderState;			// Private field to store RenderState.
        private TextureStageCollection __textureStageCollection;	// Private field to store TextureStages.

        /// <summary>
        /// Takes the native device pointer as given and stores freeOnRelease beside it. No
        /// reference count is changed here.
        /// </summary>
        internal unsafe Device(IDirect3DDevice9* comPointer, bool freeOnRelease)
        {
            this.native = comPointer;
            this.freeOnRelease = freeOnRelease;
        }

        /// <summary>
        /// Leaves the native pointer null. Initialize must run before any member reaches the
        /// device.
        /// </summary>
        internal Device()
        {
        }

        /// <summary>
        /// Overwrites any earlier pointer and flag without touching the old device, so call it once
        /// per instance.
        /// </summary>
        internal unsafe void Initialize(IDirect3DDevice9* comPointer, bool freeOnRelease)
        {
            this.native = comPointer;
            this.freeOnRelease = freeOnRelease;
        }

        public unsafe IDirect3DDevice9* ComPointer { get { return native; } }

        #endregion

#region Properties
        
        /// <summary>
        /// Access the render targets.
        /// </summary>
        public void SetRenderTarget(Surface value)
        {
            // Binds render target index 0, the one every Direct3D 9 device has.
            this.SetRenderTarget(0, value);
        }

        /// <summary>
        /// Access the render targets.
        /// </summary>
        public Surface GetRenderTarget()
        {
            return this.GetRenderTarget(0);
        }

        /// <summary>
        /// Access the collection of lights.
        /// </summary>
        public LightCollection Lights
        {
            get
            {
                // Built on first read and cached, so all callers share one collection tied to this
                // device.
                if (__lightCollection == null)
                {
                    __lightCollection = new LightCollection(this);
                }
                return __lightCollection;
            }
        }

        /// <summary>
        /// Access the collection of clip planes.
        /// </summary>
        public ClipPlaneCollection ClipPlanes
        {
            get
            {
                if (__clipCollection == null)
                {
                    __clipCollection = new ClipPlaneCollection(this);
                }
                return __clipCollection;
            }
        }

        /// <summary>
        /// Access the render states.
        /// </summary>
        public RenderState RenderState
        {
            get
            {
                if (__renderState == null)
                {
                    __renderState = new RenderState(this);
                }
                return __renderState;
            }
        }

        /// <summary>
        /// Access the texture stage state.
        /// </summary>
        public TextureStageCollection TextureStages
        {
            get
            {
                if (__textureStageCollection == null)
                {
                    __textureStageCollection = new TextureStageCollection(this);
                }
                return __textureStageCollection;
            }
        }

#endregion

        #region Methods

        /// <summary>
        /// You should specify how large a vertex in VertexBuffer is.
        /// </summary>
        /// <param name="streamNumber"></param>
        /// <param name="streamData"></param>
        public void SetStreamSource<T>(uint streamNumber, VertexBuffer streamData) where T : struct
        {
            // Starts reading the stream at offset 0. T is passed on for the vertex size.
            this.SetStreamSource<T>(streamNumber, streamData, 0);
        }

        /// <summary>
        /// Assigns a vertex buffer to a device data stream.
        /// </summary>
        public void SetStreamSource(uint streamNumber, VertexBuffer streamData, uint index)
        {
            this.SetStreamSource(streamNumber, streamData, 0, index);
        }

        /// <summary>
        /// Retrieves a vertex buffer bound to the device.
        /// </summary>
        public VertexBuffer GetStreamSource<T>(uint streamNumber) where T : struct
        {
            uint index;
            return this.GetStreamSource<T>(streamNumber, out index);
        }

        public VertexBuffer GetStreamSource(uint streamNumber)
        {
            uint stride;
            uint index;
            return this.GetStreamSource(streamNumber, out stride, out index);
        }
        public VertexBuffer GetStreamSource(uint streamNumber, out uint index)
        {
            uint stride;
            return this.GetStreamSource(streamNumber, out index, out stride);
        }

        public Pool GetPoolEx(Pool pool)
        {
            // Direct3D 9Ex devices reject the managed pool, so it is mapped to the default pool.
            // The check compares the exact type, so a class derived from DeviceEx keeps Managed.
            // Other pools pass through unchanged.
            if (this.GetType().Equals(typeof(DeviceEx)) && pool.Equals(Pool.Managed))
            {
                pool = Pool.Default;
            }
            return pool;
        }
#endregion


#region Dispose

        /// <summary>
        /// Cleans up any resources being used.
        /// </summary>
        public void Dispose()
        {
            // Suppressing finalization after Dispose(true) keeps the cleanup from running a second
            // time.
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }
#endregion
    }
}
