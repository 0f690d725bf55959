using System;

namespace CyteNo.TrendX.Converters.Excel
{
    public abstract partial class ExcelComObjectBase
    {
        /// <summary>
        /// Lets go of the automation object and frees its holder; a second call does nothing.
        /// </summary>
        protected virtual unsafe void Dispose(bool disposing)
        {
            DispatchObject* current = dispatchObject;
            if (current != null)
            {
                dispatchObject = null;
                DispatchObject.Release(current);
                Module1.ᜂ(current);
            }
        }

        ~ExcelComObjectBase()
        {
            Dispose(false);
        }
    }
}
