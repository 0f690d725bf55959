namespace CyteNo.TrendX.VisualModel
{
	using CyteNo.TrendX.Math.Geometry;
	using CyteNo.TrendX.Math.Geometry2D;
	using CyteNo.TrendX.Math.Geometry3D;

	/// <summary>
	/// 要素の外接矩形を集める操作です。要素は外接矩形をセクション (三次元ではワールド) の座標で
	/// <see cref="SetBounds(Rect2D, ElementBoundsPurpose, bool, bool)"/> に渡し、操作はそれらを合わせます。
	/// </summary>
	public class GetBoundsElementOperation : ElementOperation
	{
		private readonly Model model;
		private readonly View view;
		private readonly ElementBoundsType type;
		private readonly Matrix2D? matrix2D;
		private bool sets3D;
		private Rect3D? resultBounds;
		private ElementBoundsPurpose elementPurposes;

		/// <summary>モデル、ビューと外接矩形の種類を指定して操作を初期化します。</summary>
		/// <param name="model">要素のモデル。</param>
		/// <param name="view">外接矩形を求めるビュー。ない場合は null。</param>
		/// <param name="type">外接矩形の種類。</param>
		/// <param name="matrix2D">二次元の外接矩形を求める座標系 (セクションからの行列)。セクションの座標のときは null。</param>
		public GetBoundsElementOperation(Model model, View view, ElementBoundsType type, Matrix2D? matrix2D = null)
			: base(true, false, false)
		{
			this.model = model;
			this.view = view;
			this.type = type;
			this.matrix2D = matrix2D;
		}

		/// <summary>二次元の外接矩形を求める座標系 (セクションからの行列) を取得します。セクションの座標のときは null。</summary>
		public Matrix2D? Matrix2D
		{
			get { return this.matrix2D; }
		}

		/// <summary>
		/// 要素の座標から、外接矩形を求める座標への行列 (要素からセクションへ、それから指定した行列) を返します。
		/// どちらもなければ null。
		/// </summary>
		public static Matrix2D? GetMatrix2D(OperationElementModifier modifier, Matrix2D? matrix)
		{
			return OperationElementModifier.GetElementToSectionMatrix2D(modifier, matrix);
		}

		/// <summary>要素のモデルを取得します。</summary>
		public Model Model
		{
			get { return this.model; }
		}

		/// <summary>外接矩形を求めるビューを取得します。ない場合は null。</summary>
		public View View
		{
			get { return this.view; }
		}

		/// <summary>外接矩形の種類を取得します。</summary>
		public ElementBoundsType Type
		{
			get { return this.type; }
		}

		/// <summary>集めた外接矩形を取得します。何も集めていなければ null。</summary>
		public Rect3D? ResultBounds
		{
			get { return this.resultBounds; }
		}

		/// <summary>描画に必要な範囲として集めた外接矩形を取得します。何も集めていなければ null。</summary>
		public Rect3D? ResultDrawBounds
		{
			get { return this.resultBounds; }
		}

		/// <summary>集めた外接矩形が二次元のもの (セクションの座標) だけかどうかを取得します。</summary>
		internal bool HasOnly2DBounds
		{
			get { return this.resultBounds.HasValue && !this.sets3D; }
		}

		/// <summary>
		/// 正確な外接矩形が要るかどうかを取得します。描画の範囲 (<see cref="ElementBoundsType.DrawBounds"/>) だけを
		/// 求めるときは false で、三次元の要素は粗い外接矩形を渡せます。
		/// </summary>
		public bool RequiresExact
		{
			get { return (this.type & ElementBoundsType.DrawBounds) == 0; }
		}

		/// <summary>求める外接矩形の目的を取得します。描画の範囲を求めるときは描画、そのほかはすべての目的です。</summary>
		public ElementBoundsPurpose RequiredPurpose
		{
			get { return (this.type & ElementBoundsType.DrawBounds) != 0 ? ElementBoundsPurpose.DrawBounds : ElementBoundsPurpose.All; }
		}

		/// <summary>要素の座標から、外接矩形を求める座標への二次元の行列を取得します。</summary>
		public Matrix2D? GetMatrix2D(OperationElementModifier modifier)
		{
			return GetMatrix2D(modifier, this.matrix2D);
		}

		/// <summary>要素からワールドへの三次元の行列を取得します。</summary>
		public Matrix4? GetMatrix3D(OperationElementModifier modifier)
		{
			return OperationElementModifier.GetElementToWorldMatrix3D(modifier);
		}

		/// <summary>二次元の外接矩形を加えます。</summary>
		public void SetBounds(Rect2D bounds, ElementBoundsPurpose purpose, bool isExact = true, bool throwsIfDuplicated = false, bool setPadding = false, bool flushInitial = false)
		{
			this.AddBounds((Rect3D)bounds, purpose, isExact, throwsIfDuplicated, setPadding, flushInitial, true);
		}

		/// <summary>三次元の外接矩形を加えます。</summary>
		/// <param name="bounds">外接矩形。</param>
		/// <param name="purpose">矩形の目的。</param>
		/// <param name="isExact">矩形が形状に接する正確なものであるとき true。</param>
		/// <param name="throwsIfDuplicated">同じ要素がすでに加えた矩形と目的の重なる矩形を加えたときに例外とするとき true。</param>
		/// <param name="setPadding">矩形が表示の余白 (トラッカーの大きさなど) を含むとき true。正確な矩形ではなくなります。</param>
		/// <param name="flushInitial">それまでに集めた矩形を捨ててから加えるとき true。</param>
		public void SetBounds(Rect3D bounds, ElementBoundsPurpose purpose, bool isExact = true, bool throwsIfDuplicated = false, bool setPadding = false, bool flushInitial = false)
		{
			this.AddBounds(bounds, purpose, isExact, throwsIfDuplicated, setPadding, flushInitial, false);
		}

		private void AddBounds(Rect3D bounds, ElementBoundsPurpose purpose, bool isExact, bool throwsIfDuplicated, bool setPadding, bool flushInitial, bool is2D)
		{
			if (purpose == ElementBoundsPurpose.None)
				return;
			if (!is2D)
				this.sets3D = true;
			if (flushInitial) {
				this.resultBounds = null;
				this.elementPurposes = ElementBoundsPurpose.None;
			}
			if (throwsIfDuplicated && (this.elementPurposes & purpose) != 0)
				throw new System.InvalidOperationException("The bounds are already set.");
			this.elementPurposes |= purpose;
			if (this.resultBounds.HasValue) {
				Rect3D united = this.resultBounds.Value;
				united.Unite(bounds);
				this.resultBounds = united;
			} else {
				this.resultBounds = bounds;
			}
		}

		internal override void BeginElement()
		{
			this.elementPurposes = ElementBoundsPurpose.None;
		}

		protected override void Reset()
		{
			base.Reset();
			this.resultBounds = null;
			this.sets3D = false;
		}
	}
}
