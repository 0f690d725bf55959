namespace CyteNo.TrendX.VisualModel
{
	using CyteNo.TrendX.Math.Geometry;

	/// <summary>
	/// 形状の検索の空間を二つに分ける、座標軸に垂直な面です。面の値より小さい側が後ろ、大きい側が前です。
	/// </summary>
	public struct GeometryQueryPartition
	{
		/// <summary>面に垂直な軸 (0 が X、1 が Y、2 が Z)。</summary>
		public readonly int Axis;

		/// <summary>面の位置 (軸の座標)。</summary>
		public readonly double Position;

		/// <summary>指定した軸に垂直で、指定した位置を通る面を初期化します。</summary>
		public GeometryQueryPartition(int axis, double position)
		{
			if (axis < 0 || axis > 2)
				throw new System.ArgumentOutOfRangeException("axis");
			this.Axis = axis;
			this.Position = position;
		}

		/// <summary>点の、面からの符号付きの距離 (負なら後ろ、正なら前) を返します。</summary>
		public double GetValue(Vector3 point)
		{
			double coordinate = this.Axis == 0 ? point.X : this.Axis == 1 ? point.Y : point.Z;
			return coordinate - this.Position;
		}
	}
}
