namespace CyteNo.TrendX.VisualModel
{
	using CyteNo.TrendX.Math.Geometry;

	/// <summary>
	/// 要素が条件 (<see cref="HitTestParameter"/>) に当たるかを調べる操作です。結果は
	/// <see cref="IsMatched"/> に、縁のテストでは最も近い縁が <see cref="MatchedPrimitive"/> に残ります。
	/// </summary>
	public class HitTestElementOperation : ElementOperation
	{
		private readonly View view;
		private readonly HitTestParameter parameter;

		/// <summary>ビューと条件を指定して操作を初期化します。</summary>
		public HitTestElementOperation(View view, HitTestParameter parameter)
			: base(true, false, false)
		{
			this.view = view;
			this.parameter = parameter;
			this.MatchedDistance = double.PositiveInfinity;
		}

		/// <summary>テストするビューを取得します。</summary>
		public View View
		{
			get { return this.view; }
		}

		/// <summary>条件を取得します。</summary>
		public HitTestParameter Parameter
		{
			get { return this.parameter; }
		}

		/// <summary>条件の形状を代表する点を、セクションの座標で取得します。</summary>
		public Vector2[] ParameterPoints2D
		{
			get { return this.parameter != null ? this.parameter.GetPoints2D() : null; }
		}

		/// <summary>要素が条件に当たったかどうかを取得または設定します。</summary>
		public bool IsMatched { get; set; }

		/// <summary>当たった形状を取得または設定します。ない場合は null。</summary>
		public object MatchedPrimitive { get; set; }

		/// <summary><see cref="MatchedPrimitive"/> の条件からの距離を取得します。</summary>
		public double MatchedDistance { get; private set; }

		/// <summary>
		/// 三次元のテストで、当たった位置の視線に沿った最も奥の深さを取得または設定します。
		/// </summary>
		public double MaxDepth { get; set; }

		/// <summary>
		/// 縁が条件に当たったことを記録します。これまでより近い縁だけが <see cref="MatchedPrimitive"/> に
		/// 残ります。
		/// </summary>
		public void SetMatch(object primitive, double distance)
		{
			this.IsMatched = true;
			if (this.MatchedPrimitive == null || distance < this.MatchedDistance) {
				this.MatchedPrimitive = primitive;
				this.MatchedDistance = distance;
			}
		}

		/// <summary>三次元の当たりの深さを記録します。これまでより奥の深さだけが残ります。</summary>
		public void SetDepth(double depth)
		{
			this.IsMatched = true;
			if (depth > this.MaxDepth)
				this.MaxDepth = depth;
		}

		protected override void Reset()
		{
			base.Reset();
			this.IsMatched = false;
			this.MatchedPrimitive = null;
			this.MatchedDistance = double.PositiveInfinity;
			this.MaxDepth = 0.0;
		}
	}
}
