using Microsoft.VisualBasic;

namespace CyteNo.TrendX.Converters.Excel.Book
{
    /// <summary>
    /// An Excel workbook: a new book of the Excel application that CreateObject starts.
    /// </summary>
    public sealed class ExcelBook : ExcelComObjectBase
    {
        internal override unsafe DispatchObject* MakeDefaultDisp(DispatchObject* memory)
        {
            var application = (Microsoft.Office.Interop.Excel.Application)Interaction.CreateObject("Excel.Application");
            return DispatchObject.Hold(memory, application.Workbooks.Add());
        }

        internal override unsafe bool CheckDisp(DispatchInterface* pDisp)
        {
            return pDisp != null && DispatchObject.Target((DispatchObject*)pDisp) != null;
        }
    }
}
