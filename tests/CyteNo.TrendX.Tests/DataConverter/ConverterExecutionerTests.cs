using System.IO;
using CyteNo.TrendX.DataConverter.Executioner;
using CyteNo.TrendX.VisualModel;
using Xunit;

namespace CyteNo.TrendX.Tests.DataConverter
{
	/// <summary>
	/// 012's conversion: <see cref="ConverterExecutioner"/>, the reader it falls back on and the ArenaX 2D
	/// producer. Past an empty path, Execute makes its model (MyModel), whose white background is a WPF
	/// colour that Mono can't load, so the reader and the producer are run here on a model with the
	/// same section 0.
	/// </summary>
	public class ConverterExecutionerTests
	{
		[Fact]
		public void EmptyInputPathGivesMinusOne()
		{
			string readError = "", imageError = "", exportError = "";
			Assert.Equal(-1, ConverterExecutioner.Execute(new ConverterConfiguration(), ref readError, ref imageError, ref exportError));
		}

		[Fact]
		public void DrawingReadThroughTheStandInStopsAtTheExportersDescription()
		{
			var model = new Model();
			model.SectionMap[0u] = new Section();
			model.RootSectionKey = 0u;
			string error = "";
			var reader = new ECDConverter();
			Assert.Equal(-1, reader.ReadData(ConverterTestModel.TempPath(".txt"), model, new ConverterConfiguration(), ref error));

			string input = ConverterTestModel.TempPath(".tcd");
			File.WriteAllBytes(input, new byte[] { 1 });
			string attributes = ConverterTestModel.TempPath(".xml");
			File.WriteAllText(attributes, "<?xml version=\"1.0\"?>\n<LineAttribute>\n  <Layer no=\"1\" name=\"walls\"/>\n</LineAttribute>\n");
			var configuration = new ConverterConfiguration { InputFilePath = input, ConvertAttributePath = attributes };
			Assert.Equal(ConverterExecuteErrorInfo.NOERROR, reader.ReadData(input, model, configuration, ref error));
			Assert.Equal("walls", model.LayerMap[0u].Name);

			string output = PathUtility.CreateArena2DPath(input);
			Assert.Equal(-203, Arena2DProducer.ExportArea2D(output, model, ref error));
			Assert.StartsWith("M:CyteNo.TrendX.VisualModel.FileConverters.ArenaX2D.ArenaX2DModelExporter.invalid_file", error);
			Assert.False(File.Exists(output));
		}
	}
}
