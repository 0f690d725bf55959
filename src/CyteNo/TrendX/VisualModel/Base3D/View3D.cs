using System;
using System.Windows;
using CyteNo.TrendX.Math.Geometry;
using CyteNo.TrendX.Math.Geometry2D;
using CyteNo.TrendX.Math.Geometry3D;

namespace CyteNo.TrendX.VisualModel.Base3D
{
	/// <summary>
	/// モデルの断面を 3D カメラで写すビューを表します。
	/// </summary>
	/// <remarks>
	/// 座標系は次のとおりです。ビュー座標系は断面の座標系です。スクリーン座標系は、原点を画面の中心とし、
	/// X と Y をビューポートの大きさ（<see cref="ViewportSize"/>）で、Z を手前 0 から奥 -1 で表します。
	/// デバイス座標系は描画先のピクセル（左上が原点、Y は下向き）です。
	/// </remarks>
	public class View3D : View
	{
		/// <summary>3D ビューの既定の振る舞いです。</summary>
		public static readonly ViewBehavior DefaultBehavior = ViewBehavior.Movable | ViewBehavior.Intensive;

		readonly DepthBounds depthBounds;
		Snapper snapper;

		/// <summary>振る舞いを指定して、新しい 3D ビューを初期化します。</summary>
		/// <param name="behavior">ビューの振る舞い。</param>
		public View3D(ViewBehavior behavior)
			: base(behavior)
		{
			this.depthBounds = new DepthBounds(this);
			this.ModelAttached += (sender, e) => this.depthBounds.Update(null);
			this.SectionAttached += (sender, e) => this.depthBounds.Update(null);
		}

		/// <summary>既定の振る舞いで、新しい 3D ビューを初期化します。</summary>
		public View3D()
			: this(DefaultBehavior)
		{
		}

		#region プロパティ

		/// <summary>3D カメラを取得または設定します。</summary>
		public new Camera3D Camera
		{
			get { return (Camera3D)base.Camera; }
			set
			{
				if (value == null)
					throw new ArgumentException();
				base.Camera = value;
			}
		}

		/// <summary>3D の描画先を取得または設定します。</summary>
		public new RenderTarget3D RenderTarget
		{
			get { return (RenderTarget3D)base.RenderTarget; }
			set { base.RenderTarget = value; }
		}

		/// <summary>3D ビューを表示するコントロールを取得または設定します。</summary>
		public new ViewControl3D Control
		{
			get { return (ViewControl3D)base.Control; }
			set { base.Control = value; }
		}

		/// <summary>奥行きの範囲を取得します。</summary>
		public DepthBounds DepthBounds
		{
			get { return this.depthBounds; }
		}

		/// <summary>編集できる範囲（断面座標系）を取得します。</summary>
		public Rect3D EditArea
		{
			get
			{
				var area = this.Model.EffectiveArea;
				return this.Section != null ? area.GetTransformedBounds(this.Section.CoordinateSystem.WorldToLocalMatrix) : area;
			}
		}

		/// <summary>ビューポートの大きさ（カメラのスクリーンを、デバイスの縦横比に合わせて広げたもの）を取得します。</summary>
		public override Vector2 ViewportSize
		{
			get
			{
				var screen = this.Camera != null ? this.Camera.ScreenSize : new Vector2(1, 1);
				var device = this.DeviceSize;
				var size = screen;
				if (screen.X * device.Y < screen.Y * device.X)
					size.X = screen.Y * device.X / device.Y;
				else
					size.Y = screen.X * device.Y / device.X;
				return size;
			}
		}

		/// <summary>断面座標系とワールド座標系の変換行列の組を取得します。</summary>
		public override MatrixPair4 ViewMatrix
		{
			get
			{
				if (this.Section == null)
					return new MatrixPair4(Matrix4.Identity, Matrix4.Identity);
				return this.Section.CoordinateSystem.Matrix;
			}
		}

		/// <summary>スクリーン座標系とワールド座標系の変換行列の組を取得します。</summary>
		public override MatrixPair4 ScreenMatrix
		{
			get
			{
				var screen = this.Camera.ScreenSize;
				var toProjection = Matrix4.Scaling(2 / screen.X, 2 / screen.Y, -1);
				var fromProjection = Matrix4.Scaling(screen.X / 2, screen.Y / 2, -1);
				return new MatrixPair4(
					toProjection * this.Camera.ProjectionToWorldMatrix,
					this.Camera.WorldToProjectionMatrix * fromProjection);
			}
		}

