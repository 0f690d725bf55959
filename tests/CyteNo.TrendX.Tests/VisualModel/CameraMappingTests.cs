using System.Windows;
using CyteNo.TrendX.Math.Geometry;
using CyteNo.TrendX.Math.Geometry3D;
using CyteNo.TrendX.VisualModel;
using CyteNo.TrendX.VisualModel.Base2D;
using CyteNo.TrendX.VisualModel.Base3D;
using Xunit;

namespace CyteNo.TrendX.Tests.VisualModel
{
	public class CameraMappingTests
	{
		[Fact]
		public void Camera2DMapsDevicePixelsToSectionAndBack()
		{
			var view = new View2D();
			view.DeviceSize = new Vector2(200, 100);
			view.Camera = new Camera2D(new Vector2(10, 20), 0, new Vector2(40, 20));

			// The device centre is the camera origin; the top-left pixel is half a screen away, Y up.
			var centre = view.TransformPositionDeviceToView(new Point(100, 50));
			Assert.Equal(10, centre.Origin.X, 9);
			Assert.Equal(20, centre.Origin.Y, 9);
			var corner = view.TransformPositionDeviceToView(new Point(0, 0));
			Assert.Equal(-10, corner.Origin.X, 9);
			Assert.Equal(30, corner.Origin.Y, 9);

			var back = view.TransformPositionViewToDevice(new Vector3(-10, 30, 0)).Value;
			Assert.Equal(0, back.X, 9);
			Assert.Equal(0, back.Y, 9);

			// A device wider than the screen shows more of the section sideways, at the same scale.
			view.DeviceSize = new Vector2(400, 100);
			corner = view.TransformPositionDeviceToView(new Point(0, 0));
			Assert.Equal(-30, corner.Origin.X, 9);
			Assert.Equal(30, corner.Origin.Y, 9);

			// A quarter turn of the camera turns the device's right into the section's up.
			view.Camera.Angle = System.Math.PI / 2;
			var right = view.TransformPositionDeviceToView(new Point(300, 50));
			Assert.Equal(10, right.Origin.X, 9);
			Assert.Equal(40, right.Origin.Y, 9);
		}

		[Fact]
		public void Camera2DShiftsRightAndUpOnAPlainModel()
		{
			var model = new Model();
			model.SectionMap[0u] = new Section();
			var view = new View2D();
			view.DeviceSize = new Vector2(100, 100);
			view.Camera = new Camera2D(new Vector2(0, 0), 0, new Vector2(4000, 4000));
			model.Views.Add(view);
			view.SectionKey = 0;

			// Each shift moves the origin by the shift ratio (0.25) of the 4000-unit screen, and a model
			// that sets no zoom range still keeps the screen size.
			Assert.True(view.Camera.Operate(CameraOperation.ShiftRight, new Point(), new Vector(), 0));
			Assert.True(view.Camera.Operate(CameraOperation.ShiftUp, new Point(), new Vector(), 0));
			Assert.Equal(1000, view.Camera.Origin.X, 9);
			Assert.Equal(1000, view.Camera.Origin.Y, 9);
			Assert.Equal(4000, view.Camera.ScreenSize.X, 9);
		}

		[Fact]
		public void View2DLooksDownItsSectionWhereverTheSectionStands()
		{
			var model = new Model();
			model.SectionMap[0u] = new Section { CoordinateSystem = new CoordinateSystem3D(new Vector3(3, 4, 5), Vector3.One) };
			var view = new View2D();
			model.Views.Add(view);
			view.SectionKey = 0;
			Assert.Equal(-Vector3.UnitZ, view.GetEyeVector(new Vector3(3, 4, 5)));
		}

		[Fact]
		public void WheelZoomsByTheZoomRatioRaisedToTheStepCount()
		{
			var model = new Model();
			model.SectionMap[0u] = new Section();
			var view = new View2D();
			view.DeviceSize = new Vector2(100, 100);
			view.Camera = new Camera2D(new Vector2(0, 0), 0, new Vector2(4000, 4000));
			model.Views.Add(view);
			view.SectionKey = 0;
			var view3D = new View3D();
			view3D.DeviceSize = new Vector2(100, 100);
			view3D.Camera = new OrthogonalCamera3D(new Vector3(0, 0, 10), 0, -System.Math.PI / 2, new Vector2(40000, 40000));
			model.Views.Add(view3D);

			// Half a notch forward zooms in by the square root of the ratio (1.25), two notches back
			// zoom out by its square.
			foreach (var camera in new Camera[] { view.Camera, view3D.Camera })
			{
				var size = camera.ScreenSize.X;
				Assert.True(camera.Operate(CameraOperation.Wheel, new Point(50, 50), new Vector(), -0.5));
				Assert.Equal(size / System.Math.Sqrt(1.25), camera.ScreenSize.X, 6);
				Assert.True(camera.Operate(CameraOperation.Wheel, new Point(50, 50), new Vector(), 2));
				Assert.Equal(size * System.Math.Pow(1.25, 1.5), camera.ScreenSize.X, 6);
			}
		}

		[Fact]
		public void Camera3DMapsDevicePixelsToRaysAndWorldPointsToPixels()
		{
			var view = new View3D();
			view.DeviceSize = new Vector2(200, 100);
			view.Camera = new OrthogonalCamera3D(new Vector3(0, 0, 0), 0, 0, new Vector2(40, 20));
			var eye = view.Camera.EyeVector;
			var rightVector = view.Camera.RightVector;

			// The centre pixel looks along the eye vector through the camera origin.
			var ray = view.TransformPositionDeviceToWorld(new Point(100, 50));
			var vector = ray.Vector;
			vector.Normalize();
			Assert.Equal(1, vector.X * eye.X + vector.Y * eye.Y + vector.Z * eye.Z, 9);
			var offset = ray.Origin;
			Assert.Equal(0, offset.X * rightVector.X + offset.Y * rightVector.Y + offset.Z * rightVector.Z, 9);

			// Half the device width to the right is half the screen (20 units) along the right vector.
			ray = view.TransformPositionDeviceToWorld(new Point(200, 50));
			offset = ray.Origin;
			Assert.Equal(20, offset.X * rightVector.X + offset.Y * rightVector.Y + offset.Z * rightVector.Z, 9);

			// A world point in front of the camera, 10 units right, lands a quarter of the width right of centre.
			var point = eye * 5 + rightVector * 10;
			var pixel = view.TransformPositionViewToDevice(point).Value;
			Assert.Equal(150, pixel.X, 9);
			Assert.Equal(50, pixel.Y, 9);
		}

		[Fact]
		public void PerspectiveCameraCloneKeepsTheDefaultScreenSizeAfterAZoom()
		{
			var camera = new PerspectiveCamera3D(new Vector3(0, 0, 0), 0, 0, new Vector2(40, 20), 10);
			camera.ScreenSize = new Vector2(20, 10);
			var clone = (PerspectiveCamera3D)camera.Clone();
			Assert.Equal(20, clone.ScreenSize.X);
			Assert.Equal(40, clone.DefaultScreenSize.X);
			Assert.Equal(20, clone.DefaultScreenSize.Y);
		}
	}
}
