namespace CyteNo.TrendX.Math.Geometry2D
{
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using CyteNo.TrendX.Math.Geometry;

	/// <summary>
	/// 外枠の領域から穴の領域を除いた 2 次元の領域です。
	/// </summary>
	public struct HoledPolyCurveArea2D : IFormattable
	{
		/// <summary>
		/// 外枠の領域です。
		/// </summary>
		public PolyCurveArea2D Frame;

		/// <summary>
		/// 穴の領域の配列です。穴がなければ null か空の配列です。
		/// </summary>
		public PolyCurveArea2D[] Holes;

		/// <summary>
		/// 外枠と穴を指定して初期化します。配列は複製されません。
		/// </summary>
		public HoledPolyCurveArea2D(PolyCurveArea2D frame, params PolyCurveArea2D[] holes)
		{
			this.Frame = frame;
			this.Holes = holes;
		}

		/// <summary>
		/// 外枠と穴の周を、外枠、穴の順に取得します。点の配列は元の領域と共有されます。
		/// </summary>
		public IEnumerable<PolyCurveArea2D> Loops
		{
			get
			{
				var frame = new[] { this.Frame };
				return this.Holes == null ? frame : frame.Concat(this.Holes);
			}
		}

		/// <summary>
		/// 領域の複製を取得します。外枠と穴の点の配列も複製されます。
		/// </summary>
		public HoledPolyCurveArea2D Clone()
		{
			return new HoledPolyCurveArea2D(
				this.Frame.Clone(),
				this.Holes == null ? null : this.Holes.Select(hole => hole.Clone()).ToArray());
		}

		#region 範囲

		/// <summary>
		/// 領域を包む最小の矩形を取得します。
		/// </summary>
		public Rect2D Bounds
		{
			get { return Unite(this.Loops.Select(loop => loop.Bounds)); }
		}

		/// <summary>
		/// 領域を包む大まかな矩形を取得します。
		/// </summary>
		public Rect2D RoughBounds
		{
			get { return Unite(this.Loops.Select(loop => loop.RoughBounds)); }
		}

		/// <summary>
		/// 指定した行列で変形した後の領域を包む最小の矩形を取得します。
		/// </summary>
		public Rect2D GetTransformedBounds(Matrix2D matrix)
		{
			return Unite(this.Loops.Select(loop => loop.GetTransformedBounds(matrix)));
		}

		/// <summary>
		/// 指定した行列で変形した後の領域を包む、軸に平行な大まかな矩形を取得します。
		/// </summary>
		public Rect2D GetTransformedRoughBounds(Matrix2D matrix)
		{
			return this.RoughBounds.GetTransformedRoughBounds(matrix);
		}

		static Rect2D Unite(IEnumerable<Rect2D> rects)
		{
			var result = Rect2D.Empty;
			foreach (var rect in rects)
			{
				result = Rect2D.Unite(result, rect);
			}

			return result;
		}

		#endregion
		#region 変形と変換

		/// <summary>
		/// 外枠と全ての穴を指定した行列で変形します。
		/// </summary>
		public void Transform(Matrix2D matrix)
		{
			this.Frame.Transform(matrix);
			if (this.Holes != null)
			{
				for (int i = 0; i < this.Holes.Length; i++)
				{
					this.Holes[i].Transform(matrix);
				}
			}
		}

		/// <summary>
		/// 外枠と穴それぞれの WPF のジオメトリを、外枠、穴の順に作成します。
		/// </summary>
		public IEnumerable<System.Windows.Media.Geometry> GetWindowsGeometries()
		{
			// A loop, not a lambda: a cached lambda of this type would put a WPF type in the
			// closure class that every other lambda here shares, where runtimes without WPF fail.
			var result = new List<System.Windows.Media.Geometry>();
			foreach (var loop in this.Loops)
			{
				result.Add(loop.GetWindowsGeometry());
			}

			return result;
		}

		#endregion
		#region 文字列との変換

		/// <summary>
		/// 外枠と穴の文字列表現 (<see cref="PolyCurveArea2D"/> の形式) を「|」で区切った文字列を領域に変換します。
		/// </summary>
		public static bool TryParse(string source, IFormatProvider provider, out HoledPolyCurveArea2D value)
		{
			value = default(HoledPolyCurveArea2D);
			if (source == null)
			{
				return false;
			}

			var loops = new List<PolyCurveArea2D>();
			foreach (var part in source.Split('|'))
			{
				PolyCurveArea2D loop;
				if (!PolyCurveArea2D.TryParse(part, provider, out loop))
				{
					return false;
				}

				loops.Add(loop);
			}

			value = new HoledPolyCurveArea2D(loops[0], loops.Skip(1).ToArray());
			return true;
		}

		/// <summary>
		/// 外枠と穴の文字列表現を「|」で区切った文字列を領域に変換します。
		/// </summary>
		public static bool TryParse(string source, out HoledPolyCurveArea2D value)
		{
			return TryParse(source, null, out value);
		}

		/// <summary>
		/// 領域を、外枠と穴の文字列表現を「|」で区切った文字列で表します。
		/// </summary>
		public override string ToString()
		{
			return this.ToString(null, null);
		}

		/// <summary>
		/// 領域を、外枠と穴の文字列表現を「|」で区切った文字列で表します。
		/// </summary>
		public string ToString(string format, IFormatProvider provider)
		{
			return string.Join("|", this.Loops.Select(loop => loop.ToString(format, provider)));
		}

		#endregion
	}
}
