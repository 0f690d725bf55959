// Stand-in for Excel's Workbooks collection: Add makes an empty book.
namespace Microsoft.Office.Interop.Excel
{
	public class Workbooks
	{
		public Workbook Add()
		{
			return new Workbook();
		}
	}
}
