using CyteNo.TrendX.Math.Geometry;
using CyteNo.TrendX.Math.Geometry2D;
using CyteNo.TrendX.VisualModel.Base2D;
using Xunit;

namespace CyteNo.TrendX.Tests.VisualModel
{
	public class TextUtilityTests
	{
		static RotatedRect2D Rect(double x, double y, double w, double h, double angle)
		{
			var rect = new RotatedRect2D();
			rect.Origin = new Vector2(x, y);
			rect.Size = new Vector2(w, h);
			rect.Angle = angle;
			return rect;
		}

		[Fact]
		public void UpsideDownTextTurnsAboutTheSameArea()
		{
			// A text turned half way round reads upside down: the default range turns it back,
			// the rectangle's far corner becomes its origin, and the alignment moves to the other side.
			var rect = Rect(10, 20, 8, 2, AngleType.Pi);
			var alignment = TextAlignment.BottomLeft;
			TextUtility.AdjustDirection(ref rect, ref alignment, TextUtility.DefaultDirectionAdjustRange);

			Assert.Equal(0, AngleType.Regulate(rect.Angle), 9);
			Assert.Equal(2, rect.Origin.X, 9);
			Assert.Equal(18, rect.Origin.Y, 9);
			Assert.Equal(TextAlignment.TopRight, alignment);

			// A readable text stays as it is, and a justified one stays justified when turned.
			var upright = Rect(0, 0, 8, 2, 0.3);
			alignment = TextAlignment.BottomJustification;
			TextUtility.AdjustDirection(ref upright, ref alignment, TextUtility.DefaultDirectionAdjustRange);
			Assert.Equal(0.3, upright.Angle, 9);
			Assert.Equal(TextAlignment.BottomJustification, alignment);
		}

		[Fact]
		public void MirroredTextStaysReadable()
		{
			// Mirrored in the Y axis, the text's rectangle turns half way round instead of reading backwards.
			var rect = Rect(10, 0, 8, 2, 0);
			var alignment = TextAlignment.BottomLeft;
			var mirror = Matrix2D.Scaling(new Vector2(-1, 1));
			TextUtility.Transform(ref rect, ref alignment, mirror, DirectionTransformMethod.Normal, TextUtility.DefaultDirectionAdjustRange);

			Assert.Equal(8, rect.Size.X, 9);
			Assert.Equal(2, rect.Size.Y, 9);
			Assert.Equal(TextAlignment.BottomRight, alignment);

			// Fix moves only the anchor: the size and angle stay.
			var fixedRect = Rect(10, 0, 8, 2, 0);
			alignment = TextAlignment.BottomLeft;
			TextUtility.Transform(ref fixedRect, ref alignment, Matrix2D.Scaling(new Vector2(2, 2)), DirectionTransformMethod.Fix, TextUtility.DefaultDirectionAdjustRange);
			Assert.Equal(20, fixedRect.Origin.X, 9);
			Assert.Equal(8, fixedRect.Size.X, 9);
			Assert.Equal(0, fixedRect.Angle, 9);
		}
	}
}
