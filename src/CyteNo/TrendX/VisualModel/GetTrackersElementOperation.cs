namespace CyteNo.TrendX.VisualModel
{
	using System.Collections.Generic;
	using CyteNo.TrendX.Math.Geometry;

	/// <summary>
	/// 要素のトラッカーを集める操作です。要素は自身の座標の点と、要素からセクションへの行列を渡し、
	/// 操作がセクションの座標に直して集めます。
	/// </summary>
	public class GetTrackersElementOperation : ElementOperation
	{
		private readonly View view;
		private readonly List<Tracker> trackers = new List<Tracker>();

		/// <summary>ビューを指定せずに操作を初期化します。</summary>
		public GetTrackersElementOperation()
			: this(null)
		{
		}

		/// <summary>トラッカーを表示するビューを指定して操作を初期化します。</summary>
		public GetTrackersElementOperation(View view)
			: base(false, false, false)
		{
			this.view = view;
		}

		/// <summary>トラッカーを表示するビューを取得します。</summary>
		public View View
		{
			get { return this.view; }
		}

		/// <summary>集めたトラッカーを取得します。</summary>
		public IList<Tracker> Trackers
		{
			get { return this.trackers; }
		}

		/// <summary>トラッカーを加えます。</summary>
		public void AddTracker(Tracker tracker)
		{
			this.trackers.Add(tracker);
		}

		/// <summary>セクションの座標の点に表示するトラッカーを加えます。</summary>
		public void AddTracker(TrackerType type, Vector2 point, uint tag)
		{
			this.AddTracker(new Tracker(type, point, tag, true));
		}

		/// <summary>セクションの座標の点に、参照の点との関係を持つトラッカーを加えます。</summary>
		public void AddTracker(TrackerType type, Vector2 point, uint tag, Vector2 referencePoint, TrackerReferenceType referenceType)
		{
			var tracker = new Tracker(type, point, tag, true);
			tracker.ReferencePoint0 = new Vector3(referencePoint.X, referencePoint.Y, 0.0);
			tracker.ReferenceType = referenceType;
			this.AddTracker(tracker);
		}

		/// <summary>要素の座標の点を行列でセクションの座標に直し、表示するトラッカーを加えます。</summary>
		public void AddTracker(Matrix2D? matrix, TrackerType type, Vector2 point, uint tag)
		{
			this.AddTracker(matrix, type, point, tag, true);
		}

		/// <summary>要素の座標の点を行列でセクションの座標に直し、トラッカーを加えます。</summary>
		public void AddTracker(Matrix2D? matrix, TrackerType type, Vector2 point, uint tag, bool isVisible)
		{
			this.AddTracker(new Tracker(type, Transform(matrix, point), tag, isVisible));
		}

		/// <summary>要素の座標の点と参照の点を行列でセクションの座標に直し、トラッカーを加えます。</summary>
		public void AddTracker(Matrix2D? matrix, TrackerType type, Vector2 point, uint tag, Vector2 referencePoint, TrackerReferenceType referenceType)
		{
			this.AddTracker(type, Transform(matrix, point), tag, Transform(matrix, referencePoint), referenceType);
		}

		/// <summary>要素の座標の点と二つの参照の点を行列でセクションの座標に直し、トラッカーを加えます。</summary>
		public void AddTracker(Matrix2D? matrix, TrackerType type, Vector2 point, uint tag, bool isVisible, Vector2 referencePoint0, Vector2 referencePoint1, TrackerReferenceType referenceType)
		{
			var tracker = new Tracker(type, Transform(matrix, point), tag, isVisible, Transform(matrix, referencePoint0), Transform(matrix, referencePoint1));
			tracker.ReferenceType = referenceType;
			this.AddTracker(tracker);
		}

		/// <summary>
		/// 要素の座標の三次元の点と向きを行列でワールドの座標に直し、トラッカーを加えます。向きは表し方が
		/// <see cref="TrackerVectorType.Fix"/> のとき変換しません。
		/// </summary>
		public void AddTracker(Matrix4? matrix, TrackerType type, Vector3 point, TrackerVectorType vectorType, Vector3 vector, uint tag)
		{
			if (matrix.HasValue) {
				point.TransformPoint(matrix.Value);
				if (vectorType != TrackerVectorType.Fix)
					vector.TransformVector(matrix.Value);
			}
			this.AddTracker(new Tracker(type, point, tag, true) { Vector = vector, VectorType = vectorType });
		}

		private static Vector2 Transform(Matrix2D? matrix, Vector2 point)
		{
			if (matrix.HasValue)
				point.TransformPoint(matrix.Value);
			return point;
		}

		protected override void Reset()
		{
			base.Reset();
			this.trackers.Clear();
		}
	}
}