		/// <summary>デバイス座標系からスクリーン座標系への変換行列を取得します。</summary>
		public Matrix2D DeviceToScreenMatrix
		{
			get
			{
				var device = this.DeviceSize;
				var viewport = this.ViewportSize;
				return Matrix2D.Translation(-device / 2) * Matrix2D.Scaling(new Vector2(viewport.X / device.X, -viewport.Y / device.Y));
			}
		}

		/// <summary>ワールド座標系から描画用の射影座標系への変換行列を取得します。</summary>
		public Matrix4 WorldRenderMatrix
		{
			get { return this.Camera.RenderMatrix; }
		}

		/// <summary>断面座標系から描画用の射影座標系への変換行列を取得します。</summary>
		public Matrix4 SectionRenderMatrix
		{
			get
			{
				if (this.Section == null)
					return this.WorldRenderMatrix;
				return this.Section.CoordinateSystem.LocalToWorldMatrix * this.WorldRenderMatrix;
			}
		}

		/// <summary>スナップ機能を取得します。</summary>
		protected override Snapper Snapper
		{
			get { return this.snapper ?? (this.snapper = new Snapper(this)); }
		}

		#endregion

		#region 座標の変換

		static Vector3 Project(Vector3 point, Matrix4 m, out double w)
		{
			w = point.X * m.M14 + point.Y * m.M24 + point.Z * m.M34 + m.M44;
			return new Vector3(
				point.X * m.M11 + point.Y * m.M21 + point.Z * m.M31 + m.M41,
				point.X * m.M12 + point.Y * m.M22 + point.Z * m.M32 + m.M42,
				point.X * m.M13 + point.Y * m.M23 + point.Z * m.M33 + m.M43);
		}

		/// <summary>ビュー座標の位置をデバイス座標へ変換します。カメラの後ろにある場合は <see langword="null"/>。</summary>
		public override Point? TransformPositionViewToDevice(Vector3 position)
		{
			var world = position;
			if (this.Section != null)
				world.TransformPoint(this.Section.CoordinateSystem.LocalToWorldMatrix);

			double w;
			var projected = Project(world, this.Camera.WorldToProjectionMatrix, out w);
			if (this.Camera.IsPerspective && w <= 0)
				return null;
			projected /= w;

			var screen = this.Camera.ScreenSize;
			var screenPoint = new Vector2(projected.X * screen.X / 2, projected.Y * screen.Y / 2);
			var toDevice = this.DeviceToScreenMatrix;
			toDevice.Invert();
			screenPoint.TransformPoint(toDevice);
			return (Point)screenPoint;
		}

		/// <summary>デバイス座標の位置を、射影の範囲の手前から奥へ向かうビュー座標の視線へ変換します。</summary>
		public override Line3D TransformPositionDeviceToView(Point position)
		{
			var screenPoint = (Vector2)position;
			screenPoint.TransformPoint(this.DeviceToScreenMatrix);

			var screen = this.Camera.ScreenSize;
			var x = screenPoint.X * 2 / screen.X;
			var y = screenPoint.Y * 2 / screen.Y;
			var toWorld = this.Camera.ProjectionToWorldMatrix;
			var near = Vector3.TransformPoint(new Vector3(x, y, 0), toWorld);
			var far = Vector3.TransformPoint(new Vector3(x, y, 1), toWorld);

			// 射影の奥行き 0 と 1 のどちらが手前かはカメラによるため、視線の向きで手前の点を選ぶ。
			var eye = this.Camera.EyeVector;
			var delta = far - near;
			if (delta.X * eye.X + delta.Y * eye.Y + delta.Z * eye.Z < 0)
			{
				var swap = near;
				near = far;
				far = swap;
			}

			if (this.Section != null)
			{
				var toLocal = this.Section.CoordinateSystem.WorldToLocalMatrix;
				near.TransformPoint(toLocal);
				far.TransformPoint(toLocal);
			}
			return new Line3D(near, far - near);
		}

		/// <summary>指定位置（ワールド座標系）から見た視線の向きを取得します。</summary>
		public override Vector3 GetEyeVector(Vector3 position)
		{
			var camera = this.Camera;
			if (!camera.IsPerspective)
				return camera.EyeVector;

			var eye = Vector3.Zero;
			eye.TransformPoint(camera.ViewToWorldMatrix);
			var vector = position - eye;
			if (vector.IsZero)
				return camera.EyeVector;
			vector.Normalize();
			return vector;
		}

