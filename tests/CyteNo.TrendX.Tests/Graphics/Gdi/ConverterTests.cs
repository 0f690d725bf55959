using CyteNo.TrendX.Graphics.Gdi;
using Xunit;

namespace CyteNo.TrendX.Tests.Graphics.Gdi
{
	public class ConverterTests
	{
		[Fact]
		public void ArgbColorBecomesGdiColor()
		{
			var color = ColorConverter.ToGdiColor(0x80FF4000u);

			Assert.Equal(new[] { 128, 255, 64, 0 }, new int[] { color.A, color.R, color.G, color.B });
		}
	}
}
