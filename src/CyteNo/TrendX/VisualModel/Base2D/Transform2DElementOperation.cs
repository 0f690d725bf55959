namespace CyteNo.TrendX.VisualModel.Base2D
{
	using CyteNo.TrendX.Math.Geometry;

	/// <summary>
	/// 二次元の要素を行列で変形する操作です。行列はセクションの座標で表し、要素はそれを自身の座標に
	/// 直した行列 (<see cref="GetActualMatrix"/>) で形状を変形します。
	/// </summary>
	public sealed class Transform2DElementOperation : ElementOperation
	{
		private readonly Matrix2D matrix;
		private readonly bool transformsMaterial;

		/// <summary>セクションの座標での変形の行列を指定して操作を初期化します。</summary>
		/// <param name="matrix">変形の行列。</param>
		/// <param name="transformsMaterial">要素のマテリアルの模様も変形するとき true。</param>
		public Transform2DElementOperation(Matrix2D matrix, bool transformsMaterial)
			: base(true, true, true)
		{
			this.matrix = matrix;
			this.transformsMaterial = transformsMaterial;
		}

		/// <summary>セクションの座標での変形の行列を取得します。</summary>
		public Matrix2D Matrix
		{
			get { return this.matrix; }
		}

		/// <summary>要素のマテリアルの模様も変形するかどうかを取得します。</summary>
		public bool TransformsMaterial
		{
			get { return this.transformsMaterial; }
		}

		/// <summary>
		/// 要素の座標での変形の行列を取得します。要素の点をセクションに移し、変形して、要素の座標に戻す
		/// 行列です。
		/// </summary>
		public Matrix2D GetActualMatrix(OperationElementModifier modifier)
		{
			Matrix2D? elementToSection = OperationElementModifier.GetElementToSectionMatrix2D(modifier);
			Matrix2D? sectionToElement = OperationElementModifier.GetSectionToElementMatrix2D(modifier);
			if (elementToSection.HasValue && sectionToElement.HasValue)
				return elementToSection.Value * this.matrix * sectionToElement.Value;
			return this.matrix;
		}

		/// <summary>
		/// 要素の座標での変形の平行移動の成分を取得します。
		/// </summary>
		public Vector2 GetTranslationVector2D(OperationElementModifier modifier)
		{
			Vector2 origin = Vector2.Zero;
			origin.TransformPoint(this.GetActualMatrix(modifier));
			return origin;
		}
	}
}
