using CyteNo.TrendX.Math.Geometry;
using CyteNo.TrendX.Math.Geometry2D;
using CyteNo.TrendX.Math.Geometry3D;
using CyteNo.TrendX.VisualModel;
using CyteNo.TrendX.VisualModel.Devices.Direct3D11;

/// <summary>
/// Direct3D 11 のビューで、スナップした平面にグリッドの目盛り線を描く描画の基底です。
/// 線は平面が変わったときだけ並べ直します。
/// </summary>
internal abstract class GridRendererBase
{
	/// <summary>一つの目盛りの一方向に並べる線の数の上限です。これを超えると線を間引きます。</summary>
	private const int MaxLineCount = 100;

	private Matrix4? planeMatrix;

	/// <summary>使用するリソースを破棄します。次の描画では線を並べ直します。</summary>
	public virtual void Release()
	{
		this.planeMatrix = null;
	}

	/// <summary>派生クラスで、グリッドを描画します。</summary>
	protected abstract void Draw(ElementDrawFragmentContextDirect3D11 context);

	/// <summary>
	/// スナップした平面が前の描画から変わったか (まだ線を並べていないか) を返し、平面を覚えます。
	/// </summary>
	protected bool NeedsUpdate(MatrixPair4 planeMatrix)
	{
		Matrix4 matrix = planeMatrix.LocalToWorld;
		if (this.planeMatrix.HasValue && this.planeMatrix.Value == matrix)
		{
			return false;
		}
		this.planeMatrix = matrix;
		return true;
	}

	/// <summary>目盛りの座標系 (目盛りのずれ、グリッド領域の角度と原点) からワールド座標系への変換行列を返します。</summary>
	protected Matrix4 GetGraduationMatrix(GridSnapshot grid, GridArea area, GridGraduation graduation)
	{
		Matrix2D matrix = Matrix2D.Translation(graduation.Offset) * Matrix2D.Rotation(area.Angle) * Matrix2D.Translation(area.Origin);
		return (Matrix4)matrix * grid.PlaneMatrix.LocalToWorld;
	}

	/// <summary>
	/// 編集範囲を目盛りの座標系へ写し、そこに引く線の基準の横線と縦線、線の番号の範囲と間引く数を求めます。
	/// 無限の目盛りは原点を通る線だけを引き、範囲が原点を含まない向きの番号は <see cref="int.MinValue"/> です。
	/// </summary>
	protected void GetGraduationRange(GridSnapshot grid, GridArea area, GridGraduation graduation, Vector2 interval, bool isInfinity, Rect3D bounds, out Line2D rowLine, out Line2D columnLine, out int step, out int firstRow, out int lastRow, out int firstColumn, out int lastColumn)
	{
		step = 1;
		Matrix2D inverse = Matrix2D.Translation(-area.Origin) * Matrix2D.Rotation(-area.Angle) * Matrix2D.Translation(-graduation.Offset);
		Rect3D rect = bounds.GetTransformedBounds(grid.PlaneMatrix.WorldToLocal * (Matrix4)inverse);
		double left = rect.Left;
		double right = rect.Right;
		double front = rect.Front;
		double back = rect.Back;

		if (isInfinity)
		{
			firstRow = lastRow = (front <= 0 && back >= 0) ? 0 : int.MinValue;
			firstColumn = lastColumn = (left <= 0 && right >= 0) ? 0 : int.MinValue;
		}
		else
		{
			firstRow = (int)System.Math.Ceiling(front / interval.Y);
			lastRow = (int)System.Math.Floor(back / interval.Y);
			firstColumn = (int)System.Math.Ceiling(left / interval.X);
			lastColumn = (int)System.Math.Floor(right / interval.X);

			int count = System.Math.Max(lastRow - firstRow + 1, lastColumn - firstColumn + 1);
			step = (count + MaxLineCount - 1) / MaxLineCount;
			if (step < 1)
			{
				step = 1;
			}
			else
			{
				firstRow /= step;
				lastRow /= step;
				firstColumn /= step;
				lastColumn /= step;
			}
		}

		rowLine = new Line2D(left, 0, right - left, 0);
		columnLine = new Line2D(0, front, 0, back - front);
	}
}
