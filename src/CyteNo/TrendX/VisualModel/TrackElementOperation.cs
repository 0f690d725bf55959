namespace CyteNo.TrendX.VisualModel
{
	using CyteNo.TrendX.Math.Geometry;

	/// <summary>
	/// トラッカーを動かして要素を編集する操作です。移動量はセクション (三次元ではワールド) の座標で持ち、
	/// 要素は自身の座標に直して使います。
	/// </summary>
	public class TrackElementOperation : ElementOperation
	{
		private readonly Tracker tracker;
		private readonly Vector3 vector;
		private readonly bool restricts;

		/// <summary>動かすトラッカーと移動量を指定して操作を初期化します。</summary>
		/// <param name="tracker">動かすトラッカー。</param>
		/// <param name="vector">移動量。</param>
		/// <param name="restricts">動きを要素の決まった方向に制限するとき true。</param>
		public TrackElementOperation(Tracker tracker, Vector3 vector, bool restricts)
			: base(true, true, true)
		{
			this.tracker = tracker;
			this.vector = vector;
			this.restricts = restricts;
		}

		/// <summary>二次元の移動量を指定して操作を初期化します。</summary>
		public TrackElementOperation(Tracker tracker, Vector2 vector, bool restricts)
			: this(tracker, new Vector3(vector.X, vector.Y, 0.0), restricts)
		{
		}

		/// <summary>動かすトラッカーを取得します。</summary>
		public Tracker Tracker
		{
			get { return this.tracker; }
		}

		/// <summary>移動量を取得します。</summary>
		public Vector3 Vector
		{
			get { return this.vector; }
		}

		/// <summary>
		/// 弧の端を動かすとき、弧を逆の回りに伸ばすかどうかを取得または設定します。既定では false (元の回りのまま)。
		/// </summary>
		public bool Extends { get; set; }

		/// <summary>動きを要素の決まった方向に制限するかどうかを取得します。</summary>
		public bool Restricts
		{
			get { return this.restricts; }
		}
	}
}
