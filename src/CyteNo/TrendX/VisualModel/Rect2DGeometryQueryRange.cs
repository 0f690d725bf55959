namespace CyteNo.TrendX.VisualModel
{
	using CyteNo.TrendX.Math.Geometry;
	using CyteNo.TrendX.Math.Geometry2D;

	/// <summary>
	/// 二次元の矩形 (Z の方向には限りがない) を探す範囲です。二次元のビューが指した範囲の要素を探すときに使います。
	/// </summary>
	public sealed class Rect2DGeometryQueryRange : GeometryQueryRange
	{
		private readonly Rect2D rect;

		/// <summary>指定した矩形の範囲を初期化します。</summary>
		public Rect2DGeometryQueryRange(Rect2D rect)
		{
			this.rect = rect;
		}

		/// <summary>範囲の矩形を取得します。</summary>
		public Rect2D Rect
		{
			get { return this.rect; }
		}

		/// <summary>要素の範囲が矩形に収まらないとき true。内外を入れ替えるときは常に false。</summary>
		protected override bool CheckContains(GeometryQueryBounds bounds, bool value)
		{
			if (value)
				return false;
			if (bounds.IsEmpty)
				return true;
			Vector2 end = this.rect.Origin + this.rect.Size;
			Vector3 boundsEnd = bounds.End;
			return !(this.rect.Origin.X <= bounds.Origin.X && this.rect.Origin.Y <= bounds.Origin.Y && boundsEnd.X <= end.X && boundsEnd.Y <= end.Y);
		}

		/// <summary>要素の範囲が矩形と重ならないとき true。内外を入れ替えるときは常に false。</summary>
		protected override bool CheckIntersectsWith(GeometryQueryBounds bounds, bool value)
		{
			if (value)
				return false;
			if (bounds.IsEmpty)
				return true;
			Vector2 end = this.rect.Origin + this.rect.Size;
			Vector3 boundsEnd = bounds.End;
			return !(this.rect.Origin.X <= boundsEnd.X && bounds.Origin.X <= end.X && this.rect.Origin.Y <= boundsEnd.Y && bounds.Origin.Y <= end.Y);
		}

		/// <summary>
		/// 矩形を面の後ろと前に分けます。Z に垂直な面では、矩形は両側にそのまま残ります。
		/// </summary>
		protected override void Section(GeometryQueryPartition partition, out GeometryQueryRange back, out GeometryQueryRange front)
		{
			if (partition.Axis == 2) {
				back = front = this;
				return;
			}
			double start = partition.Axis == 0 ? this.rect.Origin.X : this.rect.Origin.Y;
			double size = partition.Axis == 0 ? this.rect.Size.X : this.rect.Size.Y;
			double position = partition.Position;
			if (position <= start) {
				back = null;
				front = this;
			} else if (position >= start + size) {
				back = this;
				front = null;
			} else if (partition.Axis == 0) {
				back = new Rect2DGeometryQueryRange(new Rect2D(this.rect.Origin, new Vector2(position - start, this.rect.Size.Y)));
				front = new Rect2DGeometryQueryRange(new Rect2D(new Vector2(position, this.rect.Origin.Y), new Vector2(start + size - position, this.rect.Size.Y)));
			} else {
				back = new Rect2DGeometryQueryRange(new Rect2D(this.rect.Origin, new Vector2(this.rect.Size.X, position - start)));
				front = new Rect2DGeometryQueryRange(new Rect2D(new Vector2(this.rect.Origin.X, position), new Vector2(this.rect.Size.X, start + size - position)));
			}
		}
	}
}
