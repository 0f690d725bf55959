namespace CyteNo.TrendX.VisualModel.Base2D
{
	using CyteNo.TrendX.Math.Geometry;

	/// <summary>
	/// 二次元の要素を行列で変形する操作です。行列はセクションの座標で表し、要素はそれを自身の座標に
	/// 直した行列 (<see cref="GetActualMatrix"/>) で形状を変形します。
	/// </summary>
	public sealed class Transform2DElementOperation : ElementOperation
	{
		/// <summary>文字列などの向きを半回転させて読める向きにする、角度の既定の範囲 (下向き) です。</summary>
		public static readonly AngleRange DefaultDirectionAdjustRange = TextUtility.DefaultDirectionAdjustRange;

		private readonly Matrix2D matrix;
		private readonly DirectionTransformMethod directionTransformMethod;
		private readonly AngleRange directionAdjustRange;
		private readonly bool allowsConvertElement;

		/// <summary>セクションの座標での変形の行列を指定して操作を初期化します。</summary>
		/// <param name="matrix">変形の行列。</param>
		/// <param name="transformsMaterial">要素のマテリアルの模様も変形するとき true。</param>
		public Transform2DElementOperation(Matrix2D matrix, bool transformsMaterial)
			: this(matrix, transformsMaterial, DirectionTransformMethod.Normal, DefaultDirectionAdjustRange, true)
		{
		}

		/// <summary>セクションの座標での変形の行列と、そのセクションの座標系を指定して操作を初期化します。</summary>
		/// <param name="matrix">変形の行列。</param>
		/// <param name="transformsMaterial">要素のマテリアルの模様も変形するとき true。</param>
		/// <param name="sectionSystem">
		/// 行列を表すセクションの座標系 (ローカルとワールドの間の行列)。ない場合は null。二次元の要素は行列をセクションの座標で
		/// 受け、修正 (<see cref="OperationElementModifier"/>) で自身の座標に直すので、この座標系を使いません。
		/// </param>
		public Transform2DElementOperation(Matrix2D matrix, bool transformsMaterial, MatrixPair4? sectionSystem)
			: this(matrix, transformsMaterial)
		{
		}

		/// <summary>変形の行列と、向きを持つもの (文字列など) の扱いを指定して操作を初期化します。</summary>
		/// <param name="matrix">変形の行列。</param>
		/// <param name="transformsMaterial">要素のマテリアルの模様も変形するとき true。</param>
		/// <param name="directionTransformMethod">文字列などの向きの変え方。</param>
		/// <param name="directionAdjustRange">向きを半回転させて読める向きにする角度の範囲。</param>
		/// <param name="allowsConvertElement">
		/// 変形をその種類のままでは受けられない要素 (回った矩形、縦横の倍率の違う円など) を、別の種類の要素に
		/// 置き換えてよいとき true。false なら要素は種類を保って近い形にします。
		/// </param>
		public Transform2DElementOperation(Matrix2D matrix, bool transformsMaterial, DirectionTransformMethod directionTransformMethod, AngleRange directionAdjustRange, bool allowsConvertElement)
			: base(true, true, true)
		{
			this.matrix = matrix;
			this.directionTransformMethod = directionTransformMethod;
			this.directionAdjustRange = directionAdjustRange;
			this.allowsConvertElement = allowsConvertElement;
		}

		/// <summary>文字列などの向きの変え方を取得します。</summary>
		public DirectionTransformMethod DirectionTransformMethod
		{
			get { return this.directionTransformMethod; }
		}

		/// <summary>向きを半回転させて読める向きにする角度の範囲を取得します。</summary>
		public AngleRange DirectionAdjustRange
		{
			get { return this.directionAdjustRange; }
		}

		/// <summary>要素を別の種類の要素に置き換えてよいかどうかを取得します。</summary>
		public bool AllowsConvertElement
		{
			get { return this.allowsConvertElement; }
		}

		/// <summary>セクションの座標での変形の行列を取得します。</summary>
		public Matrix2D Matrix
		{
			get { return this.matrix; }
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
