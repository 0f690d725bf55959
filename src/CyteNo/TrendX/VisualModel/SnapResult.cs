namespace CyteNo.TrendX.VisualModel
{
	using System;
	using CyteNo.TrendX.Math.Geometry;

	/// <summary>
	/// 入力した点を要素やグリッドに合わせた結果です。ビューはこれを見て、合わせた点と入力の平面を描きます。
	/// </summary>
	public class SnapResult
	{
		/// <summary>合わせた結果を初期化します。</summary>
		/// <param name="type">合わせた種類。</param>
		/// <param name="inputTarget">入力の対象。</param>
		/// <param name="systemPosition">合わせた点 (ワールド座標)。</param>
		/// <param name="basePosition">合わせるときの基準の点 (ワールド座標)。</param>
		/// <param name="restrictAngle">角度の制限 (ラジアン)。</param>
		/// <param name="planeMatrix">入力の平面とワールドの間の行列。ない場合は null。</param>
		/// <param name="snapPositions">合わせた先の候補の点。ない場合は null。</param>
		/// <param name="snapPositionsMatrix">候補の点に掛ける行列。ない場合は null。</param>
		public SnapResult(SnapType type, InputTarget inputTarget, Vector3 systemPosition, Vector3 basePosition, double restrictAngle,
			MatrixPair4? planeMatrix, Vector3[] snapPositions, Matrix4? snapPositionsMatrix)
		{
			this.Type = type;
			this.InputTarget = inputTarget;
			this.SystemPosition = systemPosition;
			this.BasePosition = basePosition;
			this.RestrictAngle = restrictAngle;
			this.PlaneMatrix = planeMatrix;
			this.SnapPositions = snapPositions;
			this.SnapPositionsMatrix = snapPositionsMatrix;
		}

		/// <summary>ほかの結果と同じ値の結果を初期化します。</summary>
		public SnapResult(SnapResult result)
		{
			if (result == null)
				throw new ArgumentNullException("result");
			this.Type = result.Type;
			this.InputTarget = result.InputTarget;
			this.SystemPosition = result.SystemPosition;
			this.BasePosition = result.BasePosition;
			this.RestrictAngle = result.RestrictAngle;
			this.PlaneMatrix = result.PlaneMatrix;
			this.SnapPositions = result.SnapPositions;
			this.SnapPositionsMatrix = result.SnapPositionsMatrix;
		}

		/// <summary>合わせた種類を取得します。</summary>
		public SnapType Type { get; private set; }

		/// <summary>入力の対象を取得します。</summary>
		public InputTarget InputTarget { get; private set; }

		/// <summary>合わせた点 (ワールド座標) を取得します。</summary>
		public Vector3 SystemPosition { get; private set; }

		/// <summary>合わせるときの基準の点 (ワールド座標) を取得します。</summary>
		public Vector3 BasePosition { get; private set; }

		/// <summary>角度の制限 (ラジアン) を取得します。</summary>
		public double RestrictAngle { get; private set; }

		/// <summary>入力の平面とワールドの間の行列を取得します。ない場合は null。</summary>
		public MatrixPair4? PlaneMatrix { get; private set; }

		/// <summary>合わせた先の候補の点を取得します。ない場合は null。</summary>
		public Vector3[] SnapPositions { get; private set; }

		/// <summary>候補の点に掛ける行列を取得します。ない場合は null。</summary>
		public Matrix4? SnapPositionsMatrix { get; private set; }
	}
}
