namespace CyteNo.TrendX.VisualModel
{
	using CyteNo.TrendX.Math.Geometry;
	using CyteNo.TrendX.Math.Geometry2D;

	/// <summary>
	/// 操作を受ける要素の置かれた階層を表します。要素の座標からセクション (二次元) とワールド (三次元)
	/// の座標への行列を持ち、行列がない (null) ときは両者が一致します。
	/// </summary>
	public sealed class OperationElementModifier
	{
		/// <summary>要素の現在の位置と属性を組み込んだ操作に使う修正です。</summary>
		public static readonly OperationElementModifier Current = new OperationElementModifier(null, null, false);

		/// <summary>要素の初期の座標系と属性のみを使う操作に使う修正です。</summary>
		public static readonly OperationElementModifier Origin = new OperationElementModifier(null, null, true);

		private readonly MatrixPair4? matrix3D;
		private readonly MatrixPair2D? matrix2D;
		private uint? figureKey;

		/// <summary>
		/// 修正を初期化します。
		/// </summary>
		/// <param name="matrix3D">要素とワールドの間の三次元の行列。ない場合は null。</param>
		/// <param name="matrix2D">要素とセクションの間の二次元の行列。ない場合は null。</param>
		/// <param name="isOrigin">要素の初期の座標系と属性のみを使うとき true。</param>
		public OperationElementModifier(MatrixPair4? matrix3D, MatrixPair2D? matrix2D, bool isOrigin)
		{
			this.matrix3D = matrix3D;
			this.matrix2D = matrix2D;
		}

		/// <summary>要素とワールドの間の三次元の行列を取得します。</summary>
		public MatrixPair4? Matrix3D
		{
			get { return this.matrix3D; }
		}

		/// <summary>要素とセクションの間の二次元の行列を取得します。</summary>
		public MatrixPair2D? Matrix2D
		{
			get { return this.matrix2D; }
		}

		/// <summary>要素の属する (最も内側の) 図形の番号を取得します。図形に属さなければ null。</summary>
		public uint? FigureKey
		{
			get { return this.figureKey; }
		}

		/// <summary>要素が指定した番号の図形に属するものとした修正を返します。</summary>
		internal OperationElementModifier WithFigure(uint figureKey)
		{
			return new OperationElementModifier(this.matrix3D, this.matrix2D, false) { figureKey = figureKey };
		}

		/// <summary>要素からセクションへの二次元の行列を取得します。</summary>
		public Matrix2D? ElementToSectionMatrix2D
		{
			get { return this.matrix2D.HasValue ? this.matrix2D.Value.LocalToWorld : (Matrix2D?)null; }
		}

		/// <summary>セクションから要素への二次元の行列を取得します。</summary>
		public Matrix2D? SectionToElementMatrix2D
		{
			get { return this.matrix2D.HasValue ? this.matrix2D.Value.WorldToLocal : (Matrix2D?)null; }
		}

		/// <summary>要素からワールドへの三次元の行列を取得します。</summary>
		public Matrix4? ElementToWorldMatrix3D
		{
			get { return this.matrix3D.HasValue ? this.matrix3D.Value.LocalToWorld : (Matrix4?)null; }
		}

		/// <summary>ワールドから要素への三次元の行列を取得します。</summary>
		public Matrix4? WorldToElementMatrix3D
		{
			get { return this.matrix3D.HasValue ? this.matrix3D.Value.WorldToLocal : (Matrix4?)null; }
		}

		/// <summary>要素からセクションへの二次元の行列を取得します。</summary>
		public Matrix2D? GetElementToSectionMatrix2D()
		{
			return this.ElementToSectionMatrix2D;
		}

		/// <summary>セクションから要素への二次元の行列を取得します。</summary>
		public Matrix2D? GetSectionToElementMatrix2D()
		{
			return this.SectionToElementMatrix2D;
		}

