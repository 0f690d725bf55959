namespace CyteNo.TrendX.VisualModel
{
	using CyteNo.TrendX.Math.Geometry;

	/// <summary>
	/// 形状の検索で使う、座標軸に沿った直方体の範囲です。
	/// </summary>
	public struct GeometryQueryBounds
	{
		/// <summary>何も含まない範囲です。</summary>
		public static readonly GeometryQueryBounds Empty = new GeometryQueryBounds(
			new Vector3(double.PositiveInfinity, double.PositiveInfinity, double.PositiveInfinity),
			new Vector3(double.NegativeInfinity, double.NegativeInfinity, double.NegativeInfinity));

		/// <summary>最も小さい角。</summary>
		public Vector3 Origin;

		/// <summary>各軸の大きさ。</summary>
		public Vector3 Size;

		/// <summary>指定した角と大きさの範囲を初期化します。</summary>
		public GeometryQueryBounds(Vector3 origin, Vector3 size)
		{
			this.Origin = origin;
			this.Size = size;
		}

		/// <summary>範囲が何も含まないかどうかを取得します。</summary>
		public bool IsEmpty
		{
			get { return !(this.Size.X >= 0 && this.Size.Y >= 0 && this.Size.Z >= 0); }
		}

		/// <summary>最も大きい角を取得します。</summary>
		public Vector3 End
		{
			get { return this.Origin + this.Size; }
		}

		/// <summary>範囲を、点を含むように広げたものを返します。</summary>
		public static GeometryQueryBounds Unite(GeometryQueryBounds bounds, Vector3 point)
		{
			if (bounds.IsEmpty)
				return new GeometryQueryBounds(point, Vector3.Zero);
			Vector3 end = bounds.End;
			var origin = new Vector3(System.Math.Min(bounds.Origin.X, point.X), System.Math.Min(bounds.Origin.Y, point.Y), System.Math.Min(bounds.Origin.Z, point.Z));
			end = new Vector3(System.Math.Max(end.X, point.X), System.Math.Max(end.Y, point.Y), System.Math.Max(end.Z, point.Z));
			return new GeometryQueryBounds(origin, end - origin);
		}

		/// <summary>二つの範囲を含む範囲を返します。</summary>
		public static GeometryQueryBounds Unite(GeometryQueryBounds bounds0, GeometryQueryBounds bounds1)
		{
			if (bounds1.IsEmpty)
				return bounds0;
			return Unite(Unite(bounds0, bounds1.Origin), bounds1.End);
		}

		/// <summary>指定した範囲をすべて含むかどうかを返します。何も含まない範囲はどの範囲も含みません。</summary>
		public bool Contains(GeometryQueryBounds bounds)
		{
			if (this.IsEmpty || bounds.IsEmpty)
				return false;
			Vector3 end = this.End, otherEnd = bounds.End;
			return this.Origin.X <= bounds.Origin.X && this.Origin.Y <= bounds.Origin.Y && this.Origin.Z <= bounds.Origin.Z
				&& otherEnd.X <= end.X && otherEnd.Y <= end.Y && otherEnd.Z <= end.Z;
		}

		/// <summary>指定した範囲と重なる (境界で接するものを含む) かどうかを返します。</summary>
		public bool IntersectsWith(GeometryQueryBounds bounds)
		{
			if (this.IsEmpty || bounds.IsEmpty)
				return false;
			Vector3 end = this.End, otherEnd = bounds.End;
			return this.Origin.X <= otherEnd.X && bounds.Origin.X <= end.X
				&& this.Origin.Y <= otherEnd.Y && bounds.Origin.Y <= end.Y
				&& this.Origin.Z <= otherEnd.Z && bounds.Origin.Z <= end.Z;
		}
	}
}
