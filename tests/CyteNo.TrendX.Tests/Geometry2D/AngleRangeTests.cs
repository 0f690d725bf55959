using CyteNo.TrendX.Math.Geometry;
using Xunit;

namespace CyteNo.TrendX.Tests.Geometry2D
{
	public class AngleRangeTests
	{
		[Fact]
		public void ARangeThatCrossesZeroContainsTheDirectionsOnBothSides()
		{
			var range = new AngleRange(350d.ToRadian(), 40d.ToRadian());
			Assert.True(range.Contains(355d.ToRadian()));
			Assert.True(range.Contains(10d.ToRadian()));
			Assert.True(range.Contains(-5d.ToRadian()));
			Assert.False(range.Contains(40d.ToRadian()));
			Assert.False(range.Contains(180d.ToRadian()));
			ArcTests.Near(390d.ToRadian(), range.End);
			ArcTests.Near(370d.ToRadian(), range.Center);
		}

		[Fact]
		public void ANegativeRangeRunsClockwiseAndAnEmptyOneHoldsNothing()
		{
			var range = new AngleRange(10d.ToRadian(), -40d.ToRadian());
			Assert.True(range.Contains(0));
			Assert.True(range.Contains(340d.ToRadian()));
			Assert.False(range.Contains(20d.ToRadian()));

			Assert.False(AngleRange.Empty.Contains(0));
			Assert.True(new AngleRange(1, -7).Contains(4));
		}

		[Fact]
		public void ToStringWritesDegreesThatReadBack()
		{
			AngleRange parsed;
			Assert.True(AngleRange.TryParse(new AngleRange(0.5, -1.25).ToString(), out parsed));
			ArcTests.Near(0.5, parsed.Origin);
			ArcTests.Near(-1.25, parsed.Size);
			Assert.False(AngleRange.TryParse("abc", out parsed));
		}
	}
}