		/// <summary>
		/// 座標系を持つ子の要素のための修正を作ります。子の座標はこの要素の座標系から親へ、さらに
		/// この修正の行列でセクションとワールドへ移されます。
		/// </summary>
		public OperationElementModifier Combine(ICoordinateSystemElement element)
		{
			MatrixPair2D? inner2D = element != null ? element.Matrix2D : null;
			MatrixPair4? inner3D = element != null ? element.Matrix3D : null;
			MatrixPair2D? combined2D = this.matrix2D;
			if (inner2D.HasValue) {
				combined2D = this.matrix2D.HasValue
					? MatrixPair2D.FromLocalToWorld(inner2D.Value.LocalToWorld * this.matrix2D.Value.LocalToWorld)
					: inner2D;
			}
			MatrixPair4? combined3D = this.matrix3D;
			if (inner3D.HasValue) {
				combined3D = this.matrix3D.HasValue
					? MatrixPair4.FromLocalToWorld(inner3D.Value.LocalToWorld * this.matrix3D.Value.LocalToWorld)
					: inner3D;
			}
			return new OperationElementModifier(combined3D, combined2D, false) { figureKey = this.figureKey };
		}

		/// <summary>要素からセクションへの二次元の行列を取得します。修正が null なら null。</summary>
		public static Matrix2D? GetElementToSectionMatrix2D(OperationElementModifier modifier)
		{
			return modifier != null ? modifier.ElementToSectionMatrix2D : null;
		}

		/// <summary>要素からセクションへの行列に、指定した行列を続けた行列を返します。どちらもなければ null。</summary>
		public static Matrix2D? GetElementToSectionMatrix2D(OperationElementModifier modifier, Matrix2D? matrix)
		{
			Matrix2D? elementToSection = GetElementToSectionMatrix2D(modifier);
			if (elementToSection.HasValue && matrix.HasValue)
				return elementToSection.Value * matrix.Value;
			return elementToSection ?? matrix;
		}

		/// <summary>セクションから要素への二次元の行列を取得します。修正が null なら null。</summary>
		public static Matrix2D? GetSectionToElementMatrix2D(OperationElementModifier modifier)
		{
			return modifier != null ? modifier.SectionToElementMatrix2D : null;
		}

		/// <summary>要素からワールドへの三次元の行列を取得します。修正が null なら null。</summary>
		public static Matrix4? GetElementToWorldMatrix3D(OperationElementModifier modifier)
		{
			return modifier != null ? modifier.ElementToWorldMatrix3D : null;
		}

		/// <summary>要素からセクションへの三次元の行列を取得します。三次元ではセクションとワールドは一致します。</summary>
		public static Matrix4? GetElementToSectionMatrix3D(OperationElementModifier modifier)
		{
			return GetElementToWorldMatrix3D(modifier);
		}

		/// <summary>セクションから要素への三次元の行列を取得します。修正が null なら null。</summary>
		public static Matrix4? GetSectionToElementMatrix3D(OperationElementModifier modifier)
		{
			return modifier != null ? modifier.WorldToElementMatrix3D : null;
		}

		/// <summary>
		/// 基準の座標系で表した変換を、要素の座標での変換に直します。基準の座標系が null なら
		/// ワールドを基準にします。
		/// </summary>
		/// <param name="modifier">要素の階層。</param>
		/// <param name="transform">基準の座標系での変換。</param>
		/// <param name="baseMatrix">基準の座標系とワールドの間の行列。</param>
		public static Matrix4 GetTransformMatrix3D(OperationElementModifier modifier, Matrix4 transform, MatrixPair4? baseMatrix)
		{
			Matrix4 matrix = transform;
			if (baseMatrix.HasValue)
				matrix = baseMatrix.Value.WorldToLocal * matrix * baseMatrix.Value.LocalToWorld;
			// Row vectors: a point of the element goes to the world first and comes back after the
			// transform.
			Matrix4? elementToWorld = GetElementToWorldMatrix3D(modifier);
			Matrix4? worldToElement = GetSectionToElementMatrix3D(modifier);
			if (elementToWorld.HasValue && worldToElement.HasValue)
				matrix = elementToWorld.Value * matrix * worldToElement.Value;
			return matrix;
		}
	}
}
