/*
 * Import command that passes parameter parsing unchanged to AvyeCommandBase and adds the same
 * disposal pattern. An explicit Dispose calls DestroyData and then suppresses finalization, while
 * the finalizer branch calls DestroyData and then calls base.Finalize inside a finally.
 */
using System.Runtime.InteropServices;
using System;
using System.Runtime.ExceptionServices;
using CyteNo.TrendX.DataConverter.ElriZa.Data;

namespace CyteNo.TrendX.DataConverter.Command
    {
        public class DwgImportCommand : AvyeCommandBase, IDisposable
        {
            public DwgImportCommand(IProgressHelper progressHelper) : base(progressHelper)
            {
            }

            private void DestroyOnDispose()
            {
                base.DestroyData();
            }

            private void DestroyOnFinalize()
            {
                base.DestroyData();
            }

            /// <summary>
            /// Returns whatever the base parser returns, and the bool is marshalled as a one-byte
            /// value.
            /// </summary>
            [return: MarshalAs(UnmanagedType.U1)]
            public override bool ParseParameters(ConverterParameters parametervalues)
            {
                return base.ParseParameters(parametervalues);
            }

            [HandleProcessCorruptedStateExceptions]
            protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool isDisposing)
            {
                bool flag = isDisposing;
                // True means an explicit Dispose call; otherwise this is the finalizer path, and
                // base.Finalize must still run.
                if (flag)
                {
                    DestroyOnDispose();
                }
                else
                {
                    try
                    {
                        DestroyOnFinalize();
                    }
                    finally
                    {
                        base.Finalize();
                    }
                }
            }

            public sealed override void Dispose()
            {
                this.Dispose(true);
                // Stops the finalizer from repeating DestroyData.
                GC.SuppressFinalize(this);
            }
        }
}
