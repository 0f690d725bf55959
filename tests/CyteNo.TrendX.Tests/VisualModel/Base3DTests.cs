using System.Globalization;
using System.IO;
using System.Threading;
using System.Xml;
using CyteNo.TrendX.Math.Geometry;
using CyteNo.TrendX.VisualModel;
using CyteNo.TrendX.VisualModel.Base3D;
using Xunit;

namespace CyteNo.TrendX.Tests.VisualModel
{
	/// <summary>
	/// Base3D's animations: a motion's state between its keyframes, going back on a round trip, and the
	/// animation's time over its motions.
	/// </summary>
	public class Base3DTests
	{
		private static Motion3D Slide(bool isRoundTrip)
		{
			var translation = new MotionSequence3D(MotionSequenceType3D.Translation,
				new MotionKeyframe3D(0, new Vector3(0, 0, 0)),
				new MotionKeyframe3D(10, new Vector3(10, 0, 0)));
			var visibility = new MotionSequence3D(MotionSequenceType3D.Visibility,
				new MotionKeyframe3D(0, 1.0),
				new MotionKeyframe3D(8, 0.0));
			return new Motion3D("door", isRoundTrip, 1, translation, visibility);
		}

		[Fact]
		public void MotionMovesBetweenKeyframesAndHoldsTheLastVisibility()
		{
			AnimationState3D state = Slide(false).GetState(4);
			Assert.True(state.Visibility);
			Assert.Equal(4, state.Transform.Value.M41, 9);

			state = Slide(false).GetState(9);
			Assert.False(state.Visibility);
			Assert.Equal(9, state.Transform.Value.M41, 9);

			// A sequence without keyframes changes nothing.
			var empty = new Motion3D("door", false, 1, Slide(false).Sequences[0],
				new MotionSequence3D(MotionSequenceType3D.Scaling), new MotionSequence3D(MotionSequenceType3D.Visibility, null));
			state = empty.GetState(4);
			Assert.True(state.Visibility);
			Assert.Equal(4, state.Transform.Value.M41, 9);
		}

		[Fact]
		public void RoundTripComesBackAndAnimationRunsItsLongestMotion()
		{
			// On the way back, time 14 stands where time 6 stood on the way out.
			Assert.Equal(6, Slide(true).GetState(14).Transform.Value.M41, 9);

			var animation = new Animation3D("open", default(AnimationTrigger3D), 0, Slide(true), Slide(false));
			Assert.Equal(20, animation.Duration, 9);
			Assert.True(animation.HasMotion("door"));
			animation.CurrentTime = 25;
			Assert.Equal(0, animation.GetState("door").Transform.Value.M41, 9);
		}
	
		[Fact]
		public void MapThatRecordsItsOwnValueStillUndoesAnItemAddedInTheSameEdit()
		{
			var model = new Model();
			var extension = new ModelExtension3D();
			model.AddExtension(extension);
			model.BeginEdit("cameras");
			extension.CameraMap.InitialDirection = 1.5;
			extension.CameraMap.Add(5, new CameraItem());
			model.EndEdit();

			model.UndoManager.Undo();
			Assert.False(extension.CameraMap.ContainsKey(5));
			Assert.NotEqual(1.5, extension.CameraMap.InitialDirection);
			model.UndoManager.Redo();
			Assert.True(extension.CameraMap.ContainsKey(5));
			Assert.Equal(1.5, extension.CameraMap.InitialDirection);
		}

		[Fact]
		public void CameraDirectionsLoadBackUnderACultureWithADecimalComma()
		{
			var model = new Model();
			var extension = new ModelExtension3D();
			model.AddExtension(extension);
			extension.CameraMap.InitialDirection = 1.5;
			extension.CameraMap.Add(5, new CameraItem { Yaw = 0.25, Pitch = -0.5 });
			extension.PlanMap.Add(7, new PlanItem { Yaw = 0.75, Pitch = 2.5 });
			var text = new StringWriter();
			using (XmlWriter writer = XmlWriter.Create(text))
				new DocumentStorer(new ModelSerializer(model)).Save(writer);

			var loaded = new ModelExtension3D();
			var loadedModel = new Model();
			loadedModel.AddExtension(loaded);
			CultureInfo culture = Thread.CurrentThread.CurrentCulture;
			Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
			try {
				using (XmlReader reader = XmlReader.Create(new StringReader(text.ToString()))) {
					reader.Read();
					new DocumentLoader(new ModelSerializer(loadedModel)).Load(reader);
				}
			} finally {
				Thread.CurrentThread.CurrentCulture = culture;
			}
			Assert.Equal(1.5, loaded.CameraMap.InitialDirection);
			Assert.Equal(0.25, loaded.CameraMap[5].Yaw);
			Assert.Equal(-0.5, loaded.CameraMap[5].Pitch);
			Assert.Equal(0.75, loaded.PlanMap[7].Yaw);
			Assert.Equal(2.5, loaded.PlanMap[7].Pitch);
		}
	}
}
