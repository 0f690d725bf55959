using CyteNo.TrendX.VisualModel.Media;
using Xunit;

namespace CyteNo.TrendX.Tests.Media
{
	/// <summary>
	/// Printing picks its tool by the device type. Printing a sheet itself reads the paper's name
	/// (System.Printing) and shows the print dialog, so under Mono it is followed through the code only.
	/// </summary>
	public class PrintToolTests
	{
		sealed class OtherProperties : PrintProperties
		{
		}

		[Fact]
		public void GdiPrintToolTakesGdiPropertiesOnly()
		{
			PrintDeviceType saved = PrintTool.DeviceType;
			try {
				PrintTool.DeviceType = PrintDeviceType.Gdi;
				var tool = PrintTool.Create("job");
				Assert.IsType<PrintToolGdi>(tool);
				var properties = Assert.IsType<PrintPropertiesGdi>(tool.Properties);
				Assert.NotNull(properties.PageSettings);

				var given = new PrintPropertiesGdi();
				Assert.Same(given, PrintTool.Create("job", given).Properties);
				// Properties of another device's kind give way to the system's default printer settings.
				Assert.IsType<PrintPropertiesGdi>(PrintTool.Create("job", new OtherProperties()).Properties);

				PrintTool.DeviceType = (PrintDeviceType)(-1);
				Assert.Null(PrintTool.Create("job"));
			}
			finally {
				PrintTool.DeviceType = saved;
			}
		}
	}
}
