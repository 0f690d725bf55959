namespace CyteNo.TrendX.Math.Geometry3D
{
	using System;
	using System.Linq;
	using CyteNo.TrendX.Framework;
	using CyteNo.TrendX.Math.Geometry;

	/// <summary>
	/// 三次元の折れ線を表現します。
	/// </summary>
	[Serializable]
	public struct Polyline3D : IFormattable
	{
		public Vector3[] Points;

		public Polyline3D(params Vector3[] points)
		{
			this.Points = points;
		}

		public bool IsEmpty
		{
			get { return this.Points == null || this.Points.Length == 0; }
		}

		public Rect3D Bounds
		{
			get { return this.GetTransformedBounds(Matrix4.Identity); }
		}

		public Rect3D RoughBounds
		{
			get { return this.Bounds; }
		}

		public Rect3D GetTransformedBounds(Matrix4 matrix)
		{
			if (this.IsEmpty)
			{
				return Rect3D.Empty;
			}

			return this.Points.Aggregate(Rect3D.Empty, (bounds, point) => Rect3D.Unite(bounds, Vector3.TransformPoint(point, matrix)));
		}

		public Rect3D GetTransformedRoughBounds(Matrix4 matrix)
		{
			return this.RoughBounds.GetTransformedRoughBounds(matrix);
		}

		/// <summary>
		/// 頂点の配列を複製した<see cref="Polyline3D"/>を返します。
		/// </summary>
		public Polyline3D Clone()
		{
			return new Polyline3D(this.Points == null ? null : (Vector3[])this.Points.Clone());
		}

		#region 文字列表現

		/// <summary>
		/// 頂点の座標 (X, Y, Z の繰り返し) の並びの文字列を<see cref="Polyline3D"/>に変換を試みます。
		/// 失敗した場合は既定値が格納されます。
		/// </summary>
		public static bool TryParse(string source, IFormatProvider provider, out Polyline3D value)
		{
			double[] numbers;
			if (!DoubleCollectionType.TryParse(source, provider, out numbers) || numbers.Length % 3 != 0)
			{
				value = default(Polyline3D);
				return false;
			}

			value = new Polyline3D(Enumerable.Range(0, numbers.Length / 3).Select(i => new Vector3(numbers[3 * i], numbers[3 * i + 1], numbers[3 * i + 2])).ToArray());
			return true;
		}

		public static bool TryParse(string source, out Polyline3D value)
		{
			return TryParse(source, null, out value);
		}

		public override string ToString()
		{
			return this.ToString(null, null);
		}

		public string ToString(string format, IFormatProvider provider)
		{
			return DoubleCollectionType.ToString(format, provider, (this.Points ?? new Vector3[0]).SelectMany(point => new[] { point.X, point.Y, point.Z }).ToArray());
		}

		#endregion
	}
}
