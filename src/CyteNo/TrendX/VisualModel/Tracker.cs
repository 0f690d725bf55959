namespace CyteNo.TrendX.VisualModel
{
	using CyteNo.TrendX.Math.Geometry;

	/// <summary>
	/// 要素を編集するためのつまみを表します。位置はセクション (三次元ではワールド) の座標で持ち、
	/// 二次元の位置は Z を 0 として持ちます。タグは要素がつまみを見分けるための値です。
	/// </summary>
	public class Tracker
	{
		/// <summary>二次元の位置のトラッカーを初期化します。</summary>
		public Tracker(TrackerType type, Vector2 point, uint tag, bool isVisible)
			: this(type, new Vector3(point.X, point.Y, 0.0), tag, isVisible)
		{
			this.ViewType = TrackerViewType.Graph2D;
		}

		/// <summary>二次元の位置と、線で結ぶ二つの参照の点を持つトラッカーを初期化します。</summary>
		public Tracker(TrackerType type, Vector2 point, uint tag, bool isVisible, Vector2 referencePoint0, Vector2 referencePoint1)
			: this(type, point, tag, isVisible)
		{
			this.ReferencePoint0 = new Vector3(referencePoint0.X, referencePoint0.Y, 0.0);
			this.ReferencePoint1 = new Vector3(referencePoint1.X, referencePoint1.Y, 0.0);
			this.ReferenceType = TrackerReferenceType.Line;
		}

		/// <summary>三次元の位置のトラッカーを初期化します。</summary>
		public Tracker(TrackerType type, Vector3 point, uint tag, bool isVisible)
		{
			this.Type = type;
			this.Point = point;
			this.Tag = tag;
			this.IsVisible = isVisible;
			this.IsSnappableRestricted = true;
			this.ViewType = TrackerViewType.All;
		}

		/// <summary>トラッカーの種類を取得します。</summary>
		public TrackerType Type { get; private set; }

		/// <summary>トラッカーの位置を取得または設定します。</summary>
		public Vector3 Point { get; set; }

		/// <summary>トラッカーの位置を取得または設定します。<see cref="Point"/> と同じ値です。</summary>
		public Vector3 Position
		{
			get { return this.Point; }
			set { this.Point = value; }
		}

		/// <summary>トラッカーの二次元の位置を取得または設定します。</summary>
		public Vector2 Position2D
		{
			get { return new Vector2(this.Point.X, this.Point.Y); }
			set { this.Point = new Vector3(value.X, value.Y, this.Point.Z); }
		}

		/// <summary>要素がトラッカーを見分けるための値を取得します。</summary>
		public uint Tag { get; private set; }

		/// <summary>トラッカーを表示するかどうかを取得または設定します。</summary>
		public bool IsVisible { get; set; }

		/// <summary>トラッカーを表示するビューの種類を取得または設定します。</summary>
		public TrackerViewType ViewType { get; set; }

		/// <summary>参照の点との関係を取得または設定します。</summary>
		public TrackerReferenceType ReferenceType { get; set; }

		/// <summary>一つ目の参照の点を取得または設定します。ない場合は null。</summary>
		public Vector3? ReferencePoint0 { get; set; }

		/// <summary>二つ目の参照の点を取得または設定します。ない場合は null。</summary>
		public Vector3? ReferencePoint1 { get; set; }

		/// <summary>トラッカーの向き (三次元のトラッカーはこの向きに離して描かれます) を取得または設定します。</summary>
		public Vector3 Vector { get; set; }

		/// <summary>向きの表し方を取得または設定します。</summary>
		public TrackerVectorType VectorType { get; set; }

		/// <summary>
		/// 基点からの線で描くトラッカー (<see cref="TrackerReferenceType.Base"/>) の基点を取得または設定します。
		/// 参照の点 (<see cref="ReferencePoint0"/>) がなければトラッカーの点です。
		/// </summary>
		public Vector3 BasePoint
		{
			get { return this.ReferencePoint0 ?? this.Point; }
			set { this.ReferencePoint0 = value; }
		}

		/// <summary>トラッカーを動かす間、表示する補助の文字列を取得または設定します。</summary>
		public string ExtensionLabel { get; set; }

		/// <summary>スナップを制限された範囲に限るかどうかを取得または設定します。</summary>
		public bool IsSnappableRestricted { get; set; }
	}
}
