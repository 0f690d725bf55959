namespace CyteNo.TrendX.Math.Geometry3D
{
	using System;
	using CyteNo.TrendX.Framework;
	using CyteNo.TrendX.Math.Geometry;

	/// <summary>
	/// 原点と各軸方向の拡大率で表す三次元の局所座標系を表現します。
	/// </summary>
	/// <remarks>
	/// 局所座標は拡大、原点への平行移動の順に全体座標へ移されます。
	/// </remarks>
	[Serializable]
	public struct CoordinateSystem3D : IFormattable
	{
		public Vector3 Origin;

		public Vector3 Scaling;

		/// <summary>
		/// 全体座標系と同じ座標系を示します。
		/// </summary>
		public static readonly CoordinateSystem3D Identity = new CoordinateSystem3D(Vector3.Zero, Vector3.One);

		public CoordinateSystem3D(Vector3 origin, Vector3 scaling)
		{
			this.Origin = origin;
			this.Scaling = scaling;
		}

		/// <summary>
		/// 局所座標を全体座標に移す行列を取得します。
		/// </summary>
		public Matrix4 LocalToWorldMatrix
		{
			get { return Matrix4.Scaling(this.Scaling) * Matrix4.Translation(this.Origin); }
		}

		/// <summary>
		/// 全体座標を局所座標に移す行列を取得します。
		/// </summary>
		public Matrix4 WorldToLocalMatrix
		{
			get { return this.Matrix.WorldToLocal; }
		}

		/// <summary>
		/// 局所座標と全体座標の間の行列の組を取得します。
		/// </summary>
		public MatrixPair4 Matrix
		{
			get { return MatrixPair4.FromLocalToWorld(this.LocalToWorldMatrix); }
		}

		#region 文字列表現

		/// <summary>
		/// "原点X,原点Y,原点Z,拡大率X,拡大率Y,拡大率Z" の形式の文字列を<see cref="CoordinateSystem3D"/>に変換を試みます。
		/// 失敗した場合は<see cref="Identity"/>が格納されます。
		/// </summary>
		public static bool TryParse(string source, IFormatProvider provider, out CoordinateSystem3D value)
		{
			double[] numbers;
			if (!DoubleCollectionType.TryParse(source, provider, 6, out numbers))
			{
				value = Identity;
				return false;
			}

			value = new CoordinateSystem3D(new Vector3(numbers[0], numbers[1], numbers[2]), new Vector3(numbers[3], numbers[4], numbers[5]));
			return true;
		}

		public static bool TryParse(string source, out CoordinateSystem3D value)
		{
			return TryParse(source, null, out value);
		}

		public override string ToString()
		{
			return this.ToString(null, null);
		}

		public string ToString(string format, IFormatProvider provider)
		{
			return DoubleCollectionType.ToString(format, provider, new[] { this.Origin.X, this.Origin.Y, this.Origin.Z, this.Scaling.X, this.Scaling.Y, this.Scaling.Z });
		}

		#endregion
	}
}
