using System;
using System.Collections.Generic;
using System.IO;
using CyteNo.TrendX.DataConverter.Executioner;
using CyteNo.TrendX.VisualModel;
using Xunit;

namespace CyteNo.TrendX.Tests.DataConverter
{
	/// <summary>The conversion's attribute file: layer names, pens and line-end values (012's parsers).</summary>
	public class AttributeFileTests
	{
		private const string Attributes =
			"<?xml version=\"1.0\"?>\n" +
			"<LineAttribute>\n" +
			"  <Layer no=\"1\" name=\"walls\"/>\n" +
			"  <Layer no=\"2\" name=\"doors\"/>\n" +
			"  <Color no=\"1\" value=\"#FF0000\"/>\n" +
			"  <Color value=\"#0000FF\"/>\n" +
			"  <Width no=\"1\" value=\"0.35\"/>\n" +
			"  <Style no=\"1\" pattern=\"2,1\"/>\n" +
			"  <Style no=\"2\" pattern=\"0\"/>\n" +
			"  <Terminal radius=\"1.5\" length=\"3\" angle=\"30\" distance=\"0.5\"/>\n" +
			"</LineAttribute>\n";

		private static string Write(string text)
		{
			string path = ConverterTestModel.TempPath(".xml");
			File.WriteAllText(path, text);
			return path;
		}

		[Fact]
		public void LayerNamesAreReadByNumber()
		{
			var names = new Dictionary<int, string>();
			Assert.True(new LayerDataParser().ReadLayerNames(names, Write(Attributes)));
			Assert.Equal(new Dictionary<int, string> { { 1, "walls" }, { 2, "doors" } }, names);
		}

		[Fact]
		public void ARepeatedLayerNumberEndsTheRead()
		{
			string path = Write("<LineAttribute><Layer no=\"1\" name=\"a\"/><Layer no=\"1\" name=\"b\"/></LineAttribute>");
			Assert.Throws<ArgumentException>(() => new LayerDataParser().ReadLayerNames(new Dictionary<int, string>(), path));
		}

		[Fact]
		public void PensReplaceTheModelsAndPenZeroIsBlackAndThin()
		{
			var model = new Model();
			model.PenColorMap.Add(5, new PenColorItem { Color = 0xFF00FF00 });
			Assert.True(new DrawerMetaDataParser(false).ReadMetaData(model, null, Write(Attributes)));

			Assert.Equal(new uint[] { 0, 1, 2 }, model.PenColorMap.Keys);
			Assert.Equal(0xFF000000u, model.PenColorMap[0].Color);
			Assert.Equal(0xFFFF0000u, model.PenColorMap[1].Color);
			Assert.Equal(0xFF0000FFu, model.PenColorMap[2].Color);
			Assert.Equal(0.13, model.PenThicknessMap[0].Thickness);
			Assert.Equal(0.35, model.PenThicknessMap[1].Thickness);
			Assert.Equal(new[] { 2.0, 1.0 }, model.PenDashStyleMap[1].DashStyle);
			Assert.Null(model.PenDashStyleMap[2].DashStyle);
		}

		[Fact]
		public void LineEndValuesGoIntoTheConfigurationOnly()
		{
			var configuration = new ConverterConfiguration();
			new DrawerMetaDataParser(true).ReadMetaData(null, configuration, Write(Attributes));
			Assert.Equal((1.5, 3.0, 30.0, 0.5), (configuration.LineTermRadius, configuration.LineTermLength, configuration.LineTermAngle, configuration.LineTermDistance));
		}
	}
}
