using System.IO;
using CyteNo.TrendX.DataConverter;

namespace CyteNo.TrendX.Tests.DataConverter
{
	/// <summary>An empty conversion model and parameters pointing at a file of the test.</summary>
	internal static class ConverterTestModel
	{
		public static dcModel NewModel()
		{
			return new dcModel
			{
				LayerMap = new dcLayerMap(),
				PenColorMap = new dcPenColorMap(),
				PenDashStyleMap = new dcPenDashStyleMap(),
				PenThicknessMap = new dcPenThicknessMap(),
				UserLayer0Map = new dcLayerMap(),
				UserLayer1Map = new dcLayerMap(),
				LayerSetMap = new dcLayerSetMap(),
			};
		}

		public static ConverterParameters NewParameters(dcModel model, string path)
		{
			return new ConverterParameters { Model = model, TargetPath = path };
		}

		public static string TempPath(string extension)
		{
			return Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + extension);
		}
	}
}
