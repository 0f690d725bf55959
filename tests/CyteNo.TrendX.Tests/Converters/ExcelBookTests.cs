using CyteNo.TrendX.Converters.Excel.Book;
using Xunit;

namespace CyteNo.TrendX.Tests.Converters
{
	public class ExcelBookTests
	{
		[Fact]
		public void BookHoldsTheWorkbookOfTheApplicationUntilDisposed()
		{
			var book = new ExcelBook();
			Assert.False(book.IsInvalidObject);
			book.Dispose();
			Assert.True(book.IsInvalidObject);
			book.Dispose();
		}
	}
}
