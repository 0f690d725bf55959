namespace CyteNo.TrendX.Math.Geometry
{
	using System;
	using CyteNo.TrendX.Framework;

	/// <summary>
	/// 開始角度と符号付きの角度幅で表される角度の範囲です。角度はラジアン単位です。
	/// </summary>
	/// <remarks>
	/// <see cref="Size"/> が負のとき、範囲は <see cref="Origin"/> から角度の減る向きに広がります。
	/// </remarks>
	public struct AngleRange : IFormattable
	{
		/// <summary>
		/// 何も含まない範囲 (開始角度 0、幅 0) を示します。
		/// </summary>
		public static readonly AngleRange Empty = new AngleRange(0d, 0d);

		/// <summary>
		/// 範囲の開始角度です。
		/// </summary>
		public double Origin;

		/// <summary>
		/// 開始角度から終了角度までの符号付きの幅です。
		/// </summary>
		public double Size;

		/// <summary>
		/// 開始角度と幅を指定して初期化します。
		/// </summary>
		public AngleRange(double origin, double size)
		{
			this.Origin = origin;
			this.Size = size;
		}

		/// <summary>
		/// 開始角度 (<see cref="Origin"/> と同じ値) を取得します。
		/// </summary>
		public double Start
		{
			get { return this.Origin; }
		}

		/// <summary>
		/// 終了角度 (<see cref="Origin"/> + <see cref="Size"/>) を取得します。
		/// </summary>
		public double End
		{
			get { return this.Origin + this.Size; }
		}

		/// <summary>
		/// 範囲の中央の角度を取得します。
		/// </summary>
		public double Center
		{
			get { return this.Origin + this.Size / 2d; }
		}

		/// <summary>
		/// 指定した角度の方向が範囲に含まれるかどうかを取得します。両端は含まれます。
		/// </summary>
		/// <remarks>
		/// 角度は一周を法として比べるので、0 をまたぐ範囲 (例えば 350 度から 20 度) も扱えます。
		/// 幅が 0 の範囲は何も含みません。幅の絶対値が一周以上の範囲は全ての方向を含みます。
		/// </remarks>
		public bool Contains(double angle)
		{
			if (this.Size == 0d)
			{
				return false;
			}

			if (System.Math.Abs(this.Size) >= AngleType.Pi * 2d)
			{
				return true;
			}

			// The offset is measured from the origin in the direction of the range, in [0, 2Pi).
			double offset = this.Size > 0d
				? AngleType.Regulate(angle - this.Origin)
				: AngleType.Regulate(this.Origin - angle);
			// A direction a hair before the origin or past the end still counts as on the boundary.
			return offset <= System.Math.Abs(this.Size) + AngleType.TinyValue || AngleType.IsTinyDirection(offset);
		}

		#region 文字列との変換

		/// <summary>
		/// 文字列表現 (度単位の開始角度と幅、空白区切り) を範囲に変換します。
		/// </summary>
		public static bool TryParse(string source, IFormatProvider provider, out AngleRange value)
		{
			double[] numbers;
			if (!DoubleCollectionType.TryParse(source, provider, 2, out numbers))
			{
				value = Empty;
				return false;
			}

			value = new AngleRange(numbers[0].ToRadian(), numbers[1].ToRadian());
			return true;
		}

		/// <summary>
		/// 文字列表現 (度単位の開始角度と幅、空白区切り) を範囲に変換します。
		/// </summary>
		public static bool TryParse(string source, out AngleRange value)
		{
			return TryParse(source, null, out value);
		}

		/// <summary>
		/// 範囲を度単位の開始角度と幅の文字列で表します。
		/// </summary>
		public override string ToString()
		{
			return this.ToString(null, null);
		}

		/// <summary>
		/// 範囲を度単位の開始角度と幅の文字列で表します。
		/// </summary>
		public string ToString(string format, IFormatProvider provider)
		{
			return DoubleCollectionType.ToString(format, provider, new[] { this.Origin.ToDegree(), this.Size.ToDegree() });
		}

		#endregion
	}
}
