using System;
using System.Linq;
using CyteNo.TrendX.Data.NotationManager;
using Xunit;

namespace CyteNo.TrendX.Tests.NotationManager
{
	public class NotationTests
	{
		private static readonly NotationSituation[] Situations =
			{ NotationSituations.Normal, NotationSituations.Sheet, NotationSituations.Dimension };

		private static double HalfStep(DecimalUINotation notation)
		{
			return (double)notation.Measure.ToUniversal(System.Math.Pow(10, -notation.DecimalPlaces)) / 2 + 1e-9;
		}

		private static object Parse(UINotation notation, string text)
		{
			Assert.True(notation.TryParse(text, out var value), text);
			return value;
		}

		[Fact]
		public void DecimalNotationsFormatAndParseBackInEachSituation()
		{
			var manager = new Data.NotationManager.NotationManager();
			foreach (var situation in Situations)
			{
				var items = manager.GetUINotationLoop(situation, NotationPurpose.Length).Items.Cast<DecimalUINotation>().ToArray();
				Assert.Equal(situation == NotationSituations.Sheet ? 2 : 3, items.Length);
				foreach (var notation in items)
				{
					var text = notation.ToString(1234.5678);
					var back = (double)Parse(notation, text);
					// Text keeps the decimal places, so it comes back within half a unit of the last one.
					Assert.InRange(back - 1234.5678, -HalfStep(notation), HalfStep(notation));
				}
			}
			var centimeter = manager.GetUINotationLoop(NotationSituations.Normal, NotationPurpose.Length).Items[1];
			Assert.Equal("123.4568", centimeter.ToString(1234.5678));
			Assert.Equal(15.0, Parse(centimeter, " 1.5 "));
		}

		[Fact]
		public void SexagesimalNotationFormatsAndParsesDegreesMinutesAndSeconds()
		{
			var manager = new Data.NotationManager.NotationManager();
			foreach (var situation in Situations)
			{
				var loop = manager.GetUINotationLoop(situation, NotationPurpose.Angle);
				var degree = (DecimalUINotation)loop.Items[0];
				var sexagesimal = (SexagesimalUINotation)loop.Items[1];
				var angle = (12d + 30d / 60d + 15d / 3600d) * System.Math.PI / 180d;

				Assert.Equal("123015", sexagesimal.ToString(angle));
				Assert.Equal(angle, (double)Parse(sexagesimal, "123015"), 12);
				Assert.Equal(situation == NotationSituations.Sheet ? "12.5" : "12.504", degree.ToString(angle));
				Assert.Equal(angle, (double)Parse(degree, "12.50416666666667"), 12);
				Assert.False(sexagesimal.IsCalculatable);
			}
		}

		[Fact]
		public void SexagesimalNotationReadsBackANegativeAngle()
		{
			var sexagesimal = new Data.NotationManager.NotationManager().GetUINotationLoop(NotationSituations.Normal, NotationPurpose.Angle).Items[1];
			var angle = -(12d + 30d / 60d + 15d / 3600d) * System.Math.PI / 180d;
			Assert.Equal(angle, (double)Parse(sexagesimal, sexagesimal.ToString(angle)), 12);
		}

		[Fact]
		public void TextThatParsesToNothingIsRefused()
		{
			var loop = new Data.NotationManager.NotationManager().GetUINotationLoop(NotationSituations.Normal, NotationPurpose.Angle);
			foreach (var text in new[] { "", "abc", "1e999", null })
				Assert.False(loop.Items[0].TryParse(text, out var value));
			// Sixty minutes or seconds are no part of a sexagesimal angle.
			Assert.False(loop.Items[1].TryParse("126000", out _));
			Assert.False(loop.Items[1].TryParse("120060", out _));
			Assert.True(loop.Items[1].TryParse("125959.9", out _));
		}

		[Fact]
		public void OutputNotationsFollowTheSituationAndPurpose()
		{
			var manager = new Data.NotationManager.NotationManager();
			Assert.Equal("1234.568", manager.GetOutputNotation(NotationSituations.Normal, NotationPurpose.Length).ToString(1234.5678));
			Assert.Equal("1234.6", manager.GetOutputNotation(NotationSituations.Sheet, NotationPurpose.Coordinate).ToString(1234.5678));
			Assert.Equal("1234.568mm", manager.GetOutputNotation(NotationSituations.Dimension, NotationPurpose.Length).ToString(1234.5678));
			Assert.Equal("2.5000", manager.GetOutputNotation(NotationSituations.Normal, NotationPurpose.Area).ToString(2.5e6));
			Assert.Equal("0.0", manager.GetOutputNotation(NotationSituations.Sheet, NotationPurpose.Angle).ToString(-1e-9));

			// Directions are brought into one turn; a purpose without a measure is left unconverted.
			manager.CopyNotation(NotationPurpose.Angle, NotationPurpose.Direction);
			Assert.Equal("270.000", manager.GetOutputNotation(NotationSituations.Normal, NotationPurpose.Direction).ToString(-System.Math.PI / 2));
			Assert.Equal("0.000", manager.GetOutputNotation(NotationSituations.Normal, NotationPurpose.Direction).ToString(-1e-9));
			Assert.Equal("0.500", manager.GetOutputNotation(NotationSituations.Normal, NotationPurpose.Category).ToString(0.5));
			Assert.Same(UINotation.Disable, manager.GetUINotationLoop(NotationSituations.Normal, NotationPurpose.Category).Items.Single());
		}

		[Fact]
		public void RatiosConvertThroughTheirMeasures()
		{
			Assert.Equal(2d, (double)Measures.Reciprocal.ToIndividual(0.5));
			Assert.Equal(0.25, (double)Measures.ReciprocalColon.ToUniversal(4d));
			Assert.Equal(50d, (double)Measures.Percent.ToIndividual(0.5), 12);
			Assert.False(Measures.Reciprocal.IsCalculatable);
			Assert.Same(Measures.Colon10, Measures.GetInstance(Measures.GetLabel(Measures.Colon10)));
			Assert.Null(Measures.GetInstance("unknown"));
			Assert.Throws<ArgumentException>(() => new DecimalUINotation(Measures.Millimeter, 11));
		}

		[Fact]
		public void ManagerClonesCopiesAndCyclesNotations()
		{
			var manager = new Data.NotationManager.NotationManager();
			var changes = 0;
			EventHandler handler = (s, e) => changes++;
			var clone = manager.Clone();
			clone.Changed += handler;
			clone.CloneCore(manager);
			Assert.Equal(1, changes);
			clone.Changed -= handler;
			clone.CloneCore(manager);
			Assert.Equal(1, changes);

			clone.CopySet(NotationSituations.Sheet, NotationSituations.Normal);
			Assert.Equal("1234.6", clone.GetOutputNotation(NotationSituations.Normal, NotationPurpose.Length).ToString(1234.5678));
			Assert.Equal("1234.568", manager.GetOutputNotation(NotationSituations.Normal, NotationPurpose.Length).ToString(1234.5678));

			clone.SetAllowsSetting(NotationPurpose.Length, false);
			Assert.False(clone.GetNotation(NotationSituations.Sheet, NotationPurpose.Length).AllowsSetting);
			Assert.True(manager.GetNotation(NotationSituations.Sheet, NotationPurpose.Length).AllowsSetting);

			var loop = manager.GetUINotationLoop(NotationSituations.Normal, NotationPurpose.Area);
			Assert.Same(loop.Items[1], loop.GetNextNotation(null));
			Assert.Same(loop.Items[0], loop.GetNextNotation(loop.Items[1]));
		}
	}
}
