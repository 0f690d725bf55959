/*
 * Keeps a 2D camera's origin and rotation angle in section coordinates and turns user operations
 * into new origin and screen-size values. The section-to-screen matrix, its inverse and the
 * rotated screen rectangle are computed lazily and cached, and OnChanged clears all three so the
 * next read rebuilds them from the current Origin and Angle. OperateCore tests the operation flags
 * and routes to Shift, Zoom, Home or Pan. Each of those ends with ConformToEffectiveArea, which
 * clamps size and position to the model's effective area in screen coordinates.
 */
using System;
using System.Windows;
using CyteNo.TrendX.Framework;
using CyteNo.TrendX.Math.Geometry;
using CyteNo.TrendX.Math.Geometry2D;
using CyteNo.TrendX.Math.Geometry3D;

namespace CyteNo.TrendX.VisualModel.Base2D
{
	/// <summary>
	/// 2Dカメラを表します。
	/// </summary>
	public class Camera2D : Camera
	{
		#region フィールド

		Vector2 _Origin;
		double _Angle;

		/// <summary>
		/// Lazily built caches where null means stale; the getters below fill them and OnChanged
		/// clears them together.
		/// </summary>
		Matrix2D? _SectionToScreenMatrix;
		Matrix2D? _ScreenToSectionMatrix;
		RotatedRect2D? _ScreenRect;
		/// <summary>
		/// Starts with a fresh instance and the setter rejects null, so this never holds null.
		/// </summary>
		CameraOperationParameter2D _OperationParameter = new CameraOperationParameter2D();

		#endregion

		#region 初期化

		/// <summary>
		/// 原点、回転角度、画面の大きさを指定して、新しい2Dカメラのインスタンスを初期化します。
		/// </summary>
		/// <param name="origin">原点。</param>
		/// <param name="angle">回転角度。</param>
		/// <param name="screenSize">画面の大きさ。</param>
		public Camera2D(Vector2 origin, double angle, Vector2 screenSize)
			: base(screenSize)
		{
			this._Origin = origin;
			this._Angle = angle;
		}

		/// <summary>
		/// 新しい2Dカメラのインスタンスを初期化します。
		/// </summary>
		public Camera2D()
		{
			this._Origin = Vector2.Zero;
			this._Angle = 0.0;
		}
		
		#endregion

		#region プロパティ
		
		View2D View
		{
			// A direct cast, so a base view that is not a View2D throws InvalidCastException;
			// every operation method and ConformToEffectiveArea go through it.
			get { return (View2D)base.View; }
		}

		/// <summary>
		/// 原点を取得または設定します。
		/// </summary>
		public Vector2 Origin
		{
			get { return this._Origin; }
			set
			{
				this._Origin = value;
				// Raised after assignment so handlers read the new origin.
				this.RaiseChanged(null);
			}
		}

		/// <summary>
		/// 回転角度を取得または設定します。
		/// </summary>
		public double Angle
		{
			get { return this._Angle; }
			set
			{
				this._Angle = value;
				this.RaiseChanged(null);
			}
		}

		/// <summary>
		/// 断面座標系からスクリーン座標系への変換行列を取得します。
		/// </summary>
		public Matrix2D SectionToScreenMatrix
		{
			get
			{
				// Translate by -Origin first, then rotate by -Angle, so Origin maps to screen
				// (0,0). Example: Origin (10,0) with Angle 0 maps section point (15,3) to (5,3).
				if (!this._SectionToScreenMatrix.HasValue)
					this._SectionToScreenMatrix = Matrix2D.Translation(-this.Origin) * Matrix2D.Rotation(-this.Angle);

				return this._SectionToScreenMatrix.Value;
			}
		}

		/// <summary>
		/// スクリーン座標系から断面座標系への変換行列を取得します。
		/// </summary>
		public Matrix2D ScreenToSectionMatrix
		{
			get
			{
				if (!this._ScreenToSectionMatrix.HasValue)
				{
					// Built by inverting the forward matrix, so it depends on that cache too;
					// OnChanged clears both at once.
					var matrix = this.SectionToScreenMatrix;
					matrix.Invert();
					this._ScreenToSectionMatrix = matrix;
				}

				return this._ScreenToSectionMatrix.Value;
			}
		}

		/// <summary>
		/// このビューの断面座標系における、カメラの領域を取得します。
		/// </summary>
		public RotatedRect2D ScreenRect
		{
			get
			{
				if (!this._ScreenRect.HasValue)
				{
					var tmp = new RotatedRect2D();

					// The rectangle starts centred on the screen origin: a 200x100 screen gives
					// corner (-100,-50) and size 200x100.
					tmp.Origin = -this.ScreenSize / 2;
					tmp.Size = this.ScreenSize;

					tmp.Angle = this.Angle;

					tmp.Origin.TransformPoint(this.ScreenToSectionMatrix);

					this._ScreenRect = tmp;
				}

				return this._ScreenRect.Value;
			}
		}