		/// <summary>
		/// 範囲を射影した、射影座標系（X と Y が -1 から 1）での範囲を求めます。
		/// </summary>
		/// <param name="rect">範囲。</param>
		/// <param name="matrix">範囲の座標系から射影座標系への変換行列。</param>
		/// <param name="isPerspective">透視投影なら <see langword="true"/>。</param>
		/// <returns>射影した範囲。範囲が視野の外にある場合は <see langword="null"/>、カメラの位置をまたぐ場合は最大の範囲。</returns>
		public static Rect2D? GetRenderBounds(Rect3D rect, Matrix4 matrix, bool isPerspective)
		{
			double minX = double.MaxValue, minY = double.MaxValue, minZ = double.MaxValue;
			double maxX = double.MinValue, maxY = double.MinValue, maxZ = double.MinValue;
			var behind = 0;

			for (var i = 0; i < 8; i++)
			{
				var corner = new Vector3(
					rect.Origin.X + ((i & 1) != 0 ? rect.Size.X : 0),
					rect.Origin.Y + ((i & 2) != 0 ? rect.Size.Y : 0),
					rect.Origin.Z + ((i & 4) != 0 ? rect.Size.Z : 0));
				double w;
				var p = Project(corner, matrix, out w);
				if (isPerspective && w <= 0)
				{
					behind++;
					continue;
				}
				p /= w;
				minX = System.Math.Min(minX, p.X); maxX = System.Math.Max(maxX, p.X);
				minY = System.Math.Min(minY, p.Y); maxY = System.Math.Max(maxY, p.Y);
				minZ = System.Math.Min(minZ, p.Z); maxZ = System.Math.Max(maxZ, p.Z);
			}

			if (behind == 8)
				return null;
			if (behind > 0)
				return new Rect2D(double.NegativeInfinity, double.NegativeInfinity, double.PositiveInfinity, double.PositiveInfinity);
			if (maxX < -1 || minX > 1 || maxY < -1 || minY > 1 || maxZ < 0 || minZ > 1)
				return null;
			return new Rect2D(minX, minY, maxX - minX, maxY - minY);
		}

		/// <summary>ビューの変換行列で射影した奥行きの範囲を取得します。</summary>
		/// <param name="matrix">ワールド座標系からの変換行列（通常はワールドからビュー空間）。</param>
		public Rect3D GetDepthBounds(Matrix4 matrix)
		{
			return this.depthBounds.Bounds.GetTransformedBounds(matrix);
		}

		internal Rect3D? GetSectionBounds()
		{
			var bounds = this.GetElementBounds(this.Model.ElementBlocks.Main, true, ElementBoundsType.Element);
			if (!bounds.HasValue || this.Section == null)
				return bounds;
			return bounds.Value.GetTransformedBounds(this.Section.CoordinateSystem.LocalToWorldMatrix);
		}

		#endregion

		#region 描画

		/// <summary>断面座標系の範囲が、クリップ範囲またはカメラの視野と交わるかどうかを調べます。</summary>
		protected override bool IntersectsWithViewportCore(Rect3D bounds, Rect3D? clipRect)
		{
			if (clipRect.HasValue)
			{
				var clip = clipRect.Value;
				return bounds.Left <= clip.Right && clip.Left <= bounds.Right
					&& bounds.Front <= clip.Back && clip.Front <= bounds.Back
					&& bounds.Bottom <= clip.Top && clip.Bottom <= bounds.Top;
			}
			if (this.Camera == null)
				return false;
			return GetRenderBounds(bounds, this.SectionRenderMatrix, this.Camera.IsPerspective).HasValue;
		}

		/// <summary>ビューポートの矩形（スクリーン座標系）を、カメラの視野の錐台の検索範囲にします。</summary>
		public override GeometryQueryRange CreateProbeGeometryQueryRange(View inputView, Rect2D bounds)
		{
			return Frustum3DGeometryQueryRange.CreateFromViewBounds(this, bounds);
		}

		/// <summary>要素を不透明な部分、透明な部分の順に描く描画器を作成します。</summary>
		public virtual ElementsDrawer3D CreateElementsDrawer()
		{
			return new ElementsDrawer3D(this);
		}

		#endregion

		#region 複製

		/// <summary>新しい 3D ビューを作成します。</summary>
		public override View CreateInstance()
		{
			return new View3D(this.Behavior);
		}

		/// <summary>元のビューの設定と奥行きの範囲の求め方を写します。</summary>
		public override void CloneCore(View source)
		{
			base.CloneCore(source);
			this.depthBounds.Mode = ((View3D)source).depthBounds.Mode;
		}

		#endregion
	}
}
