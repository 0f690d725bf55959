using System.Collections.Generic;
using System.IO;
using System.Linq;
using CyteNo.TrendX.DataConverter;
using Xunit;

namespace CyteNo.TrendX.Tests.DataConverter
{
	public class ConverterPackageTests
	{
		private const string Jww = "CyteNo.TrendX.DataConverter.Command.Jww.dll";
		private const string Tcd = "CyteNo.TrendX.DataConverter.Command.Tcd.dll";
		private const string Dwg = "CyteNo.TrendX.DataConverter.Command.Dwg.dll";

		private static ConverterPackage Package(string assembly, string className)
		{
			var package = new ConverterPackage();
			package.CreateCommand(assembly, "CyteNo.TrendX.DataConverter.Command." + className, null);
			return package;
		}

		private static List<dcElement> Import(string assembly, string className, ConverterParameters parameters)
		{
			using (ImportTools tools = Package(assembly, className).ExecuteImport(parameters))
			{
				Assert.NotNull(tools);
				Assert.True(tools.Open());
				var elements = tools.Elements().ToList();
				Assert.True(tools.Close());
				return elements;
			}
		}

		[Theory]
		[InlineData(Jww, "JwwImportCommand", ".jww")]
		[InlineData(Dwg, "DwgImportCommand", ".dwg")]
		[InlineData(Tcd, "TcdImportCommand", ".tcd")]
		[InlineData(Tcd, "AvyImportCommand", ".avy")]
		public void PlugInLoadedByNameReadsAnEmptyDrawingFromTheStandIn(string assembly, string className, string extension)
		{
			string path = ConverterTestModel.TempPath(extension);
			File.WriteAllBytes(path, new byte[] { 1, 2, 3 });
			dcModel model = ConverterTestModel.NewModel();
			var parameters = ConverterTestModel.NewParameters(model, path);

			Assert.Empty(Import(assembly, className, parameters));
			Assert.Empty(model.LayerMap);
			Assert.Equal(new double[4], parameters.EffectiveArea2DRect);
		}

		[Fact]
		public void ImportOfAMissingFileOrWithoutModelGivesNoImporter()
		{
			var missing = ConverterTestModel.NewParameters(ConverterTestModel.NewModel(), ConverterTestModel.TempPath(".jww"));
			Assert.Null(Package(Jww, "JwwImportCommand").ExecuteImport(missing));

			string path = ConverterTestModel.TempPath(".jww");
			File.WriteAllText(path, "");
			Assert.Null(Package(Jww, "JwwImportCommand").ExecuteImport(new ConverterParameters { TargetPath = path }));
		}

		private static dcVector2 V(double x, double y) { return new dcVector2 { X = x, Y = y }; }

		private static dcPolyCurveArea2D Area(params dcVector2[] points)
		{
			return new dcPolyCurveArea2D { Points = points.Select(p => new dcPolyCurvePoint2D { Position = p, Type = dcPolyCurvePointType2D.Line }).ToArray() };
		}

		private static List<dcElement> Drawing()
		{
			var hole = Area(V(1, 1), V(2, 1), V(2, 2));
			hole.Points[1].Type = dcPolyCurvePointType2D.NegativeArc;
			return new List<dcElement>
			{
				new dcLine2DElement { Header = new dcElementHeader { Layer = 1, UserLayer0 = 4 }, PenColor = 3, PenDashStyle = 70, PenThickness = 40, Line = new dcLine2D { Origin = V(1, 2), Vector = V(3, 4) } },
				new dcArc2DElement { PenColor = 2, Arc = new dcArc2D { Center = V(5, 6), Radius = 7, Trim = new dcAngleRange { Origin = 0.5, Size = 1.5 } } },
				new dcHoledPolyCurveArea2DElement
				{
					Material = new dcSolidMaterial(0xFF112233),
					HoledPolyCurveArea = new dcHoledPolyCurveArea2D { Frame = Area(V(0, 0), V(10, 0), V(10, 10)), Holes = new[] { hole } },
				},
				new dcText2DElement { Text = "text 文字", Font = new dcFont { FamilyName = "Sans", Size = 2.5, PenColor = 5 }, Alignment = dcTextAlignment.BottomCenter, AlignmentRect = new dcRotatedRect2D { Origin = V(1, 1), Size = V(4, 1), Angle = 0.25 } },
				new dcLineDimension2DElement
				{
					Line = new dcLine2D { Origin = V(0, 0), Vector = V(10, 0) },
					Component = dcDimensionComponents2D.Terminals | dcDimensionComponents2D.Text,
					Terminal0 = new dcDimensionTerminal2DElementComponent { Type = dcTerminalType.FrameArrow },
					Terminal1 = new dcDimensionTerminal2DElementComponent { Type = dcTerminalType.Dot },
					Text = new dcText2DElementComponent { Text = "10", AlignmentRect = new dcRotatedRect2D { Origin = V(4, 0), Size = V(2, 1) } },
				},
				new dcFigure2DElement { Name = "figure", Uniform = dcElementUniform.PenColor, CoordinateSystem = new dcCoordinateSystem2D { Origin = V(1, 1), Scaling = V(2, 2) } },
			};
		}

