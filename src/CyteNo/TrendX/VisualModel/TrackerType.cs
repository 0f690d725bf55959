namespace CyteNo.TrendX.VisualModel
{
	/// <summary>
	/// トラッカー (要素を編集するためのつまみ) の種類を表します。種類は表示の形と、つまみを動かしたときの
	/// 要素の変わり方を決めます。
	/// </summary>
	public enum TrackerType
	{
		Point,
		Rotate,
		PointFraming,
		Vector,
		Ex,
		EndPoint,
		Dot,
		Center,
		Arc,
		ArrowRotate,
		BezierControlPoint,
		Circle,
		Circular,
		ControlPoint,
		Diamond,
		Ellipse1,
		Ellipse2,
		FigureRelation,
		FigureScale,
		FreeTranslate,
		Layout,
		Movable,
		MoveByReference,
		Moving,
		NormalTarget,
		OuterAuxiliary,
		Outline,
		Rect,
		RectangularCentered,
		Roller,
		RoundCentered,
		ScrewMovePoint,
		Target,
		Translate,
		Translation,
		Vertex,
		XY,
		/// <summary>中心のつまみ (要素を動かします)。<see cref="Center"/> と同じ値です。</summary>
		Move = Center,
		/// <summary>辺の中点のつまみ。<see cref="Point"/> と同じ値です。</summary>
		Edge = Point,
		/// <summary>枠の角のつまみ。<see cref="PointFraming"/> と同じ値です。</summary>
		Corner = PointFraming,
	}
}
