namespace CyteNo.TrendX.VisualModel
{
	using CyteNo.TrendX.Math.Geometry;

	/// <summary>
	/// 要素を点を中心に拡大、縮小する操作です。倍率と中心は、二次元ではセクション、三次元ではワールド (基準の
	/// 行列があればその座標系) の座標で表します。
	/// </summary>
	public class ScaleElementOperation : ElementOperation
	{
		private readonly Vector3 scaling;
		private readonly Vector3 origin;
		private readonly MatrixPair4? baseMatrix;

		/// <summary>軸ごとの倍率と中心を指定して操作を初期化します。</summary>
		/// <param name="scaling">軸ごとの倍率。二次元の要素は X と Y を使います。</param>
		/// <param name="origin">拡大の中心。</param>
		/// <param name="baseMatrix">三次元で倍率と中心を表す座標系。ワールドのときは null。</param>
		public ScaleElementOperation(Vector3 scaling, Vector3 origin, MatrixPair4? baseMatrix = null)
			: base(true, true, true)
		{
			this.scaling = scaling;
			this.origin = origin;
			this.baseMatrix = baseMatrix;
		}

		/// <summary>軸ごとの倍率を取得します。</summary>
		public Vector3 Scaling
		{
			get { return this.scaling; }
		}

		/// <summary>拡大の中心を取得します。</summary>
		public Vector3 Origin
		{
			get { return this.origin; }
		}

		/// <summary>三次元で倍率と中心を表す座標系を取得します。ワールドのときは null。</summary>
		public MatrixPair4? BaseMatrix
		{
			get { return this.baseMatrix; }
		}

		/// <summary>
		/// 二次元の要素の座標での拡大の行列を取得します。要素の点をセクションに移し、中心のまわりに拡大して、
		/// 要素の座標に戻す行列です。
		/// </summary>
		public Matrix2D GetScalingMatrix2D(OperationElementModifier modifier)
		{
			Matrix2D matrix = Matrix2D.ScalingAt(this.scaling.X, this.scaling.Y, new Vector2(this.origin.X, this.origin.Y));
			Matrix2D? elementToSection = OperationElementModifier.GetElementToSectionMatrix2D(modifier);
			Matrix2D? sectionToElement = OperationElementModifier.GetSectionToElementMatrix2D(modifier);
			if (elementToSection.HasValue && sectionToElement.HasValue)
				matrix = elementToSection.Value * matrix * sectionToElement.Value;
			return matrix;
		}
	}
}
