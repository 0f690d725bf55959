namespace CyteNo.TrendX.VisualModel
{
	using System.Collections.Generic;
	using CyteNo.TrendX.Math.Geometry;
	using CyteNo.TrendX.Math.Geometry2D;

	/// <summary>
	/// 要素の編集できる寸法を集める操作です。要素は値と、それを表示する形状を要素の座標と要素からセクションへの行列で
	/// 渡し、操作は形状をセクションの座標にして <see cref="Dimensions"/> に加えます。
	/// </summary>
	public class GetEditDimensionsElementOperation : ElementOperation
	{
		private readonly List<EditDimension> dimensions = new List<EditDimension>();

		/// <summary>操作を初期化します。</summary>
		public GetEditDimensionsElementOperation()
			: base(true, false, false)
		{
		}

		/// <summary>集めた寸法を、渡された順に取得します。</summary>
		public IList<EditDimension> Dimensions
		{
			get { return this.dimensions; }
		}

		/// <summary>線分を測る寸法を加えます。寸法線は線分の左の側に離して描きます。</summary>
		public void AddLineDimension(DimensionPurpose purpose, string label, double value, bool allowsNegative, bool allowsZero, uint tag, Matrix2D? matrix, Line2D line)
		{
			this.AddLineDimension(purpose, label, value, allowsNegative, allowsZero, tag, matrix, line, new Vector2(-line.Vector.Y, line.Vector.X));
		}

		/// <summary>線分を測る寸法を加えます。</summary>
		/// <param name="offsetDirection">寸法線を離して描く向き (要素の座標)。</param>
		public void AddLineDimension(DimensionPurpose purpose, string label, double value, bool allowsNegative, bool allowsZero, uint tag, Matrix2D? matrix, Line2D line, Vector2 offsetDirection)
		{
			if (matrix.HasValue) {
				line.Transform(matrix.Value);
				offsetDirection.TransformVector(matrix.Value);
			}
			this.dimensions.Add(new LineEditDimension(purpose, label, value, allowsNegative, allowsZero, tag, line, line.Vector, line.Vector.Length, offsetDirection));
		}

		/// <summary>点から向きに沿って長さを測る寸法を加えます (負の長さは向きの逆に測ります)。</summary>
		/// <param name="origin">測り始める点。</param>
		/// <param name="direction">測る向き。</param>
		/// <param name="length">測る長さ。</param>
		/// <param name="offsetDirection">寸法線を離して描く向き。</param>
		public void AddLineDimension(DimensionPurpose purpose, string label, double value, bool allowsNegative, bool allowsZero, uint tag, Matrix2D? matrix, Vector2 origin, Vector2 direction, double length, Vector2 offsetDirection)
		{
			Vector2 unit = direction;
			unit.Normalize();
			var line = new Line2D(origin, unit * length);
			if (matrix.HasValue) {
				line.Transform(matrix.Value);
				direction.TransformVector(matrix.Value);
				offsetDirection.TransformVector(matrix.Value);
			}
			double measured = length < 0.0 ? -line.Vector.Length : line.Vector.Length;
			this.dimensions.Add(new LineEditDimension(purpose, label, value, allowsNegative, allowsZero, tag, line, direction, measured, offsetDirection));
		}

		/// <summary>点に付く寸法 (角度など) を加えます。</summary>
		/// <param name="point">寸法の付く点。</param>
		/// <param name="offsetDirection">寸法を離して描く向き。</param>
		public void AddPointDimension(DimensionPurpose purpose, string label, double value, bool allowsNegative, bool allowsZero, uint tag, Matrix2D? matrix, Vector2 point, Vector2 offsetDirection)
		{
			if (matrix.HasValue) {
				point.TransformPoint(matrix.Value);
				offsetDirection.TransformVector(matrix.Value);
			}
			this.dimensions.Add(new PointEditDimension(purpose, label, value, allowsNegative, allowsZero, tag, point, offsetDirection));
		}

		/// <summary>円弧に沿って測る角度の寸法を加えます。</summary>
		public void AddArcDimension(DimensionPurpose purpose, string label, double value, double minimum, double maximum, bool allowsZero, uint tag, Matrix2D? matrix, Arc2D arc)
		{
			this.AddArcDimension(purpose, label, value, minimum, maximum, allowsZero, tag, matrix, new EllipticalArc2D(arc.Center, new Vector2(arc.Radius, arc.Radius), 0.0, arc.Trim));
		}

		/// <summary>楕円弧に沿って測る角度の寸法を加えます。</summary>
		public void AddArcDimension(DimensionPurpose purpose, string label, double value, double minimum, double maximum, bool allowsZero, uint tag, Matrix2D? matrix, EllipticalArc2D ellipticalArc)
		{
			if (matrix.HasValue)
				ellipticalArc.Transform(matrix.Value);
			this.dimensions.Add(new ArcEditDimension(purpose, label, value, minimum, maximum, allowsZero, tag, ellipticalArc));
		}

		protected override void Reset()
		{
			base.Reset();
			this.dimensions.Clear();
		}
	}
}
