namespace CyteNo.TrendX.Math.Geometry3D
{
	using System;
	using CyteNo.TrendX.Math.Geometry;

	/// <summary>
	/// 三次元の三角形を表現します。
	/// </summary>
	/// <remarks>
	/// 表は、頂点が反時計回りに見える側 (法線 (Point1-Point0)×(Point2-Point0) の側) です。
	/// </remarks>
	[Serializable]
	public struct Triangle3D
	{
		public Vector3 Point0;

		public Vector3 Point1;

		public Vector3 Point2;

		public Triangle3D(Vector3 point0, Vector3 point1, Vector3 point2)
		{
			this.Point0 = point0;
			this.Point1 = point1;
			this.Point2 = point2;
		}

		/// <summary>
		/// 面の法線 (正規化していません) を取得します。
		/// </summary>
		public Vector3 Normal
		{
			get { return Vector3.CrossProduct(this.Point1 - this.Point0, this.Point2 - this.Point0); }
		}

		/// <summary>
		/// 半直線と三角形を含む平面との交点を取得します。
		/// </summary>
		/// <param name="ray">始点から延びる半直線。</param>
		/// <param name="probesFront">表側から当たる場合を調べるならtrue。</param>
		/// <param name="probesBack">裏側から当たる場合を調べるならtrue。</param>
		/// <returns>交点。平行、始点の後ろ側、または調べない側から当たる場合はnull。</returns>
		public Vector3? Probe(Line3D ray, bool probesFront, bool probesBack)
		{
			var normal = this.Normal;
			double denominator = Vector3.DotProduct(normal, ray.Vector);
			if (denominator == 0d)
			{
				return null;
			}

			// The ray runs against the normal when it hits the front face.
			if (denominator < 0d ? !probesFront : !probesBack)
			{
				return null;
			}

			double t = Vector3.DotProduct(normal, this.Point0 - ray.Origin) / denominator;
			if (t < 0d)
			{
				return null;
			}

			return ray.Origin + ray.Vector * t;
		}

		/// <summary>
		/// 三角形の平面上にある点が、三角形の内側 (境界を含む) にあるかどうかを判定します。
		/// </summary>
		public bool Contains(Vector3 point)
		{
			var normal = this.Normal;
			var c0 = Vector3.DotProduct(Vector3.CrossProduct(this.Point1 - this.Point0, point - this.Point0), normal);
			var c1 = Vector3.DotProduct(Vector3.CrossProduct(this.Point2 - this.Point1, point - this.Point1), normal);
			var c2 = Vector3.DotProduct(Vector3.CrossProduct(this.Point0 - this.Point2, point - this.Point2), normal);
			double tolerance = -RealType.TinyValue * normal.SquareLength;
			return c0 >= tolerance && c1 >= tolerance && c2 >= tolerance;
		}

		/// <summary>
		/// <paramref name="origin"/>から<paramref name="vector"/>の方向に進む半直線が三角形に当たるときの、
		/// <paramref name="vector"/>を単位とした距離を取得します。当たらなければnullです。両面とも調べます。
		/// </summary>
		public double? Probe(Vector3 origin, Vector3 vector)
		{
			var point = this.Probe(new Line3D(origin, vector), true, true);
			if (point == null || !this.Contains(point.Value))
			{
				return null;
			}

			double square = vector.SquareLength;
			return Vector3.DotProduct(point.Value - origin, vector) / square;
		}
	}
}
