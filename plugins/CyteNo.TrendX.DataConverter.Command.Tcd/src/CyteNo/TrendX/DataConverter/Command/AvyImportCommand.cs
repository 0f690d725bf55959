using System;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using CyteNo.TrendX.DataConverter.ElriZa.Data;
using CyteNo.TrendX.DataConverter;

namespace CyteNo.TrendX.DataConverter.Command
{
    /// <summary>
    /// Import command for AVY drawings (.avy); parameter parsing and reading are left to the base class, and this
    /// type only adds release of the native conversion data.
    /// </summary>
    public class AvyImportCommand : AvyeCommandBase, IDisposable
    {
        public AvyImportCommand(IProgressHelper progressHelper) : base(progressHelper)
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
