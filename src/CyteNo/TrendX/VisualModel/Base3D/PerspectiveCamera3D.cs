/*
 * A perspective camera that builds its view and projection matrices from origin, yaw, pitch, focal
 * length and screen size, and turns camera operations into changes of those values. OperateCore
 * picks a handler set by OperationParameter.Mode. Walkthrough handlers step or turn the eye in
 * place. Observation handlers orbit, pan and zoom around OperationParameter.ReferencePoint. A
 * default screen size is kept so that a window zoom, which shrinks ScreenSize, can be undone by
 * Fit, Home or later zoom steps. Nearly every handler finishes with ConformToEffectiveArea.
 */
using System;
using System.Linq;
using System.Windows;

using CyteNo.TrendX.Math.Geometry;
using CyteNo.TrendX.Math.Geometry3D;

namespace CyteNo.TrendX.VisualModel.Base3D
{
	public class PerspectiveCamera3D
		: ProjectionCamera3D
	{
		/// <summary>
		/// Screen size that Fit and Home restore and that zoom steps move back toward; Vector2.Zero
		/// means it has not been captured yet.
		/// </summary>
		private Vector2 _DefaultScreenSize;

		public PerspectiveCamera3D(
			Vector3 origin,
			double yaw,
			double pitch,
			Vector2 screenSize,
			double focalLength)
		:	base(true, origin, yaw, pitch, screenSize, focalLength)
		{
			this._DefaultScreenSize = screenSize;
		}

		public PerspectiveCamera3D()
			: base(true)
		{
			// Left at zero so the first ScreenSize assignment records the size in force at that
			// moment as the default.
			this._DefaultScreenSize = Vector2.Zero;
		}

		new public Vector2 ScreenSize
		{
			get
			{
				return base.ScreenSize;
			}

			set
			{
				// Reads the size before it is replaced, so the default becomes the pre-change
				// size, not the new value.
				if (this._DefaultScreenSize.IsZero)
				{
					this._DefaultScreenSize = this.ScreenSize;
				}

				base.ScreenSize = value;
			}
		}

		public Vector2 DefaultScreenSize
		{
			get
			{
				return this._DefaultScreenSize;
			}

			set
			{
				this._DefaultScreenSize = value;

				// Changing only the default still raises a change notification.
				this.RaiseChanged(null);
			}
		}

		#region Implements of OperableModel

		public override Camera Clone()
		{
			var camera = new PerspectiveCamera3D(
				this.Origin,
				this.Yaw,
				this.Pitch,
				this.ScreenSize,
				this.FocalLength);
			// The constructor sets the default to the current ScreenSize, so the real default is
			// copied over afterwards.
			camera._DefaultScreenSize = this._DefaultScreenSize;
			return camera;
		}

		#endregion

		#region Implements of ProjectionCamera3D

		protected override Matrix4 GetViewMatrix()
		{
			return
				Matrix4.Look(
					this.Origin,
					this.Yaw, this.Pitch)
				*
				Matrix4.Translation(0D, 0D, -this.FocalLength);
		}

		/// <summary>
		/// Derives the two clip distances from the model's view-space depth bounds. For example,
		/// Bottom -500, Top -20 and focal length 100 give scaleNear (600 * 1.01) = 606 and scaleFar
		/// (120 * 0.99) = 118.8, or 117.612 for rendering. scaleFar never drops below 10, scaleNear
		/// is at least scaleFar + 10, and scaleFar is passed first.
		/// </summary>
		private Matrix4 _GetProjectionMatrix(bool renderContext)
		{
			double scaleFar, scaleNear;

			Rect3D depthBounds =
				this.View.GetDepthBounds(this.WorldToViewMatrix);

			// Depths in front of the view are negative, so they are negated, and anything behind
			// counts as 0.
			scaleNear = System.Math.Max(-depthBounds.Bottom, 0D);
			scaleFar = System.Math.Max(-depthBounds.Top, 0D);

			scaleNear += this.FocalLength;
			scaleFar += this.FocalLength;

			scaleNear *= 1.01D;
			scaleFar *= 0.99D;

			if (renderContext)
			{
				scaleFar *= 0.99D;
			}

			if (scaleFar < 10D)
			{
				scaleFar = 10D;
			}

			if (scaleNear <= scaleFar)
			{
				scaleNear = scaleFar + 10D;
			}

			// The vertical field of view spans ScreenSize.Y at the focal distance: Y 200 and focal
			// length 100 give 2 * atan(1), a quarter turn.
			double fieldOfView =
				System.Math.Atan(this.ScreenSize.Y / 2D / this.FocalLength) * 2D;
			double aspect =
				this.ScreenSize.X / this.ScreenSize.Y;

			return
				Matrix4.PerspectiveProjection(
					fieldOfView, aspect, scaleFar, scaleNear);
		}

		protected override Matrix4 GetProjectionMatrix()
		{
			return this._GetProjectionMatrix(false);
		}

		/// <summary>
		/// Differs from GetProjectionMatrix only by the extra 1% pulled off scaleFar.
		/// </summary>
		protected override Matrix4 GetRenderProjectionMatrix()
		{
			return this._GetProjectionMatrix(true);
		}

        #endregion

        #region Implements of DebuggeeContentator

        protected override void OutputDebugDocument(
            DebuggeeDocumentator documentator)
        {
            base.OutputDebugDocument(documentator);

            documentator.AddParagraph(
                "",
                this.DefaultScreenSize);
        }
        #endregion

		#region Operating

		/// <summary>
		/// shiftRatio is a fraction of the viewport. It is scaled by 1 + distance-to-reference /
		/// focal length, so panning grows with depth. For example, viewport X 800, reference 300
		/// away and focal length 100 give a factor of 4, so a ratio of 0.1 moves 320 units along
		/// view X, mapped into world space.
		/// </summary>
		private void _Pan(Vector2 shiftRatio)
		{
			Vector2 viewportSize = this.View.ViewportSize;

			Vector3 referencePoint =
				this.OperationParameter.ReferencePoint;

			double distance =
				1D + (this.Origin.GetDistance(referencePoint) / this.FocalLength);

			Vector3 shiftHorizontalVector =
				Vector3.UnitX * viewportSize.X * distance * shiftRatio.X;
			Vector3 shiftVerticalVector =
				Vector3.UnitY * viewportSize.Y * distance * shiftRatio.Y;

			shiftHorizontalVector.TransformVector(this.ViewToWorldMatrix);
			shiftVerticalVector.TransformVector(this.ViewToWorldMatrix);

			this.Origin += shiftHorizontalVector + shiftVerticalVector;
		}

		/// <summary>
		/// Turns the view, then swings the origin around the reference point by the same angles
		/// about the pre-turn right axis and world Z.
		/// </summary>
		private void _Orbit(double deltaYaw, double deltaPitch)
		{
			Vector3 referencePoint = this.OperationParameter.ReferencePoint;

			Vector3 origin = this.Origin;

			Vector3 rightVector = this.RightVector;

			double originYaw = this.Yaw;
			double originPitch = this.Pitch;

			this.Yaw += deltaYaw;
			this.Pitch += deltaPitch;

			// The deltas are re-read after assignment, so any adjustment the Yaw or Pitch setters
			// make is what the origin rotation uses.
			deltaYaw = this.Yaw - originYaw;
			deltaPitch = this.Pitch - originPitch;

			origin.RotateAt(rightVector, deltaPitch, referencePoint);
			origin.RotateZAt(deltaYaw, referencePoint);

			this.Origin = origin;
		}

		/// <summary>
		/// A scale above 1 zooms in and below 1 zooms out. While ScreenSize differs from the
		/// default, each axis that the step can move toward the default is moved there, clamped at
		/// the default, and the eye stays put. For example, X 400 with default 800 and scale 0.5
		/// becomes 800. The eye moves only when no axis changed.
		/// </summary>
		private void _Zoom(double scale, Vector3 direction)
		{
			if (scale == 1D)
			{
				return;
			}

			Vector2 screenSize = this.ScreenSize;
			Vector2 defaultScreenSize = this.DefaultScreenSize;

			bool modified = false;

			if (screenSize.X != defaultScreenSize.X ||
				screenSize.Y != defaultScreenSize.Y)
			{
				if (screenSize.X < defaultScreenSize.X)
				{
					if (scale < 1D)
					{
						screenSize.X = screenSize.X / scale;

						if (screenSize.X > defaultScreenSize.X)
						{
							screenSize.X = defaultScreenSize.X;
						}

						modified = true;
					}
				}
				else if (screenSize.X > defaultScreenSize.X)
				{
					if (scale > 1D)
					{
						screenSize.X = screenSize.X / scale;

						if (screenSize.X < defaultScreenSize.X)
						{
							screenSize.X = defaultScreenSize.X;
						}

						modified = true;
					}
				}

				if (screenSize.Y < defaultScreenSize.Y)
				{
					if (scale < 1D)
					{
						screenSize.Y = screenSize.Y / scale;

						if (screenSize.Y > defaultScreenSize.Y)
						{
							screenSize.Y = defaultScreenSize.Y;
						}

						modified = true;
					}
				}
				else if (screenSize.Y > defaultScreenSize.Y)
				{
					if (scale > 1D)
					{
						screenSize.Y = screenSize.Y / scale;

						if (screenSize.Y < defaultScreenSize.Y)
						{
							screenSize.Y = defaultScreenSize.Y;
						}

						modified = true;
					}
				}

				if (modified)
				{
					this.ScreenSize = screenSize;
				}
			}

			if (modified)
			{
				return;
			}

			Vector3 referencePoint = this.OperationParameter.ReferencePoint;
			Vector3 origin = this.Origin;

			double distance = origin.GetDistance(referencePoint);

			// Moves a fraction of the distance to the reference point, at least one MoveStep
			// either way. A distance of 100 with scale 2 moves +50, and with scale 0.5 moves -50.
			if (scale > 1D)
			{
				distance *= 1D - 1D / scale;

				if (distance < this.OperationParameter.MoveStep)
				{
					distance = this.OperationParameter.MoveStep;
				}
			}
			else if (scale < 1D)
			{
				distance *= scale - 1D;

				if (distance > -this.OperationParameter.MoveStep)
				{
					distance = -this.OperationParameter.MoveStep;
				}
			}

			this.Origin += direction * distance;
		}

		/// <summary>
		/// Turns in place: Left raises yaw, Up raises pitch, and opposite flags cancel.
		/// </summary>
		private void _Rotate(CameraOperation operation)
		{
			double angle = this.OperationParameter.RotationAngle;

			double deltaYaw = 0D;
			double deltaPitch = 0D;

			if (operation.HasFlag(CameraOperation.Left))
			{
				deltaYaw += angle;
			}

			if (operation.HasFlag(CameraOperation.Right))
			{
				deltaYaw -= angle;
			}

			if (operation.HasFlag(CameraOperation.Down))
			{
				deltaPitch -= angle;
			}

			if (operation.HasFlag(CameraOperation.Up))
			{
				deltaPitch += angle;
			}

			this.Yaw += deltaYaw;
			this.Pitch += deltaPitch;

			this.ConformToEffectiveArea();
		}

		/// <summary>
		/// Scales the step so both axes cover the same length: viewport 800x600 with ratio 0.1
		/// gives (0.075, 0.1), and _Pan multiplies these back to 60 units each.
		/// </summary>
		private void _Pan(CameraOperation operation)
		{
			Vector2 viewportSize = this.View.ViewportSize;

			double minSize = System.Math.Min(viewportSize.X, viewportSize.Y);

			double shiftRatio = this.OperationParameter.GetShiftRatio(operation);

			Vector2 stepVector =
				new Vector2(
					minSize / viewportSize.X * shiftRatio,
					minSize / viewportSize.Y * shiftRatio);

			Vector2 shiftVector = Vector2.Zero;

			if (operation.HasFlag(CameraOperation.Left))
			{
				shiftVector.X = shiftVector.X - stepVector.X;
			}

			if (operation.HasFlag(CameraOperation.Right))
			{
				shiftVector.X = shiftVector.X + stepVector.X;
			}

			if (operation.HasFlag(CameraOperation.Down))
			{
				shiftVector.Y = shiftVector.Y - stepVector.Y;
			}

			if (operation.HasFlag(CameraOperation.Up))
			{
				shiftVector.Y = shiftVector.Y + stepVector.Y;
			}

			this._Pan(shiftVector);

			this.ConformToEffectiveArea();
		}

		/// <summary>
		/// Moves MoveStep along view axes mapped into world space. Up and Down step forward and
		/// back, and ZoomIn and ZoomOut step along view up.
		/// </summary>
		private void _Walk(CameraOperation operation)
		{
			double moveStep = this.OperationParameter.MoveStep;

			Vector3 rightVector = Vector3.UnitX * moveStep;
			Vector3 forwardVector = -Vector3.UnitZ * moveStep;
			Vector3 upVector = Vector3.UnitY * moveStep;

			rightVector.TransformVector(this.ViewToWorldMatrix);
			forwardVector.TransformVector(this.ViewToWorldMatrix);
			upVector.TransformVector(this.ViewToWorldMatrix);

			Vector3 origin = this.Origin;

			if (operation.HasFlag(CameraOperation.Left))
			{
				origin -= rightVector;
			}

			if (operation.HasFlag(CameraOperation.Right))
			{
				origin += rightVector;
			}

			if (operation.HasFlag(CameraOperation.Down))
			{
				origin -= forwardVector;
			}

			if (operation.HasFlag(CameraOperation.Up))
			{
				origin += forwardVector;
			}

			if (operation.HasFlag(CameraOperation.ZoomOut))
			{
				origin -= upVector;
			}

			if (operation.HasFlag(CameraOperation.ZoomIn))
			{
				origin += upVector;
			}

			this.Origin = origin;

			this.ConformToEffectiveArea();
		}

		/// <summary>
		/// Signs are the reverse of _Rotate, because here the eye circles the reference point
		/// instead of turning in place.
		/// </summary>
		private void _Orbit(CameraOperation operation)
		{
			double angle = this.OperationParameter.RotationAngle;

			double deltaYaw = 0D;
			double deltaPitch = 0D;

			if (operation.HasFlag(CameraOperation.Left))
			{
				deltaYaw -= angle;
			}

			if (operation.HasFlag(CameraOperation.Right))
			{
				deltaYaw += angle;
			}

			if (operation.HasFlag(CameraOperation.Down))
			{
				deltaPitch += angle;
			}

			if (operation.HasFlag(CameraOperation.Up))
			{
				deltaPitch -= angle;
			}

			this._Orbit(deltaYaw, deltaPitch);

			this.ConformToEffectiveArea();
		}

		/// <summary>
		/// ZoomIn subtracts one step and ZoomOut adds one, so a negative delta zooms in. With ratio
		/// 1.2, ZoomIn and delta 0 give 1.2, while a delta of 2 gives 1 / 1.44.
		/// </summary>
		private double _GetZoomScale(CameraOperation operation, double delta)
		{
			if (operation.HasFlag(CameraOperation.ZoomIn))
			{
				delta--;
			}

			if (operation.HasFlag(CameraOperation.ZoomOut))
			{
				delta++;
			}

			double zoomRatio = this.OperationParameter.GetZoomRatio(operation);

			double scale = 1D;

			if (delta < 0D)
			{
				scale *= System.Math.Pow(zoomRatio, -delta);
			}

			if (delta > 0D)
			{
				scale /= System.Math.Pow(zoomRatio, delta);
			}

			return scale;
		}

		private void _Zoom(CameraOperation operation, double delta = 0D)
		{
			double scale = this._GetZoomScale(operation, delta);

			this._Zoom(scale, this.EyeVector);

			this.ConformToEffectiveArea();
		}

		/// <summary>
		/// Zooms along the ray through a device point. In Perspective wheel mode the point is
		/// pushed out from the centre: a 100 px offset becomes 200 px for scale above or equal to
		/// 1, or 20 px for scale 0.8.
		/// </summary>
		private void _Zoom(
			CameraOperation operation,
			Vector2 point,
			double delta)
		{
			double scale = this._GetZoomScale(operation, delta);

			Vector2 deviceSize = this.View.DeviceSize;
			Vector2 deviceCenter = deviceSize / 2D;

			Vector2 targetPoint = point;

			if (Camera.WheelOperationType == CameraWheelOperationType.Perspective)
			{
				double shiftRatio = scale < 1D ? 1D - scale : 2D;

				targetPoint = deviceCenter + (targetPoint - deviceCenter) * shiftRatio;
			}

			Vector3 direction =
				this.View.TransformPositionDeviceToWorld(
					(Point)targetPoint).Vector;

			this._Zoom(scale, direction);

			this.ConformToEffectiveArea();
		}

		/// <summary>
		/// A scale of 0 means a plain drag: the move is turned into device fractions with Y flipped
		/// (device Y grows downward) and panned the opposite way. Otherwise the view pans so the
		/// pinch point stays fixed, zooms along the ray taken before that pan, and then pans by the
		/// drag.
		/// </summary>
		private void _Dolly(
			CameraOperation operation,
			Vector2 point,
			Vector2 vector,
			double scale)
		{
			if (scale == 0D)
			{
				Vector2 deviceSize = this.View.DeviceSize;

				vector = new Vector2(
					vector.X / deviceSize.X,
					-vector.Y / deviceSize.Y);

				this._Pan(-vector);
			}
			else
			{
				Vector2 deviceSize = this.View.DeviceSize;

				Vector2 deviceCenter = deviceSize / 2D;

				// An offset d from the centre becomes d * (1 - 1/scale), so scale 2 with d 100
				// pans 50 px.
				Vector2 panVector =
					point - deviceCenter - (point - deviceCenter) / scale;

				Vector3 direction =
					this.View.TransformPositionDeviceToWorld(
						(Point)(deviceCenter + panVector)).Vector;

				panVector = new Vector2(
					panVector.X / deviceSize.X,
					-panVector.Y / deviceSize.Y);

				vector = new Vector2(
					vector.X / deviceSize.X,
					-vector.Y / deviceSize.Y);

				this._Pan(panVector);
				this._Zoom(scale, direction);
				this._Pan(-vector);
			}

			this.ConformToEffectiveArea();
		}

		/// <summary>
		/// Frames the home area (HomePosition, which takes priority) or the model's effective area
		/// (Fit) and makes its centre the new reference point.
		/// </summary>
		private void _Fit(CameraOperation operation)
		{
			Rect3D area;
			Vector3 referencePoint;

			Vector3 eyeVector = this.EyeVector;

			if (operation.HasFlag(CameraOperation.HomePosition))
			{
				area = this.GetHomeAreaBounds();
				referencePoint = this.GetHomeAreaCenter();
			}
			else if (operation.HasFlag(CameraOperation.Fit))
			{
				area = this.View.Model.EffectiveArea;
				referencePoint = this.View.Model.EffectiveArea.Center;
			}
			else
			{
				return;
			}

			double eyeDistance =
				Vector3.DotProduct(area.Center - this.Origin, eyeVector);

			// If the area centre lies behind the eye, the origin first moves along the eye vector
			// to the centre's plane so the bounds are measured from in front.
			if (eyeDistance <= 0D)
			{
				this.Origin -= eyeVector * eyeDistance;
			}

			Rect3D viewBounds;

			if (operation.HasFlag(CameraOperation.HomePosition))
			{
				viewBounds = this.GetHomeAreaBounds(this.WorldToViewMatrix);
			}
			else
			{
				viewBounds = area.GetTransformedBounds(this.WorldToViewMatrix);
			}

			// The default screen size is restored before measuring, so a window zoom cannot skew
			// the fit.
			this.ScreenSize = this.DefaultScreenSize;

			Vector2 viewportSize = this.View.ViewportSize;

			double distance = this.FocalLength;

			// Compares aspect ratios by cross-multiplying, and the dominant axis decides. Bounds
			// of 1600x600 in an 800x600 viewport are X-dominant and double the distance; bounds
			// smaller than the viewport keep the focal length.
			if ((viewBounds.Size.X * viewportSize.Y) > (viewBounds.Size.Y * viewportSize.X))
			{
				if (viewBounds.Size.X > viewportSize.X)
				{
					distance *= viewBounds.Size.X / viewportSize.X;
				}
			}
			else if (viewBounds.Size.Y > viewportSize.Y)
			{
				distance *= viewBounds.Size.Y / viewportSize.Y;
			}

			this.Origin =
				area.Center + -eyeVector * ((viewBounds.Size.Z / 2D) + distance - this.FocalLength);

			// A second pass measures the area in projection space. Home bounds are padded by a
			// twentieth of their smaller side, and the largest edge magnitude further scales the
			// distance, applied only if the result is at least the focal length.
			Rect3D projectionBounds;

			if (operation.HasFlag(CameraOperation.HomePosition))
			{
				projectionBounds = this.GetHomeAreaBounds(this.WorldToProjectionMatrix);

				double minClipPad =
					System.Math.Min(projectionBounds.Size.X, projectionBounds.Size.Y) / 20D;

				projectionBounds.Inflate(minClipPad);
			}
			else
			{
				projectionBounds = area.GetTransformedBounds(this.WorldToProjectionMatrix);
			}

			double homeEyeDistance =
				System.Math.Max(
					System.Math.Max(-projectionBounds.Left, projectionBounds.Right),
					System.Math.Max(-projectionBounds.Front, projectionBounds.Back));

			distance *= homeEyeDistance;

			if (distance >= this.FocalLength)
			{
				this.Origin =
					area.Center + -eyeVector * ((viewBounds.Size.Z / 2D) + distance - this.FocalLength);
			}

			this.OperationParameter.ReferencePoint = referencePoint;

			this.ConformToEffectiveArea();
		}

		/// <summary>
		/// Walkthrough home. HomePosition puts the eye at the home centre. Fit puts it at the
		/// view-space home bounds' centre, raised to their Top depth and mapped back to world
		/// space. Pitch is levelled and yaw is kept.
		/// </summary>
		private void _Home(CameraOperation operation)
		{
			Vector3 center;

			if (operation.HasFlag(CameraOperation.HomePosition))
			{
				center = this.GetHomeAreaCenter();
			}
			else if (operation.HasFlag(CameraOperation.Fit))
			{
				Rect3D bound = this.GetHomeAreaBounds(this.WorldToViewMatrix);

				center = bound.Center;
				center.Z = bound.Top;

				center.TransformPoint(this.ViewToWorldMatrix);
			}
			else
			{
				return;
			}

			this.Origin = center;
			this.Pitch = 0D;
			this.ScreenSize = this.DefaultScreenSize;

			this.OperationParameter.ReferencePoint = this.GetHomeAreaCenter();

			this.ConformToEffectiveArea();
		}

		/// <summary>
		/// Turns in place by the change in spherical yaw and pitch between the world rays through
		/// the start and end device points; the origin does not move.
		/// </summary>
		private void _Look(
			CameraOperation operation,
			Vector2 point, Vector2 vector)
		{
			Line3D oldLine = this.View.TransformPositionDeviceToWorld(
				(Point)point);

			Line3D newLine =
				this.View.TransformPositionDeviceToWorld(
				(Point)(point + vector));

			double r, oldYaw, oldPitch, nextYaw, nextPitch;

			oldLine.Vector.GetSphericalPolarVector(
				out r, out oldYaw, out oldPitch);

			newLine.Vector.GetSphericalPolarVector(
				out r, out nextYaw, out nextPitch);

			double argYaw = nextYaw - oldYaw;
			double argPitch = nextPitch - oldPitch;

			this.Yaw += argYaw;
			this.Pitch += argPitch;

			this.ConformToEffectiveArea();
		}

		/// <summary>
		/// A drag across the full device width orbits by minus half a turn (-Pi) in yaw, and
		/// likewise for height and pitch.
		/// </summary>
		private void _Orbit(CameraOperation operation, Vector2 vector)
		{
			Vector2 deviceSize = this.View.DeviceSize;

			double yaw =
				-vector.X / deviceSize.X * AngleType.Pi;
			double pitch =
				-vector.Y / deviceSize.Y * AngleType.Pi;

			this._Orbit(yaw, pitch);

			this.ConformToEffectiveArea();
		}

		/// <summary>
		/// Looks by the angle between the ray at the point and the ray at the device centre.
		/// </summary>
		private void _LookToCenter(
			CameraOperation operation,
			Vector2 point)
		{
			Vector2 deviceCenter = this.View.DeviceSize / 2D;

			Vector2 vector = deviceCenter - point;

			this._Look(operation, point, vector);
		}

		/// <summary>
		/// Pans so the point moves to the centre. On an 800x600 device, point (600, 300) gives a
		/// shift of (0.25, 0); only X is negated, because device Y grows downward.
		/// </summary>
		private void _MoveToCenter(
			CameraOperation operation, Vector2 point)
		{
			Vector2 deviceSize = this.View.DeviceSize;

			Vector2 distanceVector = deviceSize / 2D - point;

			Vector2 shiftVector =
				new Vector2(
					-distanceVector.X / deviceSize.X,
					distanceVector.Y / deviceSize.Y);

			this._Pan(shiftVector);

			this.ConformToEffectiveArea();
		}

		/// <summary>
		/// An empty rectangle just zooms out one step. Otherwise the camera aims at the rectangle's
		/// centre ray and shrinks ScreenSize to the rectangle's share of the viewport, which
		/// narrows the field of view until zoom, Fit or Home restores it.
		/// </summary>
		private void _TransformWindow(
			CameraOperation operation,
			Vector2 point,
			Vector2 vector)
		{
			if (vector.X == 0D && vector.Y == 0D)
			{
				this._Zoom(CameraOperation.ZoomOut, 0D);

				return;
			}

			Vector2 deviceSize = this.View.DeviceSize;

			Line3D centerLine =
				this.View.TransformPositionDeviceToWorld(
					(Point)(point + vector / 2D));

			double distance, yaw, pitch;

			centerLine.Vector.GetSphericalPolarVector(out distance, out yaw, out pitch);

			this.Yaw = yaw;
			this.Pitch = pitch;

			Vector2 virtViewport = this.View.ViewportSize;

			virtViewport.X = virtViewport.X * (System.Math.Abs(vector.X) / deviceSize.X);
			virtViewport.Y = virtViewport.Y * (System.Math.Abs(vector.Y) / deviceSize.Y);

			this.ScreenSize = virtViewport;

			this.ConformToEffectiveArea();
		}

		/// <summary>
		/// Flags are tested independently, so one call can run several handlers in this order;
		/// Shift turns instead of walking. Returns whether any handler ran.
		/// </summary>
		private bool _OperateCoreForWalkthrough(
			CameraOperation operation,
			Point point,
			Vector vector,
			double ratio)
		{
			bool result = false;

			if (operation.HasFlag(CameraOperation.Left) ||
				operation.HasFlag(CameraOperation.Right) ||
				operation.HasFlag(CameraOperation.Down) ||
				operation.HasFlag(CameraOperation.Up))
			{
				if (operation.HasFlag(CameraOperation.Shift))
				{
					this._Rotate(operation);
				}
				else
				{
					this._Walk(operation);
				}

				result = true;
			}

			if (operation.HasFlag(CameraOperation.ZoomOut) ||
				operation.HasFlag(CameraOperation.ZoomIn))
			{
				this._Walk(operation);
				result = true;
			}

			if (operation.HasFlag(CameraOperation.HomePosition) ||
				operation.HasFlag(CameraOperation.Fit))
			{
				this._Home(operation);
				result = true;
			}

			if (operation.HasFlag(CameraOperation.Wheel))
			{
				switch (Camera.WheelOperationType)
				{
					case CameraWheelOperationType.Normal:

						this._Zoom(operation, ratio);

						break;

					case CameraWheelOperationType.Cursor:
					case CameraWheelOperationType.Perspective:

						this._Zoom(operation, (Vector2)point, ratio);

						break;
				}

				result = true;
			}

			if (operation.HasFlag(CameraOperation.Drag))
			{
				this._Look(operation, (Vector2)point, (Vector2)vector);
				result = true;
			}

			if (operation.HasFlag(CameraOperation.Centering))
			{
				this._LookToCenter(operation, (Vector2)point);
				result = true;
			}

			if (operation.HasFlag(CameraOperation.WindowZoom))
			{
				this._TransformWindow(operation, (Vector2)point, (Vector2)vector);
				result = true;
			}

			return result;
		}

		/// <summary>
		/// Same flag order as walkthrough, but with orbit, pan, zoom and fit handlers; orbit is
		/// reported only for a mouse drag.
		/// </summary>
		private bool _OperateCoreForObservationMode(
			CameraOperation operation,
			Point point,
			Vector vector,
			double ratio,
			out bool orbit)
		{
			orbit = false;
			bool result = false;

			if (operation.HasFlag(CameraOperation.Left) ||
				operation.HasFlag(CameraOperation.Right) ||
				operation.HasFlag(CameraOperation.Down) ||
				operation.HasFlag(CameraOperation.Up))
			{
				if (operation.HasFlag(CameraOperation.Shift))
				{
					this._Pan(operation);
				}
				else
				{
					this._Orbit(operation);
				}

				result = true;
			}

			if (operation.HasFlag(CameraOperation.ZoomOut) ||
				operation.HasFlag(CameraOperation.ZoomIn))
			{
				this._Zoom(operation, 0D);
				result = true;
			}

			if (operation.HasFlag(CameraOperation.HomePosition) ||
				operation.HasFlag(CameraOperation.Fit))
			{
				this._Fit(operation);
				result = true;
			}

			if (operation.HasFlag(CameraOperation.Wheel))
			{
				switch (Camera.WheelOperationType)
				{
					case CameraWheelOperationType.Normal:

						this._Zoom(operation, ratio);

						break;

					case CameraWheelOperationType.Cursor:
					case CameraWheelOperationType.Perspective:

						this._Zoom(operation, (Vector2)point, ratio);

						break;
				}

				result = true;
			}

			if (operation.HasFlag(CameraOperation.Drag))
			{
				this._Orbit(operation, (Vector2)vector);
				orbit = true;
				result = true;
			}

			if (operation.HasFlag(CameraOperation.DragZoom))
			{
				this._Dolly(operation, (Vector2)point, (Vector2)vector, ratio);
				result = true;
			}

			if (operation.HasFlag(CameraOperation.Centering))
			{
				this._MoveToCenter(operation, (Vector2)point);
				result = true;
			}

			if (operation.HasFlag(CameraOperation.WindowZoom))
			{
				this._TransformWindow(operation, (Vector2)point, (Vector2)vector);
				result = true;
			}

			return result;
		}

		#endregion

		#region Implements of Document

		/// <summary>
		/// Screen mode does nothing and returns false. IsOrbiting is rewritten on every call, so it
		/// is true only right after an observation drag.
		/// </summary>
		protected override bool OperateCore(
			CameraOperation operation,
			Point point,
			Vector vector,
			double ratio)
		{
			var result = false;
			var orbit = false;

			var mode = this.OperationParameter.Mode;

			switch (mode)
			{
			case CameraOperationMode3D.Walkthrough:
				result = this._OperateCoreForWalkthrough(operation, point, vector, ratio);
				break;

			case CameraOperationMode3D.Observation:
				result = this._OperateCoreForObservationMode(operation, point, vector, ratio, out orbit);
				break;

			case CameraOperationMode3D.Screen:
				break;
			}

			this.IsOrbiting = orbit;

			return result;
		}

		#endregion
	}
}
