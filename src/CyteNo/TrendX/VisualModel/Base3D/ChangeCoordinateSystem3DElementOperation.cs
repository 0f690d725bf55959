namespace CyteNo.TrendX.VisualModel.Base3D
{
	using CyteNo.TrendX.Math.Geometry;
	using CyteNo.TrendX.Math.Geometry3D;

	/// <summary>
	/// 三次元の要素の座標系を変える操作です。要素の点をワールドに移し、新しい座標系の座標に直します。
	/// </summary>
	public sealed class ChangeCoordinateSystem3DElementOperation : ElementOperation
	{
		private readonly CoordinateSystem3D coordinateSystem;
		private readonly MatrixPair4? baseMatrix;

		/// <summary>新しい座標系を指定して操作を初期化します。</summary>
		/// <param name="coordinateSystem">新しい座標系。</param>
		/// <param name="baseMatrix">座標系を表す座標系。ワールドのときは null。</param>
		public ChangeCoordinateSystem3DElementOperation(CoordinateSystem3D coordinateSystem, MatrixPair4? baseMatrix = null)
			: base(true, true, true)
		{
			this.coordinateSystem = coordinateSystem;
			this.baseMatrix = baseMatrix;
		}

		/// <summary>新しい座標系を取得します。</summary>
		public CoordinateSystem3D CoordinateSystem
		{
			get { return this.coordinateSystem; }
		}

		/// <summary>座標系を表す座標系を取得します。ワールドのときは null。</summary>
		public MatrixPair4? BaseMatrix
		{
			get { return this.baseMatrix; }
		}

		/// <summary>
		/// 要素の点に掛ける行列 (要素からワールドへ、それから新しい座標系へ) を返します。どちらも恒等なら null。
		/// </summary>
		public Matrix4? GetActualMatrix(OperationElementModifier modifier)
		{
			Matrix4? elementToWorld = OperationElementModifier.GetElementToWorldMatrix3D(modifier);
			Matrix4? worldToLocal = null;
			if (this.coordinateSystem.Matrix.LocalToWorld != CoordinateSystem3D.Identity.Matrix.LocalToWorld || this.baseMatrix.HasValue) {
				MatrixPair4 local = this.coordinateSystem.Matrix;
				if (this.baseMatrix.HasValue)
					local = MatrixPair4.FromLocalToWorld(local.LocalToWorld * this.baseMatrix.Value.LocalToWorld);
				worldToLocal = local.WorldToLocal;
			}
			if (elementToWorld.HasValue && worldToLocal.HasValue)
				return elementToWorld.Value * worldToLocal.Value;
			return elementToWorld ?? worldToLocal;
		}
	}
}
