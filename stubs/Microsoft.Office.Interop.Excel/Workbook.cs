// Stand-in for Excel's Workbook automation object: an empty book.
namespace Microsoft.Office.Interop.Excel
{
	public class Workbook
	{
	}
}