		/// <summary>
		/// 操作パラメータを取得または設定します。
		/// </summary>
		public CameraOperationParameter2D OperationParameter
		{
			get { return this._OperationParameter; }
			set
			{
				if (null == value)
					throw new ArgumentNullException();

				this._OperationParameter = value;
			}
		}

		#endregion

		#region メソッド

		/// <summary>
		/// このインスタンスの複製を作成します。
		/// </summary>
		/// <returns>値が複製される <see cref="Camera2D"/>。</returns>
		public override Camera Clone()
		{
			// Copies origin, angle and screen size only; OperationParameter is not copied, so the
			// clone gets a new default instance from the field initializer.
			return new Camera2D(this.Origin, this.Angle, this.ScreenSize);
		}

		/// <summary>
		/// 派生クラスでオーバーライドされた場合、 <see cref="Changed"/> イベントの発生後にすべての情報を再構成するように、このビューのすべてのキャッシュを更新します。
		/// </summary>
		protected override void OnChanged()
		{
			// Both matrices and the rectangle derive from Origin and Angle, so all are cleared
			// before the base handling runs.
			this._ScreenToSectionMatrix = this._SectionToScreenMatrix = null;
			this._ScreenRect = null;

			base.OnChanged();
		}

		/// <summary>
		/// このカメラのサイズを、ビュー領域とモデル領域の交差領域に合わせて調整します。
		/// </summary>
		public override void ConformToEffectiveArea()
		{
			// スクリーン座標系に変換する。
			var matrix = (Matrix4)this.View.Section.CoordinateSystem.WorldToLocalMatrix * (Matrix4)this.SectionToScreenMatrix;
			// Bounds go from world to section-local, then from section to screen, so the clamps
			// below compare axis-aligned screen values.
			var rect = (Rect2D)this.View.Model.EffectiveArea.GetTransformedBounds(matrix);

			// ズーム範囲を取得する。
			var zoomRange = this.View.Model.EffectiveAreaZoomRange;
		
			// スクリーン元の大きさの情報を保持しておく。
			var before = new Rect2D(-this.ScreenSize / 2, this.ScreenSize);

			// カメラのサイズを調整。
			var minimumScreenSize = rect.Size / zoomRange;
			// The screen may be at most the area's size and at least that size divided by the zoom
			// range. Example: a 400-wide area with zoom range 10 allows widths from 40 to 400.
			var maximumScreenSize = rect.Size;

			// Xのサイズを調整する。
			if (before.Size.X < minimumScreenSize.X)
			{
				// Half the size change is added to the origin so the centre stays put: shrinking a
				// width of 500 to 400 moves Origin.X by +50.
				before.Origin.X += (before.Size.X - minimumScreenSize.X) / 2;
				before.Size.X = minimumScreenSize.X;
			}
			else if (before.Size.X > maximumScreenSize.X)
			{
				before.Origin.X += (before.Size.X - maximumScreenSize.X) / 2;
				before.Size.X = maximumScreenSize.X;
			}

			// Yのサイズを調整する。
			if (before.Size.Y < minimumScreenSize.Y)
			{
				before.Origin.Y += (before.Size.Y - minimumScreenSize.Y) / 2;
				before.Size.Y = minimumScreenSize.Y;
			}
			else if (before.Size.Y > maximumScreenSize.Y)
			{
				before.Origin.Y += (before.Size.Y - maximumScreenSize.Y) / 2;
				before.Size.Y = maximumScreenSize.Y;
			}

			// Xの位置を調整する。
			if (before.Origin.X < rect.Left)
				before.Origin.X = rect.Left;
			else if (before.Origin.X > rect.Right - before.Size.X)
				before.Origin.X = rect.Right - before.Size.X;

			// Yの位置を調整する。
			if (before.Origin.Y < rect.Bottom)
				before.Origin.Y = rect.Bottom;
			else if (before.Origin.Y > rect.Top - before.Size.Y)
				before.Origin.Y = rect.Top - before.Size.Y;

			// 中心を断面座標系に変換する。
			var origin = before.Center;
			// The rectangle has been kept inside rect, with X between Left and Right minus width
			// and Y between Bottom and Top minus height, and the lower bound is checked first. Its
			// centre goes back to section coordinates because Origin is stored there.
			origin.TransformPoint(this.ScreenToSectionMatrix);

			// 情報を反映する。
			this.Origin = origin;
			// Both values are computed fully before either property is assigned, since the Origin
			// setter raises a change notification.
			this.ScreenSize = before.Size;
		}