		[Fact]
		public void DrawingWrittenByTheExportCommandIsReadBackByTheImportCommand()
		{
			string path = ConverterTestModel.TempPath(".jww");
			dcModel source = ConverterTestModel.NewModel();
			source.LayerMap.Add(new dcLayerItem { Name = "walls", Color = 0xFF0000FF, IsVisible = true, IsSnappable = false, IsSearchable = true });
			source.PenColorMap.Add(new dcPenColorItem { Color = 0xFF00FF00 });
			source.PenDashStyleMap.Add(new dcPenDashStyleItem { DashStyle = new double[] { 2, 1 } });
			using (ExportTools tools = Package(Jww, "JwwExportCommand").ExecuteExport(ConverterTestModel.NewParameters(source, path)))
			{
				Assert.True(tools.Open());
				Drawing().ForEach(tools.AddElement);
				Assert.True(tools.Close());
			}

			dcModel target = ConverterTestModel.NewModel();
			var parameters = ConverterTestModel.NewParameters(target, path);
			parameters.LayerConversion = parameters.PenColorConversion = parameters.LinetypeConversion = ConverterParameters.ConversionType.AppendAll;
			parameters.IsMetaElementIgnored = false;
			parameters.Scaled = 1.0;
			var read = Import(Jww, "JwwImportCommand", parameters);

			Assert.Equal("walls", target.LayerMap[0].Name);
			Assert.False(target.LayerMap[0].IsSnappable);
			Assert.Equal(0xFF00FF00, target.PenColorMap[0].Color);
			Assert.Equal(new double[] { 2, 1 }, target.PenDashStyleMap[0].DashStyle);

			Assert.Equal(Drawing().Select(e => e.GetType()), read.Select(e => e.GetType()));
			var line = (dcLine2DElement)read[0];
			Assert.Equal(new dcElementHeader { Layer = 1, UserLayer0 = 4 }, line.Header);
			Assert.Equal((3u, 70u, 40u), (line.PenColor, line.PenDashStyle, line.PenThickness));
			Assert.Equal(V(3, 4), line.Line.Vector);
			var arc = (dcArc2DElement)read[1];
			Assert.Equal((7.0, 0.5, 1.5), (arc.Arc.Radius, arc.Arc.Trim.Origin, arc.Arc.Trim.Size));
			var area = (dcHoledPolyCurveArea2DElement)read[2];
			Assert.Equal(0xFF112233, ((dcSolidMaterial)area.Material).Color);
			Assert.Equal(V(10, 10), area.HoledPolyCurveArea.Frame.Points[2].Position);
			Assert.Equal(dcPolyCurvePointType2D.NegativeArc, area.HoledPolyCurveArea.Holes[0].Points[1].Type);
			var text = (dcText2DElement)read[3];
			Assert.Equal(("text 文字", "Sans", 2.5, 5u), (text.Text, text.Font.FamilyName, text.Font.Size, text.Font.PenColor));
			Assert.Equal(0.25, text.AlignmentRect.Angle);
			var dimension = (dcLineDimension2DElement)read[4];
			Assert.Equal((dcTerminalType.FrameArrow, dcTerminalType.Dot), (dimension.Terminal0.Type, dimension.Terminal1.Type));
			Assert.Equal(dcDimensionComponents2D.Terminals | dcDimensionComponents2D.Text, dimension.Component);
			Assert.Equal("10", dimension.Text.Text);
			var figure = (dcFigure2DElement)read[5];
			Assert.Equal(("figure", dcElementUniform.PenColor), (figure.Name, figure.Uniform));
			Assert.Equal(V(2, 2), figure.CoordinateSystem.Scaling);
		}

