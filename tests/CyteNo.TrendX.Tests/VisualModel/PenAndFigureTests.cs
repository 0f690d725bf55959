using System.IO;
using System.Xml;
using CyteNo.TrendX.Math.Geometry;
using CyteNo.TrendX.Math.Geometry2D;
using CyteNo.TrendX.VisualModel;
using Xunit;

namespace CyteNo.TrendX.Tests.VisualModel
{
	/// <summary>
	/// The model's pen maps (colour, dash style, thickness) and figure map: their answers for pens
	/// that are and are not set, their undo and their place in the document.
	/// </summary>
	public class PenAndFigureTests
	{
		private static Model SaveAndLoad(Model model)
		{
			var text = new StringWriter();
			using (XmlWriter writer = XmlWriter.Create(text))
				new DocumentStorer(new ModelSerializer(model)).Save(writer);
			var loaded = new Model();
			using (XmlReader reader = XmlReader.Create(new StringReader(text.ToString()))) {
				reader.Read();
				new DocumentLoader(new ModelSerializer(loaded)).Load(reader);
			}
			return loaded;
		}

		[Fact]
		public void PensAnswerForTheirNumbersAndFallBackForMissingOnes()
		{
			var model = new Model();
			model.PenColorMap.Add(1, new PenColorItem { Color = 0xffff0000u });
			model.PenThicknessMap.Add(1, new PenThicknessItem { Thickness = 0.5 });
			model.PenThicknessMap.Add(2, new PenThicknessItem { Thickness = 0.13 });
			model.PenDashStyleMap.Add(1, new PenDashStyleItem { DashStyle = new[] { 4.0, 1.0 } });

			Assert.Equal(0xffff0000u, model.PenColorMap.GetColor(1, true));
			Assert.Equal(PenColorMap.DefaultColor, model.PenColorMap.GetColor(9));
			Assert.Equal(0.5, model.PenThicknessMap.GetThickness(1, false));
			Assert.Equal(0.0, model.PenThicknessMap.GetThickness(9));
			Assert.Equal(0.5, model.PenThicknessMap.MaxThickness);
			Assert.Null(model.PenDashStyleMap.GetDashStyle(9));
			Assert.Equal(new[] { 4.0, 1.0 }, model.PenDashStyleMap.GetDashStyle(1, false));
			Assert.Equal(0.0, new Model().PenThicknessMap.MaxThickness);
		}

		[Fact]
		public void DashPatternOfOddLengthTakesTwoRoundsForAPeriod()
		{
			Assert.Equal(5.0, PenDashStyleItem.GetDashStyleLength(new[] { 4.0, 1.0 }));
			Assert.Equal(14.0, PenDashStyleItem.GetDashStyleLength(new[] { 4.0, 1.0, 2.0 }));
			Assert.Equal(0.0, PenDashStyleItem.GetDashStyleLength(null));
		}

		[Fact]
		public void PreviewThicknessIsAtLeastOnePixel()
		{
			Assert.Equal(1.0, PenThicknessMap.GetPreviewThickness(0));
			Assert.Equal(96.0 / 25.4 * 2, PenThicknessMap.GetPreviewThickness(2), 9);
		}

		[Fact]
		public void RootScaleAndFigureChangesAreUndone()
		{
			var model = new Model();
			model.BeginEdit("scale");
			model.FigureMap.RootScale = 100;
			model.FigureMap.Add(1, new FigureItem { Name = "detail" });
			model.EndEdit();
			model.BeginEdit("move");
			model.FigureMap[1].CoordinateSystem = new CoordinateSystem2D(new Vector2(5, 0), 0, 2);
			model.FigureMap.RootIsVisible = false;
			model.EndEdit();

			model.UndoManager.Undo();
			Assert.True(model.FigureMap[1].CoordinateSystem.IsIdentity);
			Assert.True(model.FigureMap.RootIsVisible);
			model.UndoManager.Undo();
			Assert.Equal(1.0, model.FigureMap.RootScale);
			Assert.False(model.FigureMap.ContainsKey(1));
		}

		[Fact]
		public void PensAndFiguresGoThroughTheDocument()
		{
			var model = new Model();
			model.PenColorMap.Add(3, new PenColorItem { Color = 0xff0000ffu });
			model.PenDashStyleMap.Add(2, new PenDashStyleItem { DashStyle = new[] { 3.0, 1.5 }, Color = 0xff00ff00u });
			model.PenThicknessMap.Add(4, new PenThicknessItem { Thickness = 0.35, Color = 0xffff0000u });
			model.FigureMap.RootScale = 50;
			model.FigureMap.RootIsVisible = false;
			model.FigureMap.Add(7, new FigureItem { Name = "plan", IsVisible = false, SectionKey = 2, CoordinateSystem = new CoordinateSystem2D(new Vector2(1, 2), 0.5, 3), CoordinateSystemType = FigureCoordinateSystemType.Relative });

			Model loaded = SaveAndLoad(model);
			Assert.Equal(0xff0000ffu, loaded.PenColorMap[3].Color);
			Assert.Equal(new[] { 3.0, 1.5 }, loaded.PenDashStyleMap[2].DashStyle);
			Assert.Equal(0xff00ff00u, loaded.PenDashStyleMap[2].Color);
			Assert.Equal(0.35, loaded.PenThicknessMap[4].Thickness);
			Assert.Equal(0xffff0000u, loaded.PenThicknessMap[4].Color);
			Assert.Equal(50.0, loaded.FigureMap.RootScale);
			Assert.False(loaded.FigureMap.RootIsVisible);
			FigureItem figure = loaded.FigureMap[7];
			Assert.Equal("plan", figure.Name);
			Assert.False(figure.IsVisible);
			Assert.Equal(2u, figure.SectionKey);
			Assert.Equal(new Vector2(1, 2), figure.CoordinateSystem.Origin);
			Assert.Equal(0.5, figure.CoordinateSystem.Angle, 9);
			Assert.Equal(FigureCoordinateSystemType.Relative, figure.CoordinateSystemType);
		}
	}
}
