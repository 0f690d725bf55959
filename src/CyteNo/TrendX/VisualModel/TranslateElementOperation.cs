namespace CyteNo.TrendX.VisualModel
{
	using CyteNo.TrendX.Math.Geometry;

	/// <summary>
	/// 要素を平行移動する操作です。移動の量は、二次元ではセクション、三次元ではワールド (基準の行列があれば
	/// その座標系) の座標で表します。
	/// </summary>
	public class TranslateElementOperation : ElementOperation
	{
		private readonly Vector3 vector;
		private readonly MatrixPair4? baseMatrix;

		/// <summary>移動の量を指定して操作を初期化します。</summary>
		/// <param name="vector">移動の量。二次元の要素は X と Y を使います。</param>
		/// <param name="baseMatrix">三次元で移動の量を表す座標系。ワールドのときは null。</param>
		public TranslateElementOperation(Vector3 vector, MatrixPair4? baseMatrix = null)
			: base(true, true, true)
		{
			this.vector = vector;
			this.baseMatrix = baseMatrix;
		}

		/// <summary>移動の量を取得します。</summary>
		public Vector3 Vector
		{
			get { return this.vector; }
		}

		/// <summary>三次元で移動の量を表す座標系を取得します。ワールドのときは null。</summary>
		public MatrixPair4? BaseMatrix
		{
			get { return this.baseMatrix; }
		}

		/// <summary>二次元の要素の座標での移動の量を取得します。</summary>
		public Vector2 GetTranslationVector2D(OperationElementModifier modifier)
		{
			var translation = new Vector2(this.vector.X, this.vector.Y);
			Matrix2D? sectionToElement = OperationElementModifier.GetSectionToElementMatrix2D(modifier);
			if (sectionToElement.HasValue)
				translation.TransformVector(sectionToElement.Value);
			return translation;
		}
	}
}