		[Fact]
		public void DrawingExportedThroughAPlugInReadsBackWithEachElementsOwnLayerAndPen()
		{
			// Every table is filled out of key order, so neither the keys nor the order of adding are positions.
			dcModel source = ConverterTestModel.NewModel();
			source.LayerMap.Add(2u, new dcLayerItem { Name = "upper" });
			source.LayerMap.Add(1u, new dcLayerItem { Name = "ground" });
			source.PenColorMap.Add(2u, new dcPenColorItem { Color = 0xFF0000FF });
			source.PenColorMap.Add(1u, new dcPenColorItem { Color = 0xFF00FF00 });
			source.PenDashStyleMap.Add(2u, new dcPenDashStyleItem { DashStyle = new double[] { 4, 1 } });
			source.PenDashStyleMap.Add(1u, new dcPenDashStyleItem { DashStyle = new double[] { 2, 1 } });
			source.PenThicknessMap.Add(2u, new dcPenThicknessItem { Thickness = 0.5 });
			source.PenThicknessMap.Add(1u, new dcPenThicknessItem { Thickness = 0.25 });
			string path = ConverterTestModel.TempPath(".dwg");
			using (ExportTools tools = Package(Dwg, "DwgExportCommand").ExecuteExport(ConverterTestModel.NewParameters(source, path)))
			{
				Assert.True(tools.Open());
				tools.AddElement(new dcPolyline2DElement { Header = new dcElementHeader { Layer = 1 }, PenColor = 2, PenDashStyle = 2, PenThickness = 2, Polyline = new dcPolyline2D { Points = new[] { V(0, 0), V(1, 1) } } });
				tools.AddElement(new dcCircle2DElement { Header = new dcElementHeader { Layer = 2 }, PenColor = 1, PenDashStyle = 1, PenThickness = 1, Circle = new dcCircle2D { Center = V(0, 0), Radius = 1 } });
				Assert.True(tools.Close());
			}

			dcModel target = ConverterTestModel.NewModel();
			var parameters = ConverterTestModel.NewParameters(target, path);
			parameters.LayerConversion = parameters.PenColorConversion = parameters.LinetypeConversion = parameters.PenThicknessConversion = ConverterParameters.ConversionType.AppendAll;
			var read = Import(Dwg, "DwgImportCommand", parameters);

			var polyline = (dcPolyline2DElement)read[0];
			Assert.Equal(("ground", (uint?)0xFF0000FF, (double?)4.0, (double?)0.5), (target.LayerMap[polyline.Header.Layer]?.Name, target.PenColorMap[polyline.PenColor]?.Color, target.PenDashStyleMap[polyline.PenDashStyle]?.DashStyle[0], target.PenThicknessMap[polyline.PenThickness]?.Thickness));
			var circle = (dcCircle2DElement)read[1];
			Assert.Equal(("upper", (uint?)0xFF00FF00, (double?)2.0, (double?)0.25), (target.LayerMap[circle.Header.Layer]?.Name, target.PenColorMap[circle.PenColor]?.Color, target.PenDashStyleMap[circle.PenDashStyle]?.DashStyle[0], target.PenThicknessMap[circle.PenThickness]?.Thickness));
		}

		[Fact]
		public void OverloadedLayersTakeTheTargetsKeysInOrder()
		{
			dcModel source = ConverterTestModel.NewModel();
			source.LayerMap.Add(1u, new dcLayerItem { Name = "ground" });
			source.LayerMap.Add(2u, new dcLayerItem { Name = "upper" });
			string path = ConverterTestModel.TempPath(".dwg");
			using (ExportTools tools = Package(Dwg, "DwgExportCommand").ExecuteExport(ConverterTestModel.NewParameters(source, path)))
			{
				Assert.True(tools.Open());
				tools.AddElement(new dcCircle2DElement { Header = new dcElementHeader { Layer = 2 }, Circle = new dcCircle2D { Center = V(0, 0), Radius = 1 } });
				Assert.True(tools.Close());
			}

			// The target's keys are not positions, so the second layer must land on key 9.
			dcModel target = ConverterTestModel.NewModel();
			target.LayerMap.Add(5u, new dcLayerItem { Name = "five" });
			target.LayerMap.Add(9u, new dcLayerItem { Name = "nine" });
			var parameters = ConverterTestModel.NewParameters(target, path);
			parameters.LayerConversion = ConverterParameters.ConversionType.Overload;
			var read = Import(Dwg, "DwgImportCommand", parameters);
			Assert.Equal(9u, read[0].Header.Layer);
		}

		[Fact]
		public void MetaElementsAreLeftOutWhenTheParametersIgnoreThem()
		{
			string path = ConverterTestModel.TempPath(".jww");
			using (ExportTools tools = Package(Jww, "JwwExportCommand").ExecuteExport(ConverterTestModel.NewParameters(ConverterTestModel.NewModel(), path)))
			{
				tools.Open();
				Drawing().ForEach(tools.AddElement);
				tools.Close();
			}
			var read = Import(Jww, "JwwImportCommand", ConverterTestModel.NewParameters(ConverterTestModel.NewModel(), path));
			Assert.Equal(5, read.Count);
			Assert.DoesNotContain(read, e => e is dcFigure2DElement);
		}
	}
}
