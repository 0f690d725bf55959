/*
 * Abstract 3D camera that builds view, projection and render matrices from three abstract
 * providers, plus their inverses, composites and world-space direction vectors. It computes each
 * one on first read and caches it until OnChanged clears every cache. Once attached to a view, it
 * listens to the view's depth-bounds events and keeps one copy of the bounds for each depth mode.
 * It raises its own change only when the copy for the current mode really differs. Through
 * IAnimatable it moves animation states onto the subclass's AnimationTransform/Backup/Restore. On
 * an orbit drag it can move the operation reference point to the depth hit under the cursor.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;

using System.Windows;
using CyteNo.TrendX.Math.Geometry;
using CyteNo.TrendX.Math.Geometry3D;
using CyteNo.TrendX.VisualModel.Base3D.Document;
using CyteNo.TrendX.VisualModel.Document;

namespace CyteNo.TrendX.VisualModel.Base3D
{
	/// <summary>
	/// 3Dカメラを表す。
	/// </summary>
	public abstract class Camera3D : Camera
,
		IAnimatable
	{
		//--------------------------------------------------------------------------------
		// [FIELDS]

		private readonly bool isPerspective;
		/// <summary>
		/// Distance along view-space -Z that ScreenPlane uses.
		/// </summary>
		private double focalLength;
		/// <summary>
		/// Each nullable cache below stays null until its getter first runs and is reset to null in
		/// OnChanged, so every read after a change recomputes it.
		/// </summary>
		private Matrix4? worldToViewMatrix;
		private Matrix4? viewToWorldMatrix;
		private Matrix4? viewToProjectionMatrix;
		private Matrix4? projectionToViewMatrix;
		private Matrix4? worldToProjectionMatrix;
		private Matrix4? projectionToWorldMatrix;
		private Matrix4? renderViewToProjectionMatrix;
		private Matrix4? renderMatrix;
		private Vector3? eyeVector;
		private Vector3? upVector;
		private Vector3? rightVector;
		private Plane3D? screenPlane;
		/// <summary>
		/// Last depth bounds seen for each DepthBoundsMode. Comparing against these stops a change
		/// from being raised when the view reports the same bounds again.
		/// </summary>
		private Rect3D modelDepthBounds;
		private Rect3D homeDepthBounds;
		private Rect3D sectionDepthBounds;
		/// <summary>
		/// Never null: it starts with an instance and the setter rejects null.
		/// </summary>
		private CameraOperationParameter3D operationParameter = new CameraOperationParameter3D();

		/// <summary>
		/// マウスドラッグによる回転操作の種類。
		/// </summary>
		public static CameraDragOrbitOperationType3D
			DragOrbitOperationType;

		/// <summary>
		/// May be null; the IAnimatable members that use it then do nothing.
		/// </summary>
		private Animations3D animations;

		/// <summary>
		/// Written only by derived classes through the protected IsOrbiting setter.
		/// </summary>
		private bool isOrbiting;
		//--------------------------------------------------------------------------------
		// [PROTECTED METHODS]
		protected abstract Matrix4 GetViewMatrix();
		/// <summary>
		/// Like GetViewMatrix, these are called only from the caching getters, so each runs at most
		/// once between changes.
		/// </summary>
		protected abstract Matrix4 GetProjectionMatrix();
		protected abstract Matrix4 GetRenderProjectionMatrix();

		//--------------------------------------------------------------------------------
		// [PUBLIC METHODS]
		public abstract void AnimationBackup();
		/// <summary>
		/// Called from the IAnimatable members below; AnimationTransform receives the matrix of the
		/// current animation state.
		/// </summary>
		public abstract void AnimationRestore();
		public abstract void AnimationTransform(
			Matrix4 transform);

		//--------------------------------------------------------------------------------
		// [PROTECTED CONSTRUCTORS]
		protected Camera3D(bool isPerspective, Vector2 screenSize,
			double focalLength)
			: base(screenSize)
		{
			this.isPerspective = isPerspective;
			this.focalLength = focalLength;
			// Hooking attach and detach makes the depth-bounds handler follow whichever view the
			// camera is on.
			ViewAttached += this.Camera3D_ViewAttached;
			ViewDetaching += this.Camera3D_ViewDetaching;
		}

		/// <summary>
		/// This overload never assigns focalLength, so it stays 0 until FocalLength is set.
		/// </summary>
		protected Camera3D(bool isPerspective)
		{
			this.isPerspective = isPerspective;
			ViewAttached += this.Camera3D_ViewAttached;
			ViewDetaching += this.Camera3D_ViewDetaching;
		}

		public new View3D View
		{
			get
			{
				// The cast throws if the base view is not a View3D, and yields null when there is
				// no view.
				return (View3D) base.View;
			}
		}

		public bool IsPerspective
		{
			get { return this.isPerspective; }
		}

		public double FocalLength
		{
			get { return this.focalLength; }

			set
			{
				// Passes null content to RaiseChanged.
				this.focalLength = value; RaiseChanged(null);
			}
		}

		public Matrix4 WorldToViewMatrix
		{
			get
			{
				if (!this.worldToViewMatrix.HasValue)
				{
					this.worldToViewMatrix = GetViewMatrix();
				}
				return this.worldToViewMatrix.Value;
			}
		}

		public Matrix4 ViewToWorldMatrix
		{
			get
			{
				if (!this.viewToWorldMatrix.HasValue)
				{
					// Inverse of the world-to-view transform.
					Matrix4 matrix = WorldToViewMatrix;
					// Matrix4 is a value type (it is used as Matrix4?), so inverting this local
					// copy leaves the cached WorldToViewMatrix unchanged.
					matrix.Invert();
					this.viewToWorldMatrix = matrix;
				}
				return this.viewToWorldMatrix.Value;
			}
		}

		public Matrix4 ViewToProjectionMatrix
		{
			get
			{
				if (!this.viewToProjectionMatrix.HasValue)
				{
					this.viewToProjectionMatrix = GetProjectionMatrix();
				}
				return this.viewToProjectionMatrix.Value;
			}
		}

		public Matrix4 ProjectionToViewMatrix
		{
			get
			{
				if (!this.projectionToViewMatrix.HasValue)
				{
					// Inverse of the view-to-projection transform.
					Matrix4 matrix = ViewToProjectionMatrix;
					matrix.Invert();
					this.projectionToViewMatrix = matrix;
				}
				return this.projectionToViewMatrix.Value;
			}
		}

		public Matrix4 WorldToProjectionMatrix
		{
			get
			{
				if (!this.worldToProjectionMatrix.HasValue)
				{
					// World -> view -> projection.
					this.worldToProjectionMatrix = WorldToViewMatrix * ViewToProjectionMatrix;
				}
				return this.worldToProjectionMatrix.Value;
			}
		}

		public Matrix4 ProjectionToWorldMatrix
		{
			get
			{
				if (!this.projectionToWorldMatrix.HasValue)
				{
					// Projection -> view -> world.
					this.projectionToWorldMatrix = ProjectionToViewMatrix * ViewToWorldMatrix;
				}
				return this.projectionToWorldMatrix.Value;
			}
		}

		public Matrix4 RenderViewToProjectionMatrix
		{
			get
			{
				if (!this.renderViewToProjectionMatrix.HasValue)
				{
					this.renderViewToProjectionMatrix = GetRenderProjectionMatrix();
				}
				return this.renderViewToProjectionMatrix.Value;
			}
		}

		public Matrix4 RenderMatrix
		{
			get
			{
				if (!this.renderMatrix.HasValue)
				{
					// World -> view -> render projection.
					this.renderMatrix = WorldToViewMatrix * RenderViewToProjectionMatrix;
				}
				return this.renderMatrix.Value;
			}
		}

		public Vector3 EyeVector
		{
			get
			{
				if (!this.eyeVector.HasValue)
				{
					// View-space -Z is the viewing direction. Normalizing removes any scale that
					// ViewToWorldMatrix carries.
					Vector3 vector = -Vector3.UnitZ;
					vector.TransformVector(ViewToWorldMatrix);
					vector.Normalize();
					this.eyeVector = vector;
				}
				return this.eyeVector.Value;
			}
		}

		public Vector3 UpVector
		{
			get
			{
				if (!this.upVector.HasValue)
				{
					// Same as EyeVector, but maps view-space +Y.
					Vector3 vector = Vector3.UnitY;
					vector.TransformVector(ViewToWorldMatrix);
					vector.Normalize();
					this.upVector = vector;
				}
				return this.upVector.Value;
			}
		}

		public Vector3 RightVector
		{
			get
			{
				if (!this.rightVector.HasValue)
				{
					// Same as EyeVector, but maps view-space +X.
					Vector3 vector = Vector3.UnitX;
					vector.TransformVector(ViewToWorldMatrix);
					vector.Normalize();
					this.rightVector = vector;
				}
				return this.rightVector.Value;
			}
		}

		public Plane3D ScreenPlane
		{
			get
			{
				if (!this.screenPlane.HasValue)
				{
					// Point FocalLength in front of the eye on the view axis. With FocalLength 50
					// it is view (0,0,-50) mapped to world, and the plane through it takes
					// EyeVector as normal.
					Vector3 point =
						new Vector3(0.0, 0.0, -FocalLength);
					point.TransformPoint(ViewToWorldMatrix);
					this.screenPlane = Plane3D.FromPointNormal(point, EyeVector);
				}
				return this.screenPlane.Value;
			}
		}
		[Obsolete("View.GetDepthBounds")]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public Rect3D GetDepthBounds(Matrix4 matrix)
		{
			return this.View.GetDepthBounds(matrix);
		}

		public Rect3D GetHomeAreaBounds(Matrix4? matrix = null)
		{
			// With no matrix the untransformed home-area box is returned. Otherwise the result is
			// the bounds of the transformed box.
			Rect3D bounds =
				this.View.EnabledHomeArea.Rect;
			if (matrix != null)
			{
				bounds = bounds.GetTransformedBounds(matrix.Value);
			}
			return bounds;
		}

		public Vector3 GetHomeAreaCenter()
		{
			return this
				.View.EnabledHomeArea.Rect.Center;
		}

		public CameraOperationParameter3D OperationParameter
		{
			get
			{
				return this.operationParameter;
			}

			set
			{
				if (value == null)
				{
					throw new ArgumentNullException();
				}
				this.operationParameter = value;
			}
		}

		protected override void OnChanged()
		{
			// Clears every cache before calling the base, so any code reached from base.OnChanged
			// that reads these properties gets recomputed values.
			this.screenPlane = null;
			this.worldToViewMatrix = null;
			this.viewToWorldMatrix = null;
			this.viewToProjectionMatrix = null;
			this.projectionToViewMatrix = null;
			this.worldToProjectionMatrix = null;
			this.projectionToWorldMatrix = null;
			this.renderViewToProjectionMatrix = null;
			this.renderMatrix = null;
			this.eyeVector = null;
			this.upVector = null;
			this.rightVector = null;
			base.OnChanged();
		}

		//--------------------------------------------------------------------------------
		// [PRIVATE METHODS]

		private void Camera3D_ViewAttached(object sender, EventArgs e)
		{
			// Paired with the unsubscribe in ViewDetaching, so at most one subscription is live
			// per attached view.
			this.View.DepthBounds.Changed +=
				this.View_DepthBoundsChanged;
		}

		private void Camera3D_ViewDetaching(object sender, EventArgs e)
		{
			this.View.DepthBounds.Changed -=
				this.View_DepthBoundsChanged;
		}

		private bool UpdateDepthBounds(ref Rect3D bounds)
		{
			Rect3D rect = this.View.DepthBounds.Bounds;
			// Exact comparison of all six components with no tolerance. The stored copy is
			// overwritten, and true returned, only when some component differs.
			if (rect.Origin.X == bounds.Origin.X && rect.Size.X ==
				bounds.Size.X && rect.Origin.Y == bounds.Origin.Y
				&& rect.Size.Y == bounds.Size.Y && rect.Origin.Z ==
				bounds.Origin.Z
				&& rect.Size.Z == bounds.Size.Z)
			{
				return false;
			}
			bounds = rect;
			return true;
		}

		private void View_DepthBoundsChanged(object sender,
			DepthBoundsChangedEventArgs e)
		{
			bool isChanged = false;
			// Only the stored copy for the current mode is compared and updated. A mode with no
			// case here leaves isChanged false.
			switch (this.View.DepthBounds.Mode)
			{
			case DepthBoundsMode.Model:
				isChanged = this.UpdateDepthBounds(ref this.modelDepthBounds);
				break;

			case DepthBoundsMode.Home:
				isChanged = this.UpdateDepthBounds(ref this.homeDepthBounds);
				break;

			case DepthBoundsMode.Section:
				isChanged = this.UpdateDepthBounds(ref this.sectionDepthBounds);
				break;
			}

			if (isChanged)
			{
				// The event's Content is passed on with the camera change.
				RaiseChanged(e.Content);
			}
		}

		/// <summary>
		/// カメラのアニメーションを取得または設定する。
		/// </summary>
		public Animations3D Animations
		{
			get { return this.animations; }
			set { this.animations = value; }
		}

		void IAnimatable.GetDescriptions(
			List<AnimationDescription> descriptions)
		{
			if (this.Animations != null)
			{
				this.Animations.GetDescriptions(descriptions);
			}
		}

		Rect3D IAnimatable.GetWholeBounds(
			OperationElementModifier modifier, bool isExact)
		{
			// The camera reports no geometric bounds of its own.
			return Rect3D.Empty;
		}

		Rect3D IAnimatable.GetAnimationBounds(string id,
			OperationElementModifier modifier, bool isExact)
		{
			return Rect3D.Empty;
		}

		void IAnimatable.Update(string id, double time)
		{
			if (this.Animations != null)
			{
				// Sets the time for the given id, then reads the combined state (null argument).
				// The camera is moved only when both a state and a transform exist.
				this.Animations.SetCurrentTime(id, time);
				AnimationState3D state =
					this.Animations.GetState(null);
				if (state != null)
				{
					Matrix4? transform = state.Transform;
					if (transform != null)
					{
						this.AnimationTransform(transform
							.Value);
					}
				}
			}
		}

		void IAnimatable.Backup()
		{
			if (this.Animations != null)
			{
				// Saves only the camera pose; the animation timeline itself is not backed up here.
				this.AnimationBackup();
			}
		}

		void IAnimatable.Restore()
		{
			if (this.Animations != null)
			{
				// The timeline is restored first, then the camera pose.
				this.Animations.Restore();
				this.AnimationRestore();
			}
		}

		void IAnimatable.Apply()
		{
			if (this.Animations != null)
			{
				// After the animation is committed, the pose is backed up again so later Restore
				// calls return to the applied state.
				this.Animations.Apply();
				this.AnimationBackup();
			}
		}

		protected override void OutputDebugDocument(DebuggeeDocumentator documentator)
		{
			base.OutputDebugDocument(documentator);

			documentator.AddParagraph("FocalLength {0}",
				this.FocalLength);
			documentator.BeginSection("Depth bounds");
			this.OperationParameter.OutputDebugDocument(documentator);
			documentator.EndSection();

			if (this.Animations != null)
			{
				documentator.BeginSection("Animations");
				this.Animations.OutputDebugDocument(documentator);
				documentator.EndSection();
			}
		}
		/// <summary>
		/// 回転操作が実行中かどうかを取得する。
		/// </summary>
		public bool IsOrbiting
		{
			get { return this.isOrbiting; }
			protected set { this.isOrbiting = value; }
		}

		/// <summary>
		/// 指定された点でヒットテストを行い、
		/// ヒットした位置をカメラ操作の基準点とする。
		/// </summary>
		private void SetReferencePointByHitTest(Point point)
		{
			// Without a command manager the reference point is left unchanged.
			if (this.View.CommandManager == null)
			{
				return;
			}
			var support = this.View.CommandManager.GetSupport<
				CommandSupport>();
			// The point is mapped device-to-screen. The hit range is mapped as a vector, without
			// translation, and its length taken. For example, a 5-unit device range under a 0.5
			// scale becomes 2.5.
			var hitTestPoint = (Vector2) point;
			double pointHitTestRangeInDevice =
				support.PointHitTestRangeInDevice;
			var valueEx = new Vector2(
				pointHitTestRangeInDevice, 0.0);
			Matrix2D matrix = this.View.DeviceToScreenMatrix;
			hitTestPoint.TransformPoint(matrix);
			valueEx.TransformVector(matrix);
			pointHitTestRangeInDevice = valueEx.Length;
			var parameter = new PointHitTestParameter(hitTestPoint,
				pointHitTestRangeInDevice);
			parameter.TestsFill = true;
			var operation =
				new HitTestElementOperation(this.View, parameter);
			ElementBlock elements = this.View.Model.ElementBlocks.Main;
			var iterator = new ElementIterator(elements);
			// Only visible elements on visible layers, within the view's current section, are
			// tested element by element.
			iterator.Section = this.View.Section;
			iterator.Filter =
				ElementIteratorFilter
				.ElementVisible | ElementIteratorFilter.LayerVisible;
			iterator.OperationUnit = ElementOperationUnit.Element;
			if (iterator.HitTest(operation))
			{
				// The device ray's vector is scaled by the hit's MaxDepth, so ray.End is the point
				// under the cursor at the hit depth. With no hit the reference point stays as it
				// was.
				double maxDepth = operation.MaxDepth;
				Line3D ray =
					this.View.TransformPositionDeviceToWorld(
						point);
				ray.Vector = ray.Vector * maxDepth;
				this.OperationParameter.ReferencePoint = ray.End;
			}
		}

		protected override void BeginOperation(
			CameraOperation operation, Point point)
		{
			// The base runs first. Only an orbit drag in CentersDragStartPoint mode then moves the
			// reference point.
			base.BeginOperation(operation, point);
			if (operation == CameraOperation.Orbit && DragOrbitOperationType ==
				CameraDragOrbitOperationType3D.CentersDragStartPoint)
			{
				this.SetReferencePointByHitTest(point);
			}
		}
	}
}
