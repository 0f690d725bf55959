/*
 * Defines import and export commands on AvyeCommandBase that hand parameter parsing to the base
 * class unchanged and release data through the base DestroyData. Both classes have the same shape:
 * the public Dispose calls Dispose(true) and then suppresses finalization, and Dispose(bool)
 * reaches DestroyData through a private helper.
 */
using System;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using CyteNo.TrendX.DataConverter.ElriZa.Data;
using CyteNo.TrendX.DataConverter;

namespace CyteNo.TrendX.DataConverter.Command
{
    public class JwwImportCommand : AvyeCommandBase, IDisposable
    {
        public JwwImportCommand(IProgressHelper progressHelper) : base(progressHelper)
        {
        }

        /// <summary>
        /// U1 marshals the bool as a single byte at a native boundary. The base class does all the
        /// parsing, and its result is returned unchanged.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public override bool ParseParameters(ConverterParameters parametervalues)
        {
            return base.ParseParameters(parametervalues);
        }


        #region InternalMethods

        private void NativeDestroy()
        {
            DestroyData();
        }

        private void NativeDispose()
        {
            DestroyData();
        }

        [HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            // Both branches end in DestroyData, so the disposing flag picks which helper runs but
            // does not change the cleanup.
            if (disposing)
                NativeDestroy();
            else
            {
                NativeDispose();
            }
        }

        public sealed override void Dispose()
        {
            // Dispose(true) runs before SuppressFinalize, so finalization is waived only after the
            // cleanup returns without throwing.
            Dispose(true);
            GC.SuppressFinalize(this);
        }


        #endregion
    }

    public class JwwExportCommand : AvyeCommandBase, IDisposable
    {
        public JwwExportCommand(IProgressHelper progressHelper) : base(progressHelper)
        {
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public override bool ParseParameters(ConverterParameters parametervalues)
        {
            return base.ParseParameters(parametervalues);
        }


        #region InternalMethods

        private void NativeDestroy()
        {
            DestroyData();
        }

        private void NativeDispose()
        {
            DestroyData();
        }

        [HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            // As in the import command, both paths reach the same DestroyData call.
            if (disposing)
                NativeDestroy();
            else
            {
                NativeDispose();
            }
        }

        public sealed override void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }


        #endregion
    }
}
