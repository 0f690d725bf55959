namespace CyteNo.TrendX.Math.Geometry2D
{
	using System;
	using CyteNo.TrendX.Framework;
	using CyteNo.TrendX.Math.Geometry;

	/// <summary>
	/// 2 次元のクロソイド曲線 (緩和曲線) の区間です。
	/// </summary>
	/// <remarks>
	/// 曲率は経路長に比例し、パラメータ A と経路長 L、曲率半径 R の間に A² = R L が成り立ちます。
	/// </remarks>
	public struct Clothoid2D : IFormattable
	{
		/// <summary>
		/// 始点の座標です。
		/// </summary>
		public Vector2 Origin;

		/// <summary>
		/// 始点での接線の角度 (ラジアン) です。
		/// </summary>
		public double Angle;

		/// <summary>
		/// 始点での経路長です。
		/// </summary>
		public double StartLength;

		/// <summary>
		/// 終点での経路長です。
		/// </summary>
		public double EndLength;

		/// <summary>
		/// 経路長と角度の係数 (パラメータ A) です。
		/// </summary>
		public double Parameter;

		/// <summary>
		/// 角度が増える向き (左回り) に曲がるなら true、減る向きなら false です。
		/// </summary>
		public bool IsPositive;

		#region 文字列との変換

		/// <summary>
		/// 「始点X 始点Y 角度(度) 始点の経路長 終点の経路長 パラメータ 向き(1 か 0)」の形式の文字列をクロソイドに変換します。
		/// </summary>
		public static bool TryParse(string source, IFormatProvider provider, out Clothoid2D value)
		{
			double[] numbers;
			if (!DoubleCollectionType.TryParse(source, provider, 7, out numbers))
			{
				value = default(Clothoid2D);
				return false;
			}

			value = new Clothoid2D()
			{
				Origin = new Vector2(numbers[0], numbers[1]),
				Angle = numbers[2].ToRadian(),
				StartLength = numbers[3],
				EndLength = numbers[4],
				Parameter = numbers[5],
				IsPositive = numbers[6] != 0d,
			};
			return true;
		}

		/// <summary>
		/// 「始点X 始点Y 角度(度) 始点の経路長 終点の経路長 パラメータ 向き(1 か 0)」の形式の文字列をクロソイドに変換します。
		/// </summary>
		public static bool TryParse(string source, out Clothoid2D value)
		{
			return TryParse(source, null, out value);
		}

		/// <summary>
		/// クロソイドを「始点X 始点Y 角度(度) 始点の経路長 終点の経路長 パラメータ 向き(1 か 0)」の形式の文字列で表します。
		/// </summary>
		public override string ToString()
		{
			return this.ToString(null, null);
		}

		/// <summary>
		/// クロソイドを「始点X 始点Y 角度(度) 始点の経路長 終点の経路長 パラメータ 向き(1 か 0)」の形式の文字列で表します。
		/// </summary>
		public string ToString(string format, IFormatProvider provider)
		{
			return DoubleCollectionType.ToString(format, provider, new[]
			{
				this.Origin.X, this.Origin.Y, this.Angle.ToDegree(), this.StartLength, this.EndLength, this.Parameter, this.IsPositive ? 1d : 0d,
			});
		}

		#endregion
	}
}
