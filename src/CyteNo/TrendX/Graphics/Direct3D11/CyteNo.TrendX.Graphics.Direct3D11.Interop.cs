/*
 * Wraps native effect and thread-pump pointers in disposable managed classes that expose the
 * pointer both raw, for internal use, and as an IntPtr. An Effect builds its constant-buffer,
 * variable and technique collections the first time each is asked for, binds each to itself and
 * caches it. The stream overload of Create reads the stream into a byte array and passes it to the
 * byte-array overload. Both Dispose methods call Dispose(true) and then suppress finalization.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Resources;
using System.Runtime.ConstrainedExecution;
using System.Runtime.Serialization;
using System.Runtime.Versioning;
using System.Security.Permissions;
using Microsoft.WindowsAPICodePack.DirectX.Direct3D10;
using Microsoft.WindowsAPICodePack.DirectX.Direct3D11;
using U = Microsoft.WindowsAPICodePack.DirectX.Direct3D11.D3DDevice;

namespace CyteNo.TrendX.Graphics.Direct3D11
{
    public sealed partial class Effect : IDisposable
    {
        /// <summary>
        /// Set only by the private constructor; ComPointer and NativeInterface both return this
        /// address unchanged.
        /// </summary>
        unsafe NativeEffectHandle* nativeEffect;
        EffectConstantBufferCollection constantBuffers;
        EffectVariableCollection variables;
        EffectTechniqueCollection techniques;

        unsafe Effect(NativeEffectHandle* pointer)
        {
            nativeEffect = pointer;
        }

        internal unsafe NativeEffectHandle* ComPointer
        {
            get
            {
                return nativeEffect;
            }
        }

        public unsafe IntPtr NativeInterface
        {
            get
            {
                // Wraps the same address without copying what it points to, so a null pointer
                // gives IntPtr.Zero.
                IntPtr pointer = new IntPtr(nativeEffect);
                return pointer;
            }
        }

        public EffectConstantBufferCollection ConstantBuffers
        {
            get
            {
                // Built on first access and cached, so later reads return the same collection.
                if (constantBuffers == null)
                    constantBuffers = new EffectConstantBufferCollection(this);

                return constantBuffers;
            }
        }

        public EffectVariableCollection Variables
        {
            get
            {
                if (variables == null)
                    variables = new EffectVariableCollection(this);

                return variables;
            }
        }

        public EffectTechniqueCollection Techniques
        {
            get
            {
                if (techniques == null)
                    techniques = new EffectTechniqueCollection(this);

                return techniques;
            }
        }

        public static Effect Create(U device, Stream dataStream, EffectFlags fxFlags)
        {
            byte[] data;
            // Sizes the buffer from Length, so the stream must support Length; a 1,024-byte stream
            // gives a 1,024-byte array.
            int length = (int)dataStream.Length;
            data = new byte[length];
            dataStream.Read(data, 0, length);
            return Create(device, data, fxFlags);
        }

        public void Dispose()
        {
            Dispose(true);
            // Tells the runtime not to run this object's finalizer, because cleanup has already
            // run.
            GC.SuppressFinalize(this);
        }
    }

    public sealed partial class ThreadPump : IDisposable
    {
        unsafe NativeThreadPumpHandle* nativeThreadPump;

        /// <summary>
        /// Private, so instances come only from code inside this class.
        /// </summary>
        unsafe ThreadPump(NativeThreadPumpHandle* pointer)
        {
            nativeThreadPump = pointer;
        }

        internal unsafe NativeThreadPumpHandle* ComPointer
        {
            get
            {
                return nativeThreadPump;
            }
        }

        public unsafe IntPtr NativeInterface
        {
            get
            {
                IntPtr pointer = new IntPtr(nativeThreadPump);
                return pointer;
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}

/// <summary>
/// Serializable together with the protected constructor lets the exception be rebuilt from
/// SerializationInfo.
/// </summary>
[Serializable]
internal class ModuleLoadException : Exception
{
    /// <summary>
    /// An error message indicating that a nested exception occurred.
    /// </summary>
    public const string NestedExceptionMessage = "A nested exception occurred after the primary exception that caused the C++ module to fail to load.\n";

    /// <summary>
    /// Used when deserializing the exception.
    /// </summary>
    protected ModuleLoadException(SerializationInfo info, StreamingContext context) : base(info, context)
    {
    }

    public ModuleLoadException(string message, Exception innerException) : base(message, innerException)
    {
    }

    public ModuleLoadException(string message) : base(message)
    {
    }
}
