// Stand-in for Excel's Application automation object: it holds its Workbooks collection, nothing more.
using System.Runtime.InteropServices;

namespace Microsoft.Office.Interop.Excel
{
	[ProgId("Excel.Application")]
	public class Application
	{
		public Workbooks Workbooks { get; } = new Workbooks();
	}
}
