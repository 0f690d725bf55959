/*
 * Export command that adds disposal on top of AvyeCommandBase and exposes a static list of six
 * AutoCAD format labels, filled once by the static constructor. Both disposal paths end in
 * DestroyData: Dispose() runs it directly and then suppresses finalization, while the false branch
 * of Dispose(bool) runs it and then the base finalizer.
 */
using System;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using CyteNo.TrendX.DataConverter.ElriZa.Data;

namespace CyteNo.TrendX.DataConverter.Command
    {
        public class DwgExportCommand : AvyeCommandBase, IDisposable
        {
            public DwgExportCommand(IProgressHelper progressHelper) : base(progressHelper)
            {
            }

            /// <summary>
            /// Public and writable, so every caller shares the one array and can change its
            /// entries.
            /// </summary>
            public static string[] ExportVersions;

            static DwgExportCommand()
            {
                string[] array = new string[6];
                array[0] = "AutoCAD R12";
                array[1] = "AutoCAD R13";
                array[2] = "AutoCAD R14";
                array[3] = "AutoCAD 2000";
                array[4] = "AutoCAD 2004";
                array[5] = "AutoCAD 2007";
                DwgExportCommand.ExportVersions = array;
            }

            private void DestroyOnDispose()
            {
                base.DestroyData();
            }

            private void DestroyOnFinalize()
            {
                base.DestroyData();
            }

            [HandleProcessCorruptedStateExceptions]
            protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool isDisposing)
            {
                bool flag = isDisposing;
                if (flag)
                {
                    DestroyOnDispose();
                }
                else
                {
                    // The finally makes base.Finalize run even if DestroyData throws during
                    // finalization.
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
                // Keeps the finalizer from calling DestroyData a second time after an explicit
                // Dispose.
                GC.SuppressFinalize(this);
            }
        }
}