		/// <summary>
		/// カメラのシフト操作を行います。
		/// </summary>
		/// <param name="operation">カメラの操作内容を表す列挙型インスタンス。</param>
		void Shift(CameraOperation operation)
		{
			var shiftRatio = this.OperationParameter.GetShiftRatio(operation);

			var size = this.View.ViewportRect.Size;
			// The step uses the shorter viewport side: an 800x600 viewport with a shift ratio of
			// 0.1 moves 60 units.
			var delta = System.Math.Min(size.X, size.Y) * shiftRatio;
			var dx = Vector2.UnitX * delta;
			var dy = Vector2.UnitY * delta;

			// Transformed as vectors, not points, so only the rotation applies and the step
			// follows the rotated screen axes.
			dx.TransformVector(this.ScreenToSectionMatrix);
			dy.TransformVector(this.ScreenToSectionMatrix);

			var origin = this.Origin;

			// Each direction flag is tested separately, so Left with Right cancels out and Left
			// with Up moves diagonally.
			if (0 != ((int)operation & (int)CameraOperation.ShiftLeft))
				origin -= dx;

			if (0 != ((int)operation & (int)CameraOperation.ShiftRight))
				origin += dx;

			if (0 != ((int)operation & (int)CameraOperation.ShiftDown))
				origin -= dy;

			if (0 != ((int)operation & (int)CameraOperation.ShiftUp))
				origin += dy;

			this.Origin = origin;
			this.ConformToEffectiveArea();
		}

		/// <summary>
		/// カメラのズーム倍率を取得します。
		/// </summary>
		/// <param name="operation">カメラの操作内容を表す列挙型インスタンス。</param>
		/// <param name="ratio">操作割合。</param>
		/// <returns>ズーム倍率。</returns>
		double GetZoomRatio(CameraOperation operation, double ratio)
		{
			double zoomRatio;
			double result;

			// ZoomIn subtracts one and ZoomOut adds one. A positive total gives 1/z^ratio, a
			// negative total gives z^-ratio, and zero gives 1. With z = 2 and ratio 0, ZoomIn
			// yields 2 and ZoomOut yields 0.5.
			if (0 != ((int)operation & (int)CameraOperation.ZoomIn))
				ratio = ratio - 1;

			if (0 != ((int)operation & (int)CameraOperation.ZoomOut))
				ratio = ratio + 1;

			if (0 < ratio)
			{
				zoomRatio = this.OperationParameter.GetZoomRatio(operation);

				result = 1.0 / System.Math.Pow(zoomRatio, ratio);
			}
			else if (0 > ratio)
			{
				zoomRatio = this.OperationParameter.GetZoomRatio(operation);

				result = System.Math.Pow(zoomRatio, -ratio);
			}
			else
				result = 1.0;

			return result;
		}

		/// <summary>
		/// カメラのズーム操作を行います。
		/// </summary>
		/// <param name="operation">カメラの操作内容を表す列挙型インスタンス。</param>
		/// <param name="ratio">操作割合。</param>
		void Zoom(CameraOperation operation, double ratio = 0.0)
		{
			var zoomRatio = this.GetZoomRatio(operation, ratio);

			// Dividing by a result above 1 shrinks the screen: with 2, a 400x300 screen becomes
			// 200x150, which zooms in.
			this.ScreenSize /= zoomRatio;
			this.ConformToEffectiveArea();
		}

		/// <summary>
		/// ホイールによるズーム操作を行います。
		/// </summary>
		/// <param name="operation">カメラの操作内容を表す列挙型インスタンス。</param>
		/// <param name="position">操作位置（デバイス座標）。</param>
		/// <param name="ratio">操作割合。</param>
		void Zoom(CameraOperation operation, Vector2 position, double ratio)
		{
			var zoomRatio = this.GetZoomRatio(operation, ratio);

			var view = this.View;
			// The device position is turned into a section-space anchor point through the view.
			var viewPosition = (Vector2)view.TransformPositionDeviceToView((Point)position).Origin;

			if (CameraWheelOperationType.CurrentOrigin == Camera.WheelOperationType)
			{
				// In CurrentOrigin mode the anchor moves along the line from Origin. With
				// zoomRatio 0.5 the factor is -1, which reflects the point through Origin; with
				// zoomRatio 1 or more the factor is 2.
				var revisingRatio = zoomRatio < 1 ? 1 - 1 / zoomRatio : 2;

				viewPosition = this.Origin + (viewPosition - this.Origin) * revisingRatio;
			}

			// Keeps the anchor at the same place on screen. Example: Origin 0, anchor 10 and
			// zoomRatio 2 give Origin 5 with half the screen size, so 10 stays at the same
			// relative position.
			this.Origin = viewPosition + (this.Origin - viewPosition) / zoomRatio;
			this.ScreenSize /= zoomRatio;
			this.ConformToEffectiveArea();
		}

