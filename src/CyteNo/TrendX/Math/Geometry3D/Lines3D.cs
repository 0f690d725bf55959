namespace CyteNo.TrendX.Math.Geometry3D
{
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using CyteNo.TrendX.Framework;
	using CyteNo.TrendX.Math.Geometry;

	/// <summary>
	/// 頂点の配列と、二つずつ組にした頂点番号の配列で表す三次元の線分の集まりを表現します。
	/// </summary>
	[Serializable]
	public struct Lines3D : IFormattable
	{
		public Vector3[] Points;

		/// <summary>
		/// 線分ごとに始点と終点の頂点番号を並べた配列を示します。
		/// </summary>
		public uint[] Indices;

		public Lines3D(Vector3[] points, uint[] indices)
		{
			this.Points = points;
			this.Indices = indices;
		}

		public bool IsEmpty
		{
			get { return this.Points == null || this.Points.Length == 0 || this.Indices == null || this.Indices.Length < 2; }
		}

		/// <summary>
		/// 線分を順に取得します。
		/// </summary>
		public IEnumerable<Line3D> Edges
		{
			get
			{
				if (this.IsEmpty)
				{
					return Enumerable.Empty<Line3D>();
				}

				var points = this.Points;
				var indices = this.Indices;
				return Enumerable.Range(0, indices.Length / 2).Select(i => Line3D.FromStartEnd(points[indices[2 * i]], points[indices[2 * i + 1]]));
			}
		}

		/// <summary>
		/// 線分が使う頂点を含む、座標軸に平行な最小の直方体を取得します。
		/// </summary>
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

			var points = this.Points;
			return this.Indices.Aggregate(Rect3D.Empty, (bounds, index) => Rect3D.Unite(bounds, Vector3.TransformPoint(points[index], matrix)));
		}

		public Rect3D GetTransformedRoughBounds(Matrix4 matrix)
		{
			return this.RoughBounds.GetTransformedRoughBounds(matrix);
		}

		/// <summary>
		/// 頂点を行列で変換します。頂点の配列は書き換えられます。
		/// </summary>
		public void Transform(Matrix4 matrix)
		{
			if (this.Points == null || matrix.IsIdentity)
			{
				return;
			}

			for (int i = 0; i < this.Points.Length; i++)
			{
				this.Points[i].TransformPoint(matrix);
			}
		}

		/// <summary>
		/// 頂点と頂点番号の配列を複製した<see cref="Lines3D"/>を返します。
		/// </summary>
		public Lines3D Clone()
		{
			return new Lines3D(
				this.Points == null ? null : (Vector3[])this.Points.Clone(),
				this.Indices == null ? null : (uint[])this.Indices.Clone());
		}

		#region 文字列表現

		/// <summary>
		/// "頂点の座標の並び/頂点番号の並び" の形式の文字列を<see cref="Lines3D"/>に変換を試みます。
		/// 失敗した場合は既定値が格納されます。
		/// </summary>
		public static bool TryParse(string source, IFormatProvider provider, out Lines3D value)
		{
			value = default(Lines3D);
			var parts = source == null ? null : source.Split('/');
			double[] numbers;
			uint[] indices = null;
			if (parts == null || parts.Length != 2
				|| !DoubleCollectionType.TryParse(parts[0], provider, out numbers) || numbers.Length % 3 != 0
				|| !UInt32CollectionType.TryParse(parts[1], provider, ref indices) || indices.Length % 2 != 0)
			{
				return false;
			}

			var points = Enumerable.Range(0, numbers.Length / 3).Select(i => new Vector3(numbers[3 * i], numbers[3 * i + 1], numbers[3 * i + 2])).ToArray();
			if (indices.Any(index => index >= points.Length))
			{
				return false;
			}

			value = new Lines3D(points, indices);
			return true;
		}

		public static bool TryParse(string source, out Lines3D value)
		{
			return TryParse(source, null, out value);
		}

		public override string ToString()
		{
			return this.ToString(null, null);
		}

		public string ToString(string format, IFormatProvider provider)
		{
			var numbers = (this.Points ?? new Vector3[0]).SelectMany(point => new[] { point.X, point.Y, point.Z }).ToArray();
			var separator = DoubleCollectionType.Separator(provider).ToString();
			var indices = string.Join(separator, (this.Indices ?? new uint[0]).Select(index => index.ToString(DoubleType.Provider(provider))));
			return DoubleCollectionType.ToString(format, provider, numbers) + "/" + indices;
		}

		#endregion
	}
}
