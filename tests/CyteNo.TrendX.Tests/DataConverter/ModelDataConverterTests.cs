using CyteNo.TrendX.DataConverter;
using CyteNo.TrendX.Math.Geometry;
using CyteNo.TrendX.Math.Geometry2D;
using CyteNo.TrendX.VisualModel;
using CyteNo.TrendX.VisualModel.Elements.Standard2D;
using Xunit;

namespace CyteNo.TrendX.Tests.DataConverter
{
	/// <summary>
	/// 011's conversion of model elements to the dc* classes and back. A text is only read in: writing it
	/// out measures it with WPF glyphs, and a dimension lays out its text with them, which Mono has not;
	/// 011 converts no table.
	/// </summary>
	public class ModelDataConverterTests
	{
		private static PolyCurveArea2D Area(PolyCurvePointType2D second, params double[] xy)
		{
			var points = new PolyCurvePoint2D[xy.Length / 2];
			for (int i = 0; i < points.Length; i++)
				points[i] = new PolyCurvePoint2D { Position = new Vector2(xy[2 * i], xy[2 * i + 1]), Type = i == 1 ? second : PolyCurvePointType2D.Line };
			return new PolyCurveArea2D(points);
		}

		private static T RoundTrip<T>(Element element, out dcElement data) where T : Element
		{
			data = ModelDataConverter.ToDataElementFlagged(element, false);
			return Assert.IsType<T>(ModelDataConverter.ToModelElement(data));
		}

		[Fact]
		public void LineArcAndHoledAreaRoundTripThroughTheDcClasses()
		{
			dcElement data;
			var line = new Line2DElement { Line = new Line2D(new Vector2(1, 2), new Vector2(3, 4)), PenColor = 3, PenDashStyle = 7, PenThickness = 40 };
			line.Header.Layer = 5;
			var lineBack = RoundTrip<Line2DElement>(line, out data);
			Assert.Equal(3, ((dcLine2DElement)data).Line.Vector.X);
			Assert.Equal(5u, data.Header.Layer);
			Assert.Equal(new Vector2(3, 4), lineBack.Line.Vector);
			Assert.Equal(new object[] { 3u, 7u, 40u, 5u }, new object[] { lineBack.PenColor, lineBack.PenDashStyle, lineBack.PenThickness, lineBack.Header.Layer });

			var dot = new Dot2DElement { Point = new Vector2(1, 2), PenColor = 4, MarkerType = CyteNo.TrendX.VisualModel.Base2D.MarkerType.Box };
			Assert.Equal(CyteNo.TrendX.VisualModel.Base2D.MarkerType.Box, RoundTrip<Dot2DElement>(dot, out data).MarkerType);
			Assert.Equal(dcMarkerType.Box, ((dcDot2DElement)data).MarkerType);

			var arc = new Arc2DElement { Arc = new Arc2D(new Vector2(5, 6), 7, new AngleRange(0.5, 1.5)), PenColor = 2 };
			var arcBack = RoundTrip<Arc2DElement>(arc, out data);
			Assert.Equal(7, ((dcArc2DElement)data).Arc.Radius);
			Assert.Equal(new Vector2(5, 6), arcBack.Arc.Center);
			Assert.Equal(1.5, arcBack.Arc.Trim.Size);
			Assert.Equal(2u, arcBack.PenColor);

			var area = new HoledPolyCurveArea2DElement
			{
				HoledPolyCurveArea = new HoledPolyCurveArea2D(Area(PolyCurvePointType2D.Line, 0, 0, 10, 0, 10, 10), Area(PolyCurvePointType2D.NegativeArc, 1, 1, 2, 1, 2, 2)),
				HolePens = new[] { new HoledPolyCurveArea2DElement.HolePen(true, 4, 1, 6) },
			};
			var areaBack = RoundTrip<HoledPolyCurveArea2DElement>(area, out data);
			var dcArea = (dcHoledPolyCurveArea2DElement)data;
			Assert.Equal(dcPolyCurvePointType2D.NegativeArc, dcArea.HoledPolyCurveArea.Holes[0].Points[1].Type);
			Assert.Equal(6u, dcArea.HolePens[0].Color);
			Assert.Equal(new Vector2(10, 10), areaBack.HoledPolyCurveArea.Frame.Points[2].Position);
			Assert.Equal(PolyCurvePointType2D.NegativeArc, areaBack.HoledPolyCurveArea.Holes[0].Points[1].Type);
			Assert.Equal(4u, areaBack.HolePens[0].Thickness);

			var text = new dcText2DElement
			{
				Text = "walls",
				Font = new dcFont { FamilyName = "Sans", Size = 2.5, PenColor = 5 },
				Alignment = dcTextAlignment.BottomCenter,
				AlignmentRect = new dcRotatedRect2D { Origin = new dcVector2 { X = 1, Y = 1 }, Size = new dcVector2 { X = 4, Y = 1 } },
			};
			var textIn = Assert.IsType<Text2DElement>(ModelDataConverter.ToModelElement(text));
			Assert.Equal("walls", textIn.Text);
			Assert.Equal(2.5, textIn.Font.Size);
			Assert.Equal(new Vector2(4, 1), textIn.AlignmentRect.Size);
		}
	}
}