		/// <summary>
		/// 任意指定のズーム操作を行います。
		/// </summary>
		/// <param name="operation">カメラの操作内容を表す列挙型インスタンス。</param>
		/// <param name="origin">拡大中心（デバイス座標）。</param>
		/// <param name="size">領域（デバイス座標）。</param>
		/// <param name="ratio">操作割合。</param>
		void Zoom(CameraOperation operation, Vector2 origin, Vector2 size, double ratio)
		{
			var deviceSize = this.View.DeviceSize / 2;

			// A ratio of zero only re-centres the camera and leaves the screen size alone; any
			// other ratio also divides the screen size by ratio.
			if (0.0 == ratio)
			{
				var delta = deviceSize - size;

				var result = this.View.TransformPositionDeviceToView((Point)delta);
				this.Origin = (Vector2)result.Origin;
			}
			else
			{
				var delta = deviceSize + origin - deviceSize - (origin - deviceSize) / ratio - size / ratio;

				var result = this.View.TransformPositionDeviceToView((Point)delta);
				this.Origin = (Vector2)result.Origin;

				this.ScreenSize /= ratio;
			}

			this.ConformToEffectiveArea();
		}

		/// <summary>
		/// ホームビュー操作を行います。
		/// </summary>
		/// <param name="operation">カメラの操作内容を表す列挙型インスタンス。</param>
		void Home(CameraOperation operation)
		{
			// スクリーン座標系に変換する。
			var matrix = (Matrix4)this.View.Section.CoordinateSystem.WorldToLocalMatrix * (Matrix4)this.SectionToScreenMatrix;
			Rect2D rect2;

			// HomeHome is checked first, so it wins when both home flags are set; with neither
			// flag set, the method returns without changes.
			if (0 != ((int)operation & (int)CameraOperation.HomeHome))
			{
				var homeArea = this.View.EnabledHomeArea;
				var rect = homeArea.Rect;

				rect2 = (Rect2D)rect.GetTransformedBounds(matrix);

				// The home area is padded by a twentieth of its shorter side: bounds of 200x100
				// are inflated by 5.
				var delta = System.Math.Min(rect2.Size.X, rect2.Size.Y) / 20;
				rect2.Inflate(delta);
			}
			else if (0 != ((int)operation & (int)CameraOperation.HomeEffetiveArea))
			{
				rect2 = (Rect2D)this.View.Model.EffectiveArea.GetTransformedBounds(matrix);
			}
			else
				return;

			// The centre goes back to section coordinates while the size stays in screen units,
			// then the result is clamped like any other operation.
			var center = rect2.Center;
			center.TransformPoint(this.ScreenToSectionMatrix);

			this.Origin = center;
			this.ScreenSize = rect2.Size;
			this.ConformToEffectiveArea();
		}

		/// <summary>
		/// カメラのパン操作を行います。
		/// </summary>
		/// <param name="operation">カメラの操作内容を表す列挙型インスタンス。</param>
		/// <param name="origin">パンの始点。</param>
		void Pan(CameraOperation operation, Vector2 origin)
		{
			// Pan moves the origin straight to the section point under the device position rather
			// than adding an offset.
			var line = this.View.TransformPositionDeviceToView((Point)origin);

			this.Origin = (Vector2)line.Origin;
			this.ConformToEffectiveArea();
		}

		/// <summary>
		/// カメラの矩形操作を行います。
		/// </summary>
		/// <param name="operation">カメラの操作内容を表す列挙型インスタンス。</param>
		/// <param name="origin">矩形の始点。</param>
		/// <param name="size">矩形のサイズ。</param>
		void Zoom(CameraOperation operation, Vector2 origin, Vector2 size)
		{
			// 矩形のサイズが０であるなら、縮小する。
			if (0.0 == size.X && 0.0 == size.Y)
			{
				// A zero-size rectangle zooms out one step through ZoomOut with ratio 0.
				this.Zoom(CameraOperation.ZoomOut, 0.0);
			}
			else
			{
				var start = this.View.TransformPositionDeviceToView((Point)origin);
				var end = this.View.TransformPositionDeviceToView((Point)(origin + size));
			
				// The corners are in section coordinates, and the rectangle is built at the
				// camera's angle so it matches the rotated screen.
				var rect = RotatedRect2D.FromPointsAngle((Vector2)start.Origin, (Vector2)end.Origin, this.Angle);
				rect.Regulate();

				this.ScreenSize = rect.Size;
				this.Origin = rect.Center;
				this.ConformToEffectiveArea();
			}
		}

