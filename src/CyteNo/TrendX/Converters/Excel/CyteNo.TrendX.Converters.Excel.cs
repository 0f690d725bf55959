/*
 * Keeps a native dispatch object pointer for an Excel COM wrapper, built in the constructor
 * through the abstract MakeDefaultDisp that derived classes supply, together with a last error
 * message set from a managed string or a null-terminated char buffer. IsInvalidObject reads that
 * pointer to report whether the object is usable, and Dispose hands off to the Dispose(bool)
 * overload. A separate serializable exception carries messages about a C++ module failing to load.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;

namespace CyteNo.TrendX.Converters.Excel
{
    public abstract partial class ExcelComObjectBase : IDisposable
    {
        private unsafe DispatchObject* dispatchObject;

        private string errorMessage;

        internal abstract unsafe DispatchObject* MakeDefaultDisp(DispatchObject* memory);

        [return: MarshalAs(UnmanagedType.U1)]
        internal abstract unsafe bool CheckDisp(DispatchInterface* pDisp);

        internal unsafe ExcelComObjectBase()
        {
            DispatchObject* memory = (DispatchObject*)Module1.ᜀ(4u);
            // The flag stays false only if MakeDefaultDisp throws, and then the finally block
            // passes memory to Module1.ᜂ before the exception propagates.
            bool constructed = false;
            DispatchObject* created;
            try
            {
                // A null memory pointer skips MakeDefaultDisp and leaves dispatchObject null,
                // which IsInvalidObject reports as invalid.
                created = memory != null ? MakeDefaultDisp(memory) : null;
                constructed = true;
            }
            finally
            {
                if (!constructed)
                {
                    Module1.ᜂ((void*)memory);
                }
            }
            dispatchObject = created;
        }

        internal unsafe void SetErrorFromChars(char* message)
        {
            errorMessage = new string(message);
        }

        internal void SetErrorMessage(string message)
        {
            errorMessage = message;
        }

        public unsafe bool IsInvalidObject
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                DispatchObject* current = dispatchObject;
                if (current == null)
                {
                    return true;
                }
                // A non-null object whose first 32-bit field is zero also counts as invalid.
                return *(int*)current == 0;
            }
        }

        public string ErrorMessage
        {
            get
            {
                return errorMessage;
            }
        }

        public void Dispose()
        {
            Dispose(true);
            // Suppressing finalization after Dispose(true) keeps the finalizer from running for
            // this object.
            GC.SuppressFinalize(this);
        }
    }
}

[Serializable]
internal class CppModuleLoadException : Exception
{
    public const string NestedExceptionMessage = "A nested exception occurred after the primary exception that caused the C++ module to fail to load.\n";

    protected CppModuleLoadException(SerializationInfo info, StreamingContext context) : base(info, context)
    {
    }

    public CppModuleLoadException(string message, Exception innerException) : base(message, innerException)
    {
    }

    public CppModuleLoadException(string message) : base(message)
    {
    }
}
