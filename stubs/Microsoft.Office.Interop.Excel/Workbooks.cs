// Stand-in for Excel's Workbooks collection: Add makes an empty book and keeps it.
using System.Collections.Generic;

namespace Microsoft.Office.Interop.Excel
{
	public class Workbooks
	{
		private readonly List<Workbook> books = new List<Workbook>();

		public int Count { get { return books.Count; } }

		public Workbook Add()
		{
			var book = new Workbook();
			books.Add(book);
			return book;
		}
	}
}
