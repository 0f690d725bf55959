using CyteNo.TrendX.Graphics.Direct3D;
using Xunit;

namespace CyteNo.TrendX.Tests.Graphics.Direct3D
{
	public class ConverterTests
	{
		[Fact]
		public void ArgbColorBecomesChannelsFromZeroToOne()
		{
			var color = ColorConverter.ToDirect3DColor(0x80FF4000u);

			Assert.Equal(new[] { 1f, 64f / 255f, 0f, 128f / 255f }, new[] { color.R, color.G, color.B, color.A });
		}
	}
}