		/// <summary>
		/// 操作を行います。
		/// </summary>
		/// <param name="operation">カメラの操作内容を表す列挙型インスタンス。</param>
		/// <param name="point">操作位置。</param>
		/// <param name="vector">操作量を表すベクトル。</param>
		/// <param name="ratio">操作割合。</param>
		/// <returns>実際に操作出来たなら <see langword="true"/>、そうでないなら <see langword="false"/>。</returns>
		protected override bool OperateCore(CameraOperation operation, Point point, Vector vector, double ratio)
		{
			// Each flag group is tested on its own, in the order shift, zoom, home, wheel,
			// interval, pan, rectangle, so a combined value runs several operations. The result is
			// true if any group matched.
			bool result = false;

			if (0 != ((int)operation & ((int)CameraOperation.ShiftLeft | (int)CameraOperation.ShiftRight | (int)CameraOperation.ShiftDown | (int)CameraOperation.ShiftUp)))
			{
				this.Shift(operation);

				result = true;
			}

			if (0 != ((int)operation & ((int)CameraOperation.ZoomOut | (int)CameraOperation.ZoomIn)))
			{
				// Uses the default ratio of 0, so this is one step: zoomRatio for ZoomIn and its
				// inverse for ZoomOut.
				this.Zoom(operation);

				result = true;
			}

			if (0 != ((int)operation & ((int)CameraOperation.HomeHome | (int)CameraOperation.HomeEffetiveArea)))
			{
				this.Home(operation);

				result = true;
			}

			if (0 != ((int)operation & ((int)CameraOperation.ZoomWheel)))
			{
				var type = Camera.WheelOperationType;
				// CurrentPosition and CurrentOrigin zoom about the pointer, and None zooms about
				// the centre. Any other type does nothing but still reports true.
				if (CameraWheelOperationType.CurrentPosition == type || CameraWheelOperationType.CurrentOrigin == type)
					this.Zoom(operation, (Vector2)point, ratio);
				else if (CameraWheelOperationType.None == type)
					this.Zoom(operation, ratio);
				
				result = true;
			}

			if (0 != ((int)operation & ((int)CameraOperation.ZoomItv | (int)CameraOperation.PanItv)))
			{
				this.Zoom(operation, (Vector2)point, (Vector2)vector, ratio);
				
				result = true;
			}

			if (0 != ((int)operation & ((int)CameraOperation.PanWheel)))
			{
				this.Pan(operation, (Vector2)point);

				result = true;
			}

			if (0 != ((int)operation & ((int)CameraOperation.ZoomRectangle)))
			{
				this.Zoom(operation, (Vector2)point, (Vector2)vector);
				result = true;
			}

			return result;
		}

		/// <summary>
		/// 座標設計シート上で見込まれるカメラの領域を表す矩形を取得します。
		/// </summary>
		public override Rect2D SheetRect
		{
			// Axis-aligned around Origin with the screen size; Angle is not taken into account.
			get { return Rect2D.FromCenterSize(this.Origin, this.ScreenSize); }
		}

		/// <summary>
		/// 座標設定シート上での矩形にカメラを合わせます。
		/// </summary>
		/// <param name="rect">アタッチする矩形。</param>
		protected override void FitToSheetRect(Rect2D rect)
		{
			this.Origin = rect.Center;
			// Angle is reset to 0 because a sheet rectangle is axis-aligned, matching SheetRect.
			this.Angle = 0;
			this.ScreenSize = rect.Size;
		}

		protected override void OutputDebugDocument(DebuggeeDocumentator documentator)
		{
			const int WIDTH = 12;

			// Base output comes first, then this camera's values; reading ScreenRect here fills
			// its cache if it is empty.
			base.OutputDebugDocument(documentator);

			documentator.AddParagraph("Origin: {0}".AutoIndentRight(WIDTH), this.Origin);
			documentator.AddParagraph("Angle: {0}".AutoIndentRight(WIDTH), this.Angle);
			documentator.AddParagraph("Screen Rect: {0}".AutoIndentRight(WIDTH), this.ScreenRect);

			documentator.BeginSection("Operation Parameter".AutoIndentRight(WIDTH));
			this.OperationParameter.OutputDebugDocument(documentator);
			documentator.EndSection();
		}
		#endregion
	}
}
