namespace CyteNo.TrendX.Math.Geometry3D
{
	using System;
	using System.Linq;
	using CyteNo.TrendX.Framework;
	using CyteNo.TrendX.Math.Geometry;
	using CyteNo.TrendX.Math.Geometry2D;

	/// <summary>
	/// 座標軸に平行な直方体を表現します。
	/// </summary>
	/// <remarks>
	/// <see cref="Origin"/>は各座標が最小の頂点、<see cref="Size"/>は各軸方向の大きさです。
	/// X方向が左右 (Left, Right)、Y方向が前後 (Front, Back)、Z方向が上下 (Bottom, Top) です。
	/// <see cref="Empty"/>は<see cref="Rect2D.Empty"/>と同じく大きさが負の無限大の直方体です。
	/// </remarks>
	[Serializable]
	public struct Rect3D : IFormattable
	{
		public Vector3 Origin;

		public Vector3 Size;

		public static readonly Rect3D Empty = new Rect3D(
			new Vector3(double.PositiveInfinity, double.PositiveInfinity, double.PositiveInfinity),
			new Vector3(double.NegativeInfinity, double.NegativeInfinity, double.NegativeInfinity));

		public Rect3D(Vector3 origin, Vector3 size)
		{
			this.Origin = origin;
			this.Size = size;
		}

		public Rect3D(double x, double y, double z, double sizeX, double sizeY, double sizeZ)
			: this(new Vector3(x, y, z), new Vector3(sizeX, sizeY, sizeZ))
		{
		}

		#region プロパティ

		public bool IsEmpty
		{
			get { return this.Size.X < 0d || this.Size.Y < 0d || this.Size.Z < 0d; }
		}

		public double Left
		{
			get { return this.Origin.X; }
		}

		public double Right
		{
			get { return this.Origin.X + this.Size.X; }
		}

		public double Front
		{
			get { return this.Origin.Y; }
		}

		public double Back
		{
			get { return this.Origin.Y + this.Size.Y; }
		}

		public double Bottom
		{
			get { return this.Origin.Z; }
		}

		public double Top
		{
			get { return this.Origin.Z + this.Size.Z; }
		}

		public Vector3 Center
		{
			get { return this.Origin + this.Size / 2d; }
		}

		/// <summary>
		/// この直方体自身を取得します。
		/// </summary>
		public Rect3D Bounds
		{
			get { return this; }
		}

		/// <summary>
		/// 八つの頂点を取得します。i番目の頂点は、iのビット0, 1, 2が立つ軸 (X, Y, Z) で大きさの分だけ進んだ点です。
		/// </summary>
		public Vector3[] Points
		{
			get
			{
				var origin = this.Origin;
				var size = this.Size;
				return Enumerable.Range(0, 8).Select(i => new Vector3(
					origin.X + ((i & 1) != 0 ? size.X : 0d),
					origin.Y + ((i & 2) != 0 ? size.Y : 0d),
					origin.Z + ((i & 4) != 0 ? size.Z : 0d))).ToArray();
			}
		}

		#endregion

		#region 結合

		public void Unite(Vector3 point)
		{
			if (this.IsEmpty)
			{
				this = new Rect3D(point, Vector3.Zero);
				return;
			}

			var min = new Vector3(Math.Min(this.Left, point.X), Math.Min(this.Front, point.Y), Math.Min(this.Bottom, point.Z));
			var max = new Vector3(Math.Max(this.Right, point.X), Math.Max(this.Back, point.Y), Math.Max(this.Top, point.Z));
			this = new Rect3D(min, max - min);
		}

		public void Unite(Rect3D rect)
		{
			if (rect.IsEmpty)
			{
				return;
			}

			this.Unite(rect.Origin);
			this.Unite(rect.Origin + rect.Size);
		}

		public static Rect3D Unite(Rect3D rect, Vector3 point)
		{
			rect.Unite(point);
			return rect;
		}

		public static Rect3D Unite(Rect3D rect0, Rect3D rect1)
		{
			rect0.Unite(rect1);
			return rect0;
		}

		#endregion

		#region 大きさの調整、変換

		/// <summary>
		/// 各方向の両側に指定された幅だけ広げます。
		/// </summary>
		public void Inflate(double width)
		{
			if (this.IsEmpty)
			{
				return;
			}

			var delta = new Vector3(width, width, width);
			this.Origin -= delta;
			this.Size += delta * 2d;
		}

		/// <summary>
		/// 負の大きさを、同じ範囲を覆う正の値に直します。
		/// </summary>
		public void Regulate()
		{
			if (this.Size.X < 0d)
			{
				this.Origin.X += this.Size.X;
				this.Size.X = -this.Size.X;
			}

			if (this.Size.Y < 0d)
			{
				this.Origin.Y += this.Size.Y;
				this.Size.Y = -this.Size.Y;
			}

			if (this.Size.Z < 0d)
			{
				this.Origin.Z += this.Size.Z;
				this.Size.Z = -this.Size.Z;
			}
		}

		/// <summary>
		/// 行列で変換した頂点を含む、座標軸に平行な最小の直方体を取得します。
		/// </summary>
		public Rect3D GetTransformedBounds(Matrix4 matrix)
		{
			if (this.IsEmpty)
			{
				return Empty;
			}

			if (matrix.IsIdentity)
			{
				return this;
			}

			return this.Points.Aggregate(Empty, (bounds, point) => Unite(bounds, Vector3.TransformPoint(point, matrix)));
		}

		public Rect3D GetTransformedRoughBounds(Matrix4 matrix)
		{
			return this.GetTransformedBounds(matrix);
		}

		/// <summary>
		/// XY平面への投影の矩形に変換します。
		/// </summary>
		public static explicit operator Rect2D(Rect3D rect)
		{
			if (rect.IsEmpty)
			{
				return Rect2D.Empty;
			}

			return new Rect2D((Vector2)rect.Origin, (Vector2)rect.Size);
		}

		/// <summary>
		/// Z方向の大きさが0の直方体に変換します。
		/// </summary>
		public static implicit operator Rect3D(Rect2D rect)
		{
			if (rect.IsEmpty)
			{
				return Empty;
			}

			return new Rect3D((Vector3)rect.Origin, (Vector3)rect.Size);
		}

		#endregion

		#region 文字列表現

		public override string ToString()
		{
			return this.ToString(null, null);
		}

		public string ToString(string format, IFormatProvider provider)
		{
			return DoubleCollectionType.ToString(format, provider, new[] { this.Origin.X, this.Origin.Y, this.Origin.Z, this.Size.X, this.Size.Y, this.Size.Z });
		}

		#endregion
	}
}
